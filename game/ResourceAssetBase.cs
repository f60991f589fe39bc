using UnityEngine;

/// <summary>Use this class to store a resource's path and load the asset at it through Resources</summary>
[System.Serializable]
public class ResourceAsset
{
	public string path;

	public T Get<T>() where T : UnityEngine.Object
	{
		return Resources.Load<T>(path);
	}

	public ResourceRequest LoadAsync<T>() where T : UnityEngine.Object
	{
		return Resources.LoadAsync<T>(path);
	}
}
