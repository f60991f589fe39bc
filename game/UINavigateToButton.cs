/*
 * Goes to navigateToScene, either directly or, with useSceneLoader, through a loading scene;
 * sceneLoaderSceneName picks that scene when it is not empty.
 */
using UnityEngine;

public class UINavigateToButton : UIAbstractNavigateButton
{
	public string navigateToScene;
	public bool useSceneLoader;
	public string sceneLoaderSceneName = string.Empty;

	public override void ChangeScene()
	{
		if(useSceneLoader)
		{
			if(string.IsNullOrEmpty(sceneLoaderSceneName))
			{
				SceneManager.LoadLevelWithLoadingScene(navigateToScene);
			}
			else
			{
				SceneManager.LoadLevelWithLoadingScene(navigateToScene, sceneLoaderSceneName);
			}
		}
		else
		{
			SceneManager.GotoScene(navigateToScene);
		}
	}
}
