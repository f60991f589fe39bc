/*
 * Drives a curved-world shader offset on registered materials. When updateCurvedValues is set,
 * each frame samples three AnimationCurves at an accumulated time to get x, y and z shifts; every
 * frame the shifts plus offsetCurveValues, with distance and curveStartZ, are written to each
 * material as _QOffset, _Dist and _CurveStartZ. The scene's ResetEvent zeroes time and shifts, and
 * OnDestroy writes zeroed values so the materials do not keep the last curve.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurvedMaterialManager : MonoBehaviour
{
	public static readonly string CURVED_SHADER_GROUP = "Custom/Curved";

	public AnimationCurve xCurveShift;
	public AnimationCurve yCurveShift;
	public AnimationCurve zCurveShift;
	public Vector3 oscillateSpeed = Vector3.one;
	public Vector3 offsetCurveValues = Vector3.zero;
	public float distance = 20f;
	public float curveStartZ;
	public float speedModifier = 1f;

	public List<Material> curvedMaterials = new List<Material>();
	public bool updateCurvedValues = true;

	public Vector3 CurrentCurvedValues
	{
		get { return currentCurvedValues; }
	}

	public float CurveStartZ
	{
		get { return curveStartZ; }
	}

	private Vector3 currentCurvedValues = Vector3.zero;

	private float time;

	private int qOffsetPropertyId;
	private int distPropertyId;
	private int curveStartZPropertyId;
	
	// Use this for initialization
	public void Awake()
	{
		// Awake needs a RunnerSceneController in the scene; without one FindObjectOfType returns
		// null and this line throws.
		FindObjectOfType<RunnerSceneController>().ResetEvent += Reset;

		// IDs are looked up once so the per-frame SetVector and SetFloat calls skip string
		// lookups.
		qOffsetPropertyId = Shader.PropertyToID("_QOffset");
		distPropertyId = Shader.PropertyToID("_Dist");
		curveStartZPropertyId = Shader.PropertyToID("_CurveStartZ");
	}	

	public void OnDestroy()
	{
		SetCurveValues(Vector3.zero);
		offsetCurveValues = Vector3.zero;
		curveStartZ = 0f;
		UpdateMaterialsToCurrentValues();
	}

	public void Update()
	{
		if (updateCurvedValues)
		{
			time += Time.deltaTime * speedModifier;

			// curveTime is the span from first to last key, so each curve needs at least one key.
			// Example: keys 0 to 2, oscillateSpeed.x 4 and time 1 sample at 1 * 0.25 * 2 = 0.5;
			// past the last key the curve's wrap mode decides the value.
			float curveTime = xCurveShift[xCurveShift.length - 1].time - xCurveShift[0].time;
			currentCurvedValues.x = xCurveShift.Evaluate(time * (1f / oscillateSpeed.x) * curveTime);

			curveTime = yCurveShift[yCurveShift.length - 1].time - yCurveShift[0].time;
			currentCurvedValues.y = yCurveShift.Evaluate(time * (1f / oscillateSpeed.y) * curveTime);

			curveTime = zCurveShift[zCurveShift.length - 1].time - zCurveShift[0].time;
			currentCurvedValues.z = zCurveShift.Evaluate(time * (1f / oscillateSpeed.z) * curveTime);
		}
		
		UpdateMaterialsToCurrentValues();
	}
	
	public void Reset()
	{
		time = 0f;
		SetCurveValues(Vector3.zero);
		UpdateMaterialsToCurrentValues();
	}

	public void RegisterCurvedMaterial(Material curvedMaterial)
	{
		if (curvedMaterial == null)
		{
			return;
		}

		// Only materials whose shader name contains Custom/Curved are kept, each at most once.
		if (!curvedMaterials.Contains(curvedMaterial) && curvedMaterial.shader.name.Contains(CURVED_SHADER_GROUP))
		{
			curvedMaterials.Add(curvedMaterial);
		}
	}
	
	public void SetCurveValues(Vector3 values)
	{
		SetCurveValues(values.x, values.y, values.z);
	}

	public void SetCurveValues(float x, float y, float z)
	{
		currentCurvedValues.x = x;
		currentCurvedValues.y = y;
		currentCurvedValues.z = z;
	}

	public void SetCurveStartZ(float z)
	{
		curveStartZ = z;
	}

	public void UpdateMaterialsToCurrentValues()
	{
		for (int i = 0; i < curvedMaterials.Count; ++i)
		{
			if (curvedMaterials[i] != null)
			{
				// offsetCurveValues is added only at write time, so Reset and SetCurveValues leave
				// it in place.
				curvedMaterials[i].SetVector (qOffsetPropertyId, new Vector4 (currentCurvedValues.x + offsetCurveValues.x, currentCurvedValues.y + offsetCurveValues.y, currentCurvedValues.z + offsetCurveValues.z, 0f));
				curvedMaterials[i].SetFloat (distPropertyId, distance);
				curvedMaterials[i].SetFloat (curveStartZPropertyId, curveStartZ);
			}
		}
	}
}
