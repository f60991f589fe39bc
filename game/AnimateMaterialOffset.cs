using UnityEngine;

///<summary>Use this class to simulate animation by animating material texture offset (This is cheeky and you should probably use real animation!)</summary>
public class AnimateMaterialOffset : MonoBehaviour
{
	public float speedX = 1.0f;
	public float speedY = 1.0f;
	public bool animateX = true;
	public bool animateY = false;
	public bool animateOnStart = false;

	protected Material mat;
	protected bool isAnimating;

	public void Start()
	{
		// .material gives this renderer its own copy, so the offset change does not touch other
		// objects sharing the asset.
		mat = gameObject.GetComponent<Renderer>().material;

		if(animateOnStart) {
			StartAnimating();
		}
	}

	public void Update()
	{
		if(isAnimating)
		{
			// animate the material texture
			Vector2 offset = mat.mainTextureOffset;
			if (animateX) {
				offset.x -= (speedX * Time.deltaTime);	
			}
			if (animateY) {
				offset.y -= (speedY * Time.deltaTime);	
			}
			
			// C# % keeps the sign, so the offset stays inside (-1, 1). For example, -1.25 becomes
			// -0.25, which stops the value from growing without bound.
			offset.x %= 1.0f;
			offset.y %= 1.0f;
			mat.mainTextureOffset = offset;
		}
	}

	public void StartAnimating()
	{
		isAnimating = true;
	}

	public void StopAnimating()
	{
		isAnimating = false;
	}
}
