/*
 * Applies the same scale-based texture tiling as a property block would, but on this object's own
 * material instance from Renderer.material. Awake takes the instance and applies the values. While
 * update is true, Update reapplies them whenever lossyScale differs from the last scale seen.
 * OnDestroy destroys the instance.
 */
using UnityEngine;

public class TileUvRuntime : MonoBehaviour {
	
	public enum TileUvAxis {
		XAxis,
		YAxis,
		ZAxis
	}
	
	public TileUvAxis uMapping;
	
	private Material material;
	
	public string texturePropertyName = "_MainTex";
	public Vector3 normalScale = Vector3.one;
	public TileUvAxis vMapping = TileUvAxis.YAxis;
	public bool update = true;
	public Vector2 initialOffset = Vector3.zero;
	
	[HideInInspector]
	[SerializeField]
	private Vector2 uv = Vector2.one;
	[HideInInspector]
	[SerializeField]
	private Vector2 offset = Vector2.zero;
	
	/// <summary>
	/// Starts at one and is not set in Awake, so a non-unit scale triggers one more recompute on
	/// the first Update.
	/// </summary>
	private Vector3 prevScale = Vector3.one;
	
	public Vector2 UV { get { return uv; } }
	public Vector2 Offset { get { return offset; } }
	
	// Use this for initialization
	public void Awake () {
		material = GetComponent<Renderer>().material;
		
		UpdateUVOffsetValues();
	}

	public void Update() {
		// Unity's Vector3 inequality ignores very small differences, so tiny scale jitter does not
		// trigger a recompute.
		if (update && transform.lossyScale != prevScale) {
			UpdateUVOffsetValues();
			prevScale = transform.lossyScale;
		}
	}
	
	public void OnDestroy() {
		// The material instance made in Awake is this object's own, so it goes with it.
		Destroy(material);
	}
	
	public void UpdateUVOffsetValues() {
		if (uMapping == TileUvAxis.XAxis) {
			uv.x = transform.lossyScale.x;
			// Scale 4 gives tiling 4 and offset -1.5, which keeps the centre of the texture at the
			// centre of the mesh.
			offset.x = -(transform.lossyScale.x - 1.0f) * 0.5f;
		} else if (uMapping == TileUvAxis.YAxis) {
			uv.x = transform.lossyScale.y;
			offset.x = -(transform.lossyScale.y - 1.0f) * 0.5f;
		} else if (uMapping == TileUvAxis.ZAxis) {
			uv.x = transform.lossyScale.z;
			offset.x = -(transform.lossyScale.z - 1.0f) * 0.5f;
		}
		
		if (vMapping == TileUvAxis.XAxis) {
			uv.y = transform.lossyScale.x;
			offset.y = -(transform.lossyScale.x - 1.0f) * 0.5f;
		} else if (vMapping == TileUvAxis.YAxis) {
			uv.y = transform.lossyScale.y;
			offset.y = -(transform.lossyScale.y - 1.0f) * 0.5f;
		} else if (vMapping == TileUvAxis.ZAxis) {
			uv.y = transform.lossyScale.z;
			offset.y = -(transform.lossyScale.z - 1.0f) * 0.5f;
		}
		
		material.SetTextureScale(texturePropertyName, uv);
		// Both calls name the texture property instead of an _ST vector, and they change only this
		// object's instance.
		material.SetTextureOffset(texturePropertyName, initialOffset + offset);
	}
}
