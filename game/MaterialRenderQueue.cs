using UnityEngine;
using System.Collections;

// Material Render Queue allows for easy layer setting in your scene.
[RequireComponent(typeof(Renderer))]
public class MaterialRenderQueue : MonoBehaviour {

	public int renderQueueOffset = 0;
	/// <summary>
	/// -1 means unset: Awake then derives it from the material's current queue plus
	/// renderQueueOffset, e.g. 3000 + 10 = 3010.
	/// </summary>
	public int renderQueue = -1;

	public void Awake() {
		
		// Does this object have a material?
		if (GetComponent<Renderer> ().material == null) {
			return;
		}

		// If no renderQueue has been defined, use the default, plus offset
		// If the renderQueue has been defined, just set the material to the new offset
		if (renderQueue == -1) {
			renderQueue = GetComponent<Renderer> ().material.renderQueue + renderQueueOffset;
		}
		GetComponent<Renderer> ().material.renderQueue = renderQueue;
	}


}
