/*
 * Animates a loading label. Each time more than one second has passed, it adds a dot, and on the
 * fourth dot it resets the text to Loading, so no more than three dots stay on screen.
 */
using UnityEngine;

public class loadingText : MonoBehaviour {
	
	private float timer;
	private float dotInterval;
	private TextMesh text;
	private int dotsAdded;

	// Use this for initialization
	void Start () {
		text = GetComponent<TextMesh>();
		Debug.Log(text);
		timer = 0;
		dotInterval = 1;
		dotsAdded = 0;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		
		if(timer > dotInterval){
			timer = 0;
			
			text.text = text.text + ".";
			dotsAdded++;
			
			if(dotsAdded >= 4 ){
				
				dotsAdded = 0;
				text.text = "Loading";
			}
		}
	}
	

}
