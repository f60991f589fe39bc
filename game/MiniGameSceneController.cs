using UnityEngine;

/// <summary>
/// Links a mini-game controller to scene flow: shows the success or fail view and returns to the
/// runner scene or reloads for a retry.
/// </summary>
public class MiniGameSceneController : SceneController
{
    public GameObject miniGameSuccessView;
    public GameObject miniGameFailView;

    protected MiniGameController miniGameController;

    protected RunnerGameModel runnerGameModel;

    protected bool isInitialised = false;

    public override void Awake()
    {
        base.Awake();

        // data
        runnerGameModel = ApplicationModel.RunnerGameModel;

        // With additive loading, Init is called by the loader instead of by Awake.
        if (!ApplicationModel.MINI_GAME_LOAD_ADDITIVE) {
            Init ();
        }
    }

    public virtual void Init()
    {
        // Init flow
        // Additive Scene load: Called from MiniGameSceneLoader after Init Coroutine completes
        // Direct Scene Load: Called from Awake call on scene enter
        if (isInitialised) {
            return;
        }
        isInitialised = true;

        // ui
        touchController = FindObjectOfType<TouchController>();

        // set up mini game
        miniGameController = GetComponent<MiniGameController>();

        miniGameController.MiniGameSuccessEvent += OnMiniGameSuccess;
        miniGameController.MiniGameFailEvent += OnMiniGameFail;
        miniGameController.MiniGameRetryEvent += OnMiniGameRetry;

        // make success and fail views invisible
        if (miniGameSuccessView != null) {
            miniGameSuccessView.SetActive (false);
        }

        if (miniGameFailView != null) {
            miniGameFailView.SetActive (false);
        }

        miniGameController.Init ();

        AudioManager.Play ("mux_minigame");
    }

    public virtual void Terminate()
    {
        if (!isInitialised) {
            return;
        }

        miniGameController.Terminate ();

        miniGameController.MiniGameSuccessEvent -= OnMiniGameSuccess;
        miniGameController.MiniGameFailEvent -= OnMiniGameFail;
        miniGameController.MiniGameRetryEvent -= OnMiniGameRetry;

        isInitialised = false;
    }

    /* Game State methods */
    public virtual void OnMiniGameSuccess()
    {
        // show success screen
        if (miniGameSuccessView != null) {
            miniGameSuccessView.SetActive (true);
        }

        // unregister events to avoid glitches when exiting
        miniGameController.MiniGameSuccessEvent -= OnMiniGameSuccess;

        runnerGameModel.lastMiniGameSuccess = true;

        ExitScene ();
    }

    public virtual void OnMiniGameFail()
    {
        // show fail screen
        if (miniGameFailView != null) {
            miniGameFailView.SetActive (true);
        }

        // unregister events to avoid glitches when exiting
        miniGameController.MiniGameFailEvent -= OnMiniGameFail;

        runnerGameModel.lastMiniGameSuccess = false;

        ExitScene ();
    }

    public virtual void OnMiniGameRetry()
    {
        // Additive Scene Load
        if (ApplicationModel.MINI_GAME_LOAD_ADDITIVE)
        {
            MiniGameSceneLoader.LoadMiniGameScene(runnerGameModel.lastMiniGameType);
        }
        else
        {
            SceneManager.LoadLevelWithLoadingScene ("TitleScene");
        }
    }

    protected virtual void ExitScene()
    {
        // return to runner scene
        // Additive scene load
        if (ApplicationModel.MINI_GAME_LOAD_ADDITIVE)
        {
            // Handlers are removed before control goes back to the runner scene.
            Terminate();

            UnityEngine.SceneManagement.Scene runnerScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("RunnerScene");
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(runnerScene);

            // Assumes the runner scene's first root object holds RunnerSceneController and was
            // deactivated while the mini-game ran.
            GameObject runnerRoot = runnerScene.GetRootGameObjects()[0];
            runnerRoot.SetActive(true);
            
            RunnerSceneController runnerSceneController = runnerRoot.GetComponent<RunnerSceneController>();
            runnerSceneController.OnMiniGameExit();
            
        }
        // Scene direct load; Currently only used for dev purposes
        else
        {
            SceneManager.LoadLevelWithLoadingScene("TitleScene");
        }
    }

}
