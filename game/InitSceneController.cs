using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class InitSceneController : SceneController
{
	AsyncOperation sceneLoadingOp; //used for loading asynch
	
	public override void Awake()
	{
		base.Awake(); 

		// Caps the frame rate for the whole application, not just this scene.
		Application.targetFrameRate=30; //set target frame rate
		
		//Initialize services
		Analytics.Init(); //no other dependencies

		//Start Load Scenes
		StartCoroutine(LoadScenes());
	}

	IEnumerator LoadScenes()
	{
		// Loaded only for a first-time player, and kept hidden until needed.
		if (!ApplicationModel.SaveData.hasViewedIntro) {
			sceneLoadingOp=UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("NarrativeIntroScene", LoadSceneMode.Additive); //load intro scene
			// The intro activates as it loads, or the load would never complete; its root is hidden below.
			sceneLoadingOp.allowSceneActivation=true;
			yield return sceneLoadingOp; //wait for unity to finish loading intro scene
			
			// Assumes the intro scene's first root object holds the whole intro.
			GameObject narrativeIntroRoot=UnityEngine.SceneManagement.SceneManager.GetSceneByName("NarrativeIntroScene").GetRootGameObjects()[0];
			narrativeIntroRoot.SetActive(false);
		}

		sceneLoadingOp=UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("TitleScene", LoadSceneMode.Additive); //load title scene
		yield return sceneLoadingOp; //wait for unity to finish loading title scene
		
		// Makes the title scene the active one, so its lighting and newly created objects belong
		// to it before InitScene goes away.
		UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("TitleScene"));
		
		// Runs last, since unloading this scene destroys this controller and its coroutine.
		UnityEngine.SceneManagement.SceneManager.UnloadScene("InitScene"); //unload this InitScene so it's not loaded in hierarchy at any time outside the init process
	}
}
