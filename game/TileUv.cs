/*
 * Tiles a renderer's texture so it repeats once per unit of world scale along two chosen axes,
 * writing through a MaterialPropertyBlock instead of editing the material. Awake caches the
 * renderer, creates the block and resolves the property id, then applies the values once;
 * UpdateUVOffsetValues depends on those three, so it cannot run before Awake. Later scale changes
 * are only picked up when UpdateUVOffsetValues is called again.
 */
using UnityEngine;

public class TileUv : MonoBehaviour {
	
	public enum TileUvAxis {
		XAxis,
		YAxis,
		ZAxis
	}
	
	public TileUvAxis uMapping;
	
	private Renderer renderer;
	private MaterialPropertyBlock properties;
	
	
	public string propertyName = "_MainTex_ST";
	public Vector3 normalScale = Vector3.one;
	public TileUvAxis vMapping = TileUvAxis.YAxis;
	public Vector2 initialOffset = Vector3.zero;
	
	private Vector2 uv = Vector2.one;
	private Vector2 offset = Vector2.zero;
	private int propertyId = -1;
	
	
	public Vector2 UV { get { return uv; } }
	public Vector2 Offset { get { return offset; } }
	
	// Use this for initialization
	public void Awake () {
		renderer = GetComponent<Renderer>();
		properties = new MaterialPropertyBlock();
		
		// Resolved once here, so changing propertyName after Awake has no effect.
		propertyId = Shader.PropertyToID(propertyName);
		UpdateUVOffsetValues();
	}
	
	public void UpdateUVOffsetValues() {
		if (uMapping == TileUvAxis.XAxis) {
			uv.x = transform.lossyScale.x;
			// Keeps the texture centred: scale 3 gives tiling 3 and offset -(3-1)*0.5 = -1, so UV
			// 0.5 maps to 1.5-1 = 0.5.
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
		
		// Follows the _ST layout, with tiling in x and y and offset in z and w; initialOffset is
		// added on top of the centring offset.
		properties.SetVector(propertyId, new Vector4(uv.x, uv.y, initialOffset.x + offset.x, initialOffset.y + offset.y));
		renderer.SetPropertyBlock(properties);
	}
}
