using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Use this static class facilitate the loading and use of Unity Scenes</summary>
public static class SceneManager
{
	// track current and last scene level
	public static string _currentScene = null;
	public static string _previousScene = null;
	public static string _levelToLoad = null;

	public static bool applicationHasFocus = true;

	private static readonly string DEFAULT_LOADING_SCENE_NAME = "LoadingScene";

	public static string CurrentScene {
		get {
			// Filled from the active scene on first read. After that it holds the name last
			// requested through LoadLevel, even before that load finishes.
			if (!string.IsNullOrEmpty(_currentScene)) return _currentScene;
			_currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			return _currentScene;
		}
	}

	public static string PreviousScene {
		get { return _previousScene; }
	}

	public static string LevelToLoad {
		get { return _levelToLoad; }
	}

	public static void LoadLevel(int levelToLoadIndex, bool setScenes = true) {
		// The index is the scene's place in the build settings' list.
		LoadLevel(System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(levelToLoadIndex)), setScenes);
	}

	// load a level directly (timings and everything handled elsewhere)
	public static void LoadLevel(string levelToLoad, bool setScenes = true) {
		AudioManager.FadeOutAudio(null);

		// check in case this is the first load call
		if (setScenes) {
			if(string.IsNullOrEmpty(_currentScene))
				_currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			// Previous has to be taken before current is overwritten.
			_previousScene = _currentScene;
			_currentScene = levelToLoad;
			_levelToLoad = levelToLoad;
		}

		UnityEngine.SceneManagement.SceneManager.LoadScene(levelToLoad);

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public static void LoadLevelWithLoadingScene(int levelToLoadIndex, string loadingScene = "") {
		LoadLevelWithLoadingScene(System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(levelToLoadIndex)), loadingScene);
	}

	public static void LoadLevelWithLoadingScene(string levelToLoad, string loadingScene = "") {
		if(string.IsNullOrEmpty(loadingScene))
			loadingScene = DEFAULT_LOADING_SCENE_NAME;

		if(string.IsNullOrEmpty(_currentScene))
			_currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		_previousScene = _currentScene;
		_currentScene = levelToLoad;
		_levelToLoad = levelToLoad;

		// setScenes is false so the loading scene's name does not replace the target stored above.
		// LoadingSceneController reads it back from LevelToLoad.
		LoadLevel(loadingScene, false);
	}

	public static void GotoScene(string sceneRef)
	{
		// Pause leaves timeScale at 0, so it is reset before switching scenes.
		Time.timeScale = 1.0f;
		LoadLevel(sceneRef);
	}
}
