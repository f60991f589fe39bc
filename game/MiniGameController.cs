/*
 * Abstract base component for the mini games. It sets up the shared UI, starts the chosen
 * curriculum level and counts persistent attempt, completion, failure and replay totals, which it
 * also reports to Unity Analytics. Init resets the UI, reads the level and then lets the subclass
 * assign its level data and goal. Pressing Go calls the subclass's CheckIfCorrect. A correct
 * answer plays a timed payoff and raises the success event only after both the voice line and the
 * delay timer finish. A wrong answer plays a shake and explosion, then offers to buy a hint.
 * Cancelling raises the fail event, while confirming opens the help screen, whose close raises the
 * retry event.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public abstract class MiniGameController : MonoBehaviour
{
    /// <summary>
    /// Price handed to the buy-hint popup when it opens after a failed solution.
    /// </summary>
    protected const int BUY_HINT_AMOUNT = 100;

    /// <summary>
    /// The chosen value is also cast to int to index the save-data counter arrays, and it forms the
    /// back-button key "mini_game_" plus its name.
    /// </summary>
    [EnumSubset(typeof(MiniGameType), new int[] { (int)MiniGameType.ExplosivesExpert, (int)MiniGameType.Accountant, (int)MiniGameType.KeyGrip, (int)MiniGameType.StuntWoman })]
    public MiniGameType miniGameType = MiniGameType.None;

    public CharacterInstructionUI characterInstructionUi;
    public BuyEventUIView buyHintUi;
    public HelpScreen helpScreen;
    /// <summary>
    /// Its full or empty state and its Collider2D are switched together by SetGoButtonActive.
    /// </summary>
    public ToggleEmptyFullSlot goButton;

    public ParticleSystem explosion;
    public GameObject runnerPayoff;

    /// <summary>
    /// The payoff is shown runnerPayoffDelay seconds after success, and the success timer ends
    /// successSceneEndDelay seconds after that. With the defaults that is 1 + 2 = 3 seconds.
    /// </summary>
    public float runnerPayoffDelay = 1f;
    public float successSceneEndDelay = 2f;

    /// <summary>
    /// After a failure the explosion starts explosionDelayTime seconds in, and the buy popup
    /// appears explosionObscureTime seconds later. With the defaults that is 0.5 + 1.5 = 2 seconds.
    /// </summary>
    public float explosionDelayTime = 0.5f;
    public float explosionObscureTime = 1.5f;

    public int setCurriculumLevelDEBUG = -1;

    // protected states
    protected bool isHelpPlayback = false;
    /// <summary>
    /// Reset in Init and cleared by OnFirstInteraction, so the Go button is revealed only once per
    /// Init.
    /// </summary>
    protected bool isFirstInteraction = true;

    protected string instructionText;
    protected string helpScreenTitleText;

    /// <summary>
    /// Stays -1 until InitCurriculumLevel runs. It is zero-based, and the tracking events send it
    /// plus one, so index 0 is reported as level 1.
    /// </summary>
    protected int currentCurriculumLevelIndex = -1;

    protected SceneController sceneController;
    /// <summary>
    /// Filled once in Init, so cameras created later are not shaken on failure.
    /// </summary>
    protected Camera[] cams;

    /// <summary>
    /// Both flags must be true before CheckPayoffDelayComplete raises the success event. They are
    /// set by separate callbacks, so either one may finish first.
    /// </summary>
    protected bool payoffVoComplete = false;
    protected bool payoffDelayTimerComplete = false;

    // content init
    protected abstract void AssignCurrentCurriculumLevel();

    /// <summary>
    /// Called right after AssignCurrentCurriculumLevel in Init, so it can rely on the level data
    /// already being assigned.
    /// </summary>
    protected abstract void SetUpGoal();

    // custom events
    public event System.Action MiniGameSuccessEvent = delegate { };
    /// <summary>
    /// Each event starts with an empty delegate, so the Invoke helpers can raise it without a null
    /// check even when nothing has subscribed.
    /// </summary>
    public event System.Action MiniGameFailEvent = delegate { };
    public event System.Action MiniGameRetryEvent = delegate { };
    public event System.Action HintPlaybackCompleteEvent = delegate { };

    // solution submit event
    protected abstract bool CheckIfCorrect();

    /// <summary>
    /// Static, so it survives scene loads. InitCurriculumLevel uses it at most once and then sets
    /// it back to -1.
    /// </summary>
    public static int sceneLevelDebug = -1;    // DEBUG: For specifying the curriculum level of the minigame when loaded ie. from the editor and not through the transitional minigame view;

    /* Lifecycle methods */

    // common set up method
    public virtual void Init()
    {
        sceneController = GetComponent<SceneController>();

        // A TouchController must be present in the loaded scenes. Otherwise tc is null and the
        // next line throws.
        TouchController tc = FindObjectOfType<TouchController> ();
        tc.alwaysExecDefaultHandler = true;
        // cache cams
        cams = (Camera[])FindObjectsOfType(typeof(Camera));

        // Set again here so that a repeated Init reveals the Go button again on the next first
        // interaction.
        isFirstInteraction = true;

        // The buy popup stays hidden until a failed solution opens it.
        if (buyHintUi != null) { buyHintUi.gameObject.SetActive(false); }

        if (helpScreen != null) {
            helpScreen.gameObject.SetActive(false);

            // help screen event handlers, removed first so a repeat Init does not add them twice
            helpScreen.PlayEvent -= PlayHint;
            helpScreen.PauseEvent -= PauseHint;
            helpScreen.ReplayEvent -= ResetHint;
            helpScreen.CloseEvent -= CloseHint;
            helpScreen.PlayEvent += PlayHint;
            helpScreen.PauseEvent += PauseHint;
            helpScreen.ReplayEvent += ResetHint;
            helpScreen.CloseEvent += CloseHint;
        }

        if(runnerPayoff!=null)
        {
            // The payoff object stays hidden until OnSolutionSuccess moves it into view.
            runnerPayoff.SetActive(false);
        }

        // default to go button OFF
        SetGoButtonActive(false, true);

        // The order matters: the level index must be set before the subclass reads it in
        // AssignCurrentCurriculumLevel, and the goal is built after that.
        InitCurriculumLevel();

        // content init
        AssignCurrentCurriculumLevel();

        SetUpGoal();

        // Hide speech bubble after initial instruction is done
        if (characterInstructionUi != null)
        {
            // Uses this component to run a half-second delay before the bubble is hidden.
            Utility.PerformAction(this, 0.5f, () => characterInstructionUi.ShowSpeechBubble(false));
        }

        // register device back button events
        if (!DeviceBackButtonManager.IsRegistered("mini_game_" + miniGameType.ToString()))
            DeviceBackButtonManager.RegisterBackButtonAction(OnDeviceBackButtonPressed, "mini_game_" + miniGameType.ToString());

        // set as default back button event until otherwise specified
        DeviceBackButtonManager.DefaultBackActionKey = "mini_game_" + miniGameType.ToString();

        // Runs after the level index is set, so the reported level is the one actually started.
        SendAttemptedTrackingEvent(miniGameType);
    }

    public virtual void OnDestroy()
    {
        // The key must be built exactly as in Init so that the same action is removed.
        DeviceBackButtonManager.UnregisterBackButtonAction("mini_game_" + miniGameType.ToString());
    }

    /// <summary>
    /// Empty hook for subclasses. MiniGameSceneController calls it while tearing down before it
    /// returns to the runner scene.
    /// </summary>
    public virtual void Terminate()
    {
        
    }

    protected void InitCurriculumLevel()
    {
        // curriculum level
        currentCurriculumLevelIndex = ApplicationModel.SaveData.GetMiniGameCurriculumLevel (ApplicationModel.RunnerGameModel.lastMiniGameType);
        // The level is read for the runner model's last mini game type, not for the miniGameType
        // field. It is then clamped to 0..5, so a saved 7 becomes 5 and -1 becomes 0.
        currentCurriculumLevelIndex = Mathf.Clamp (currentCurriculumLevelIndex, 0, 5);

        // Play via transitional mini game scene loader
        if (ApplicationModel.MINI_GAME_LOAD_ADDITIVE)
        {
            // With additive loading the method returns here, so the debug override below applies
            // only to direct scene loads.
            return;
        }

        // Play via Direct Scene Load
        // Override on scene entry; Currently set in the inspector before entering scene from editor
        // Only a debug level that was set replaces the clamped saved level.
        if (SceneManager.PreviousScene == SceneManager.CurrentScene && sceneLevelDebug != -1)
        {
            // The debug value skips the 0 to 5 clamp. Setting it back to -1 makes the override
            // apply to a single load.
            currentCurriculumLevelIndex = sceneLevelDebug;
            sceneLevelDebug = -1;
        }

        Debug.Log ("Set current curriculum level index to: " + currentCurriculumLevelIndex.ToString());
    }

    /* Gameplay methods */

    protected virtual void ResolveSolution()
    {
        // Unlike in Init, there is no null check here, so characterInstructionUi must be assigned.
        characterInstructionUi.HideSpeechBubble();

        if (CheckIfCorrect())
        {
            OnSolutionSuccess();
        }
        else
        {
            OnSolutionFail();
        }
    }

    protected void SetGoButtonActive(bool active, bool forceUpdate = false)
    {
        // The button changes only when its state differs from the request. Init passes forceUpdate
        // so the button and its collider start off whatever IsFull reports.
        if (goButton.IsFull != active || forceUpdate)
        {
            goButton.SetFull(active);
            // The collider follows the visual state, so an empty button cannot be tapped.
            goButton.GetComponent<Collider2D>().enabled = active;
        }
    }

    /* Buy hints methods */
    protected virtual void ShowBuyHintUI(int buyAmount = -1)
    {
        buyHintUi.gameObject.SetActive(true);
        // Both handlers unsubscribe themselves on either outcome, so each opening leaves exactly
        // one pair attached.
        buyHintUi.BuyConfirmEvent += OnBuyConfirmEvent;
        buyHintUi.BuyCancelEvent += OnBuyCancelEvent;
        buyHintUi.Init(buyAmount);
    }

    protected virtual void OnBuyConfirmEvent()
    {
        // Both handlers are removed, so a later ShowBuyHintUI does not stack a second pair.
        buyHintUi.BuyConfirmEvent -= OnBuyConfirmEvent;
        buyHintUi.BuyCancelEvent -= OnBuyCancelEvent;

        buyHintUi.gameObject.SetActive(false);

        ShowHelpScreen();
    }

    protected virtual void OnBuyCancelEvent()
    {
        buyHintUi.BuyConfirmEvent -= OnBuyConfirmEvent;
        buyHintUi.BuyCancelEvent -= OnBuyCancelEvent;

        buyHintUi.gameObject.SetActive(false);

        // Declining the hint ends the mini game as a failure, and the scene controller then
        // returns to the runner.
        InvokeMiniGameFailEvent();
    }

    /* Hint playback methods */
    protected virtual void ShowHelpScreen()
    {
        isHelpPlayback = true;

        helpScreen.gameObject.SetActive(true);
        // helpScreenTitleText is expected to have been set by the subclass before this point.
        helpScreen.SetTitleText(helpScreenTitleText);
        // Starts playback from the beginning each time the help screen opens.
        ResetHint();
    }

    protected virtual void OnHelpScreenComplete()
    {
        isHelpPlayback = false;

        InvokeMiniGameHintPlaybackCompleteEvent();
    }

    public virtual void ResetHint()
    {
        isHelpPlayback = true;
        helpScreen.Reset();
    }

    public virtual void PlayHint()
    {   
        // Time.timeScale is global, so PauseHint freezes all scaled-time updates in the game until
        // this sets it back to 1.
        Time.timeScale = 1f;
    }

    public virtual void PauseHint()
    {   
        Time.timeScale = 0f;
    }
    
    public virtual void CloseHint()
    {
        // Counts as both a replay and an extra attempt.
        SendReplayedTrackingEvent(miniGameType);

        // Restores this mini game's back action as the default, then raises the retry event.
        // MiniGameSceneController answers it by reloading the mini game or the title scene.
        DeviceBackButtonManager.DefaultBackActionKey = "mini_game_" + miniGameType.ToString();

        InvokeMiniGameRetryEvent();
    }

    /* Mini game methods */
    // NOTE: Call on the first time there is an interaction with the minigame
    protected virtual void OnFirstInteraction()
    {
        // Only the first call after Init has any effect, so subclasses can call this on every
        // interaction.
        if (isFirstInteraction)
        {
            // hide instruction UI
            characterInstructionUi.HideSpeechBubble();
            // show GO button
            SetGoButtonActive(true);

            isFirstInteraction = false;
        }
    }

    protected virtual void OnSolutionSuccess()
    {
        // After runnerPayoffDelay the payoff rises into place from y = -24 over 0.2 seconds. A
        // second delay then marks the timer half of the success gate.
        Utility.PerformAction(this, runnerPayoffDelay, () =>
        {
            if(runnerPayoff!=null)
            {
                runnerPayoff.SetActive(true);
                iTween.MoveFrom(runnerPayoff, new Vector3 (runnerPayoff.transform.position.x, -24f, runnerPayoff.transform.position.z), 0.2f);
            }

            Utility.PerformAction(this, successSceneEndDelay, () =>
            {
                payoffDelayTimerComplete = true;
                CheckPayoffDelayComplete ();
            });
        });

        // The TimedAction callback marks the voice half of the success gate.
        AudioManager.Play ("vo_minigame_correct_group", 0, new TimedAction(() => {
            payoffVoComplete = true;
            CheckPayoffDelayComplete ();
        }, 1f, null, 0f));

        SendCompletedTrackingEvent(miniGameType);

        // Unlock next highest curriculum level?
        if (ApplicationModel.SaveData.mgHighestCurriculumLevel [(int)miniGameType] < currentCurriculumLevelIndex + 1)
        {
            ApplicationModel.SaveData.mgHighestCurriculumLevel [(int)miniGameType]++;

            // Tracking
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("miniGameType", miniGameType.ToString());
            dict.Add("curriculumLevel", ApplicationModel.SaveData.mgHighestCurriculumLevel [(int)miniGameType]);
            Analytics.CustomEvent("highestCurriculumLevelCompleted", dict);
        }
    }

    protected virtual void OnSolutionFail()
    {
        // An immediate light shake of 0.1 units for 2.5 seconds on every cached camera, in local
        // space.
        foreach (Camera cam in cams) {
            iTween.ShakePosition (cam.gameObject, iTween.Hash ("amount", new Vector3 (0.1f, 0.1f, 0.1f), "time", 2.5f, "islocal", true));
        }

        // After explosionDelayTime the fail voice plays. If an explosion is assigned, the light
        // shake is stopped and replaced by a 0.2 shake lasting explosionObscureTime + 1 seconds.
        Utility.PerformAction(this, explosionDelayTime, () =>
        {
            PlayFailVo();

            // animate
            if (explosion != null)
            {
                foreach (Camera cam in cams) {
                    iTween.Stop (cam.gameObject);
                    iTween.ShakePosition (cam.gameObject, iTween.Hash ("amount", new Vector3 (0.2f, 0.2f, 0.2f), "time", explosionObscureTime + 1f, "islocal", true));
                }

                explosion.Play();
            }

            // The popup opens while the explosion still covers the screen, and the particles are
            // stopped at the same moment.
            Utility.PerformAction(this, explosionObscureTime, () => {
                ShowBuyHintUI (BUY_HINT_AMOUNT);

                // stop particle system
                if (explosion != null)
                {
                    explosion.Stop ();
                }
            });
        });

        // The failure is counted right away, before any of the delayed steps run.
        SendFailedTrackingEvent(miniGameType);
    }

    /* Success Payoffs */
    protected virtual void CheckPayoffDelayComplete()
    {
        // Whichever callback finishes second raises the success event.
        if (payoffVoComplete && payoffDelayTimerComplete) {
            InvokeMiniGameSuccessEvent ();
        }
    }

    /* GUI override methods */

    // NOTE: Default UI handler
    public virtual void OnGoButtonPressed()
    {
        // Hiding the button stops a second press while the answer is being resolved.
        goButton.gameObject.SetActive(false);

        ResolveSolution();
    }

    protected virtual void OnDeviceBackButtonPressed()
    {
        // cancel popup if shown
        if (buyHintUi.gameObject.activeSelf) {
            OnBuyCancelEvent ();
        }
        // replay intro
        else if (goButton.gameObject.activeSelf) {
            characterInstructionUi.OnCharacterHeadPressed ();
        }
    }

    protected virtual void PlayFailVo()
    {
        AudioManager.Play("vo_minigame_wrong_group");
        AudioManager.Play("sfx_minigame_wrong");
    }

    /* Mini Game Events */
    protected void InvokeMiniGameSuccessEvent()
    {
        // C# events can only be raised inside the class that declares them, so subclasses raise
        // them through these helpers.
        MiniGameSuccessEvent();
    }

    protected void InvokeMiniGameFailEvent()
    {
        MiniGameFailEvent();
    }

    protected void InvokeMiniGameRetryEvent()
    {
        MiniGameRetryEvent();
    }

    protected void InvokeMiniGameHintPlaybackCompleteEvent()
    {
        HintPlaybackCompleteEvent();
    }




    /* Tracking Events */
    protected void SendAttemptedTrackingEvent(MiniGameType miniGameType)
    {
        // Each tracking method increments a persistent counter indexed by the mini game type, then
        // sends that total with the one-based level.
        ApplicationModel.SaveData.mgAttempted [(int)miniGameType]++;
        
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("miniGameType", miniGameType.ToString());
        dict.Add("curriculumLevel", (currentCurriculumLevelIndex + 1));
        dict.Add("totalAttempted", ApplicationModel.SaveData.mgAttempted [(int)miniGameType]);
        Analytics.CustomEvent("miniGameAttempted", dict);
    }
    
    protected void SendCompletedTrackingEvent(MiniGameType miniGameType)
    {
        ApplicationModel.SaveData.mgCompleted [(int)miniGameType]++;
        
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("miniGameType", miniGameType.ToString());
        dict.Add("curriculumLevel", (currentCurriculumLevelIndex + 1));
        dict.Add("totalCompleted", ApplicationModel.SaveData.mgCompleted [(int)miniGameType]);
        Analytics.CustomEvent("miniGameCompleted", dict);
    }
    
    protected void SendFailedTrackingEvent(MiniGameType miniGameType)
    {
        ApplicationModel.SaveData.mgFailed [(int)miniGameType]++;
        
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("miniGameType", miniGameType.ToString());
        dict.Add("curriculumLevel", (currentCurriculumLevelIndex + 1));
        dict.Add("totalFailed", ApplicationModel.SaveData.mgFailed [(int)miniGameType]);
        Analytics.CustomEvent("miniGameFailed", dict);
    }

    protected void SendReplayedTrackingEvent(MiniGameType miniGameType)
    {
        // Replaying counts as 1 extra attempt
        ApplicationModel.SaveData.mgAttempted [(int)miniGameType]++;
        // The attempted counter was raised above, but the event reports only the replay total.
        ApplicationModel.SaveData.mgReplayed [(int)miniGameType]++;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("miniGameType", miniGameType.ToString());
        dict.Add("curriculumLevel", (currentCurriculumLevelIndex + 1));
        dict.Add("totalReplayed", ApplicationModel.SaveData.mgReplayed [(int)miniGameType]);
        Analytics.CustomEvent("miniGameReplayed", dict);
    }
}
