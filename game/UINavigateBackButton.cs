/*
 * Goes back a scene: it tries SceneManager.PreviousScene, then defaultBackScene, then the name of
 * the loaded scene at index 0. It loads that scene directly or through a loading scene, named by
 * sceneLoaderSceneName when that is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UINavigateBackButton : UIAbstractNavigateButton
{
	public bool useSceneLoader;
	public string sceneLoaderSceneName = string.Empty;
	public string defaultBackScene;

	public override void ChangeScene()
	{
		string scene = SceneManager.PreviousScene;
		if(string.IsNullOrEmpty(scene))
		{
			scene = defaultBackScene;
			if(string.IsNullOrEmpty(scene))
			{
				scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(0).name;
			}
		}

		if(useSceneLoader)
		{
			if(string.IsNullOrEmpty(sceneLoaderSceneName))
			{
				SceneManager.LoadLevelWithLoadingScene(scene);
			}
			else
			{
				SceneManager.LoadLevelWithLoadingScene(scene, sceneLoaderSceneName);
			}
		}
		else
		{
			SceneManager.GotoScene(scene);
		}
	}
}
