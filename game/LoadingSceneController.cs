using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>Use this class to facilitate the display of a loading state, also usefull as an in game "tween in" transiton to help level loading</summary>
public class LoadingSceneController : SceneController
{
	public float sceneLoadDelay = 0f;
	protected AsyncOperation loadOperation;
	
	public override void Awake()
	{
		base.Awake();
	
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public virtual void Start()
	{
		// The load is deferred by sceneLoadDelay seconds.
		Utility.PerformAction(this, sceneLoadDelay, () => StartLoad());
	}

	public virtual void StartLoad()
	{
		StartCoroutine(LoadLevelAsync());
	}

	public virtual IEnumerator LoadLevelAsync()
	{
		yield return Resources.UnloadUnusedAssets();
		// The target is the name stored by LoadLevelWithLoadingScene. This scene's own name was
		// never stored there.
		loadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneManager.LevelToLoad);
		yield return loadOperation;

		// Runs only after the async load reports done.
		OnLoadComplete();
	}

    // Stop this scene from pausing when game resumes
    public override void OnApplicationPause(bool paused) {}

	public virtual void OnLoadComplete()
	{    
		// probably do nothing here - do all processing in child method
	}
}
