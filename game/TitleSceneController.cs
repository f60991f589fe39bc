/*
 * Runs the title screen. It schedules the title voice-over and music, registers a back-button
 * action that asks for confirmation before quitting, and handles the Go press. Go stops the music,
 * then either loads the runner scene through a loading scene once the intro has been viewed, or
 * switches to the narrative intro scene. When switching, it loads the intro additively if needed,
 * makes it active, shows its first root object and unloads the title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class TitleSceneController : SceneController
{
	public void Start()
	{
		// The voice line is scheduled with a delay of 1 and the music with 3.5, both passed to
		// Utility.PerformAction from Start.
		Utility.PerformAction(this, 1f, () =>
		{
			AudioManager.Play("vo_title_title");
		});
		Utility.PerformAction(this, 3.5f, () =>
		{
			AudioManager.Play("mux_title");
		});
		// The guard keeps a single registration under "title_back" across repeated Starts, while
		// the default key is reassigned on every Start.
		if (!DeviceBackButtonManager.IsRegistered("title_back"))
		{
			DeviceBackButtonManager.RegisterBackButtonAction(OnDeviceBackButtonPressed, "title_back");
		}
		DeviceBackButtonManager.DefaultBackActionKey = "title_back";
	}
	
	public void OnGoPressed()
	{
		ApplicationModel.MINI_GAME_LOAD_ADDITIVE = true;
		AudioManager.Stop("music");
		AudioManager.PlayBetweenLoad("sfx_title_play");
		if (ApplicationModel.SaveData.hasViewedIntro)
		{
			SceneManager.LoadLevelWithLoadingScene("RunnerScene");
		}
		else
		{
			Scene narrativeIntroScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("NarrativeIntroScene");
			// An intro scene that is already loaded is reused with the same steps the coroutine
			// takes after loading: make it active, enable its first root object, unload the title
			// scene.
			if (!narrativeIntroScene.isLoaded)
			{
				StartCoroutine(LoadNarrativeIntroScene());
			}
			else
			{
				UnityEngine.SceneManagement.SceneManager.SetActiveScene(narrativeIntroScene);
                narrativeIntroScene.GetRootGameObjects()[0].SetActive(true);
                UnityEngine.SceneManagement.SceneManager.UnloadScene("TitleScene");
			}
		}
	}
	
	private IEnumerator LoadNarrativeIntroScene()
	{
		AsyncOperation loadOp = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("NarrativeIntroScene", LoadSceneMode.Additive);
		// Yielding until the additive load completes means GetSceneByName returns a loaded scene
		// whose root objects can be read.
		yield return loadOp;
		Scene narrativeIntroScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("NarrativeIntroScene");
		UnityEngine.SceneManagement.SceneManager.SetActiveScene(narrativeIntroScene);
		narrativeIntroScene.GetRootGameObjects()[0].SetActive(true);
		UnityEngine.SceneManagement.SceneManager.UnloadScene("TitleScene");
	}

	private void OnDeviceBackButtonPressed()
	{
		ShowQuitAppNativeDialog();
	}

	private void ShowQuitAppNativeDialog()
	{
		NativeBridge.DisplayConfirmationDialogue("Quit game", "Are you sure you want to exit?", "Quit", "Cancel", OnQuitAppDialogResult);
	}

	private void OnQuitAppDialogResult(DialogueResult result)
	{
		// Only a Positive result quits; any other result leaves the game running.
		if (result == DialogueResult.Positive)
		{
			Application.Quit();
		}
	}
}
