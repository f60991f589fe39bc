using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the mini-game scenes additively beside the runner and shows one of them when its game is
/// entered; the loads run as coroutines on a loader object of its own.
/// </summary>
public static class MiniGameSceneLoader
{
	private class Loader : MonoBehaviour
	{
	}

	private static Loader loader;

	private static Loader Runner
	{
		get
		{
			if (loader == null)
			{
				loader = new GameObject("MiniGameSceneLoader").AddComponent<Loader>();
			}
			return loader;
		}
	}

	public static string GetSceneNameByMiniGameType(MiniGameType type)
	{
		return "MiniGame_" + type + "Scene";
	}

	/// <summary>
	/// Loads every mini-game scene that is not loaded yet, hides its roots, then calls back.
	/// </summary>
	public static void LoadMiniGameScenes(Action onLoaded)
	{
		Runner.StartCoroutine(LoadMiniGameScenesRoutine(onLoaded));
	}

	/// <summary>
	/// Loads the game's scene when it is absent, hides toHide, makes the scene active, shows its
	/// roots and starts the game through its MiniGameSceneController.
	/// </summary>
	public static void LoadMiniGameScene(MiniGameType type, GameObject toHide = null, Action onLoaded = null)
	{
		Runner.StartCoroutine(LoadMiniGameSceneRoutine(type, toHide, onLoaded));
	}

	public static void Destroy()
	{
		if (loader != null)
		{
			UnityEngine.Object.Destroy(loader.gameObject);
		}
		loader = null;
	}

	private static IEnumerator LoadMiniGameScenesRoutine(Action onLoaded)
	{
		foreach (MiniGameType type in Utility.GetEnumValues(MiniGameType.None))
		{
			string sceneName = GetSceneNameByMiniGameType(type);
			if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).isLoaded)
			{
				yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
				foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).GetRootGameObjects())
				{
					root.SetActive(false);
				}
			}
		}

		if (onLoaded != null)
		{
			onLoaded();
		}
	}

	private static IEnumerator LoadMiniGameSceneRoutine(MiniGameType type, GameObject toHide, Action onLoaded)
	{
		// A paused hint leaves timeScale at 0, so it is reset before a game is shown.
		Time.timeScale = 1.0f;
		string sceneName = GetSceneNameByMiniGameType(type);
		// A retry of the game shown loads its scene again, so that the game starts afresh.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == sceneName)
		{
			UnityEngine.SceneManagement.SceneManager.UnloadScene(sceneName);
		}
		if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).isLoaded)
		{
			yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		}

		if (toHide != null)
		{
			toHide.SetActive(false);
		}

		Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
		UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
		MiniGameSceneController controller = null;
		foreach (GameObject root in scene.GetRootGameObjects())
		{
			root.SetActive(true);
			controller = controller ?? root.GetComponentInChildren<MiniGameSceneController>();
		}
		controller.Init();

		if (onLoaded != null)
		{
			onLoaded();
		}
	}
}
