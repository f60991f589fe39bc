/*
 * Per-level inspector settings: a double-sided flag, the camera mass range and the filler weight
 * range.
 */
using UnityEngine;

[System.Serializable]
public class KeyGripCurriculumLevel
{
	public bool doubleSided = false;

	public float minTargetWeight;
	public float minRandomWeight;
	public float maxTargetWeight = 10f;
	public float maxRandomWeight = 10f;
}
