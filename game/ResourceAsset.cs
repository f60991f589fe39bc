/*
 * Gives typed access over the ResourceAsset base class: each subclass fixes one asset type and
 * forwards Get, and for the named types also LoadAsync, to the base's generic methods. The named
 * subclasses also report that type through a static AssetType method. All are marked Serializable
 * so they can be stored as fields.
 */
using UnityEngine;

#region BASE_CLASS

/// <summary>Use this class to store and load resource assets</summary>
[System.Serializable]
public class ResourceAsset<T> : ResourceAsset where T : UnityEngine.Object
{
	/// <summary>
	/// T is constrained to UnityEngine.Object, so this works for any asset type, but this generic
	/// form offers no LoadAsync or AssetType.
	/// </summary>
	public T Get() { return Get<T>(); }
}

#endregion

#region TYPE_SPECIFIC_CLASSES

[System.Serializable]
public class ResourceGameObject : ResourceAsset
{
	public GameObject Get() { return Get<GameObject>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<GameObject>(); }
	/// <summary>
	/// Static, so the type can be read without an instance; each sibling class returns the same
	/// type its Get and LoadAsync use.
	/// </summary>
	public static System.Type AssetType() { return typeof(GameObject); }
}

[System.Serializable]
public class ResourceAudioClip : ResourceAsset
{
	public AudioClip Get() { return Get<AudioClip>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<AudioClip>(); }
	public static System.Type AssetType() { return typeof(AudioClip); }
}

[System.Serializable]
public class ResourceTextAsset : ResourceAsset
{
	public TextAsset Get() { return Get<TextAsset>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<TextAsset>(); }
	public static System.Type AssetType() { return typeof(TextAsset); }
}

[System.Serializable]
public class ResourceTexture : ResourceAsset
{
	public Texture Get() { return Get<Texture>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<Texture>(); }
	public static System.Type AssetType() { return typeof(Texture); }
}

[System.Serializable]
public class ResourceSprite : ResourceAsset
{
	public Sprite Get() { return Get<Sprite>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<Sprite>(); }
	public static System.Type AssetType() { return typeof(Sprite); }
}

[System.Serializable]
public class ResourceRuntimeAnimatorController : ResourceAsset
{
	public RuntimeAnimatorController Get() { return Get<RuntimeAnimatorController>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<RuntimeAnimatorController>(); }
	public static System.Type AssetType() { return typeof(RuntimeAnimatorController); }
}

[System.Serializable]
public class ResourceScriptableObject : ResourceAsset
{
	public ScriptableObject Get() { return Get<ScriptableObject>(); }
	public ResourceRequest LoadAsync() { return LoadAsync<ScriptableObject>(); }
	public static System.Type AssetType() { return typeof(ScriptableObject); }
}

#endregion
