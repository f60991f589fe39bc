/*
 * Asset holding CV text per curriculum level; lookups clamp the level, so below 0 returns the
 * first entry and past the end the last.
 */
using UnityEngine;
using System;

[Serializable]
public class CvViewLevelData
{
	public string jobTitle;
	[TextArea]
	public string personalStatement;
	[TextArea]
	public string role;
	[TextArea]
	public string skills;
	[TextArea]
	public string previousExperience;
}

public class CvViewLevelDataCollection : ScriptableObject
{
	public CvViewLevelData[] cvViewLevelData;

	public CvViewLevelData GetCvLevelDataForCurriculumLevel(int curriculumLevel)
	{
		return cvViewLevelData[Mathf.Clamp(curriculumLevel, 0, cvViewLevelData.Length - 1)];
	}
}
