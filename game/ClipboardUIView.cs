/*
 * Drives a clipboard panel with five pages, activated one at a time, and five tab buttons whose
 * selected state follows the active page. Show and Hide start trigger-driven animations and track
 * isShowing and isTransitionComplete; the latter stays false until the animation's callback runs.
 * Every page change goes through SwitchToView, which hides all pages, activates one, refreshes its
 * content, optionally plays the page-turn animation and sound, then records activeView and updates
 * the tabs. The to-do view can ask for a detour before a page change: the clipboard turns to the
 * stats or CV page, waits for that page's animation event, then returns to the to-do page and
 * replays the completed-missions animation.
 */
using System;
using UnityEngine;

public class ClipboardUIView : MonoBehaviour {

	public enum ClipboardView {

		ToDo,
		CV,
		Stats,
		Settings,
		Challenge

	}
	/// <summary>
	/// HideEvent fires on every Hide call, while HideCompleteEvent fires only from the exit
	/// animation's callback, which starts only if the clipboard was showing.
	/// </summary>
	public event Action HideEvent = () => {};
	public event Action HideCompleteEvent = () => {};
	public event Action TermsPressedEvent = () => {};

	public Animator clipboardAnim;
	public MissionUIView toDoView;
	public CvUIView cvView;
	public StatsUIView statsView;
	public SettingsUIView settingsView;
	public ChallengeUIView challengeView;
	public ClipboardTabButton toDoTab;
	public ClipboardTabButton cvTab;
	public ClipboardTabButton statsTab;
	public ClipboardTabButton settingsTab;
    public ClipboardTabButton challengeTab;
    public Collider2D clipboardHideTouchArea;

	private bool isShowing;
	/// <summary>
	/// Starts true so a clipboard that has never animated reports no transition in progress; only
	/// Show and Hide set it false, and only when they start an animation.
	/// </summary>
	private bool isTransitionComplete = true;
	private ClipboardView activeView;

    public bool IsShowing {
        get {return this.isShowing;}
    }
    public bool IsTransitionComplete {
        get {return this.isTransitionComplete;}
    }

	/// <summary>
	/// The to-do callbacks are assigned rather than added, and Show calls Init on every show, so
	/// the child views are re-initialised each time the clipboard opens.
	/// </summary>
	public void Init() {

		toDoView.PageChangeStartEvent = OnToDoPageChangeStart;
		toDoView.PageChangeCompleteEvent = OnToDoPageChangeComplete;

		toDoView.PrePageChangeStatsUpdateEvent = OnToDoPrePageChangeStatsUpdate;
		toDoView.PrePageChangeCvUpdateEvent = OnToDoPrePageChangeCvUpdate;

		toDoView.Init();
		cvView.Init();
		statsView.Init();
		settingsView.Init();

	}

    /// <summary>
    /// Calling Show while already showing skips the intro animation and sound but still re-inits,
    /// re-enables the hide area and jumps to the requested page without a page turn.
    /// </summary>
    public void Show(ClipboardView view = ClipboardView.ToDo) {

		Init();

		if(!isShowing) {
            AnimationUtility.PlayAnimationUsingTriggerWithCallback(clipboardAnim, "show", "IntroAnimation", OnShowComplete, this);
			AudioManager.Play("sfx_runner_ui_clipboard_appears");
			isTransitionComplete = false;
		}
        clipboardHideTouchArea.enabled = true;
        this.isShowing = true;

        SwitchToView(view, false);
	}

	/// <summary>
	/// Runs when the intro animation ends; clearing missionLevelCompleted stops the list-complete
	/// voice from playing again on the next show.
	/// </summary>
	private void OnShowComplete() {
        
        if(ApplicationModel.RunnerGameModel.missionLevelCompleted) {
			AudioManager.Play("vo_game_list_complete");
            ApplicationModel.RunnerGameModel.missionLevelCompleted = false;
		}
        
		// The completed-missions animation plays only if the clipboard opened on the to-do page
		// and not every mission is done yet.
		if(activeView == ClipboardView.ToDo && !ApplicationModel.SaveData.allMissionsCompleted) {
            toDoView.UpdateCompletedMissionsAnim();
        }
        isTransitionComplete = true;
    }

	public void Hide() {

        // The hide sound, HideEvent and the disabled touch area happen even when already hidden;
        // only the exit animation and its transition are skipped.
        if(isShowing) {
            AnimationUtility.PlayAnimationUsingTriggerWithCallback(clipboardAnim, "hide", "ExitAnimation", OnHideComplete, this);
            isTransitionComplete = false;
        }
		AudioManager.Play("sfx_runner_ui_clipboard_down");
        clipboardHideTouchArea.enabled = false;
        this.isShowing = false;

		HideEvent();
	}

	private void OnHideComplete() {
		isTransitionComplete = true;
		HideCompleteEvent();
	}

	/// <summary>
	/// A value outside the enum matches no case and leaves the page and tabs unchanged.
	/// </summary>
	public void SwitchToView(ClipboardView view, bool animate = true) {
		switch (view) {
			case ClipboardView.ToDo:
				SwitchToToDoView(animate);
				break;
			case ClipboardView.CV:
				SwitchToCvView(animate);
				break;
			case ClipboardView.Stats:
				SwitchToStatsView(animate);
				break;
			case ClipboardView.Settings:
                SwitchToSettingsView(animate);
                break;
            case ClipboardView.Challenge:
                SwitchToChallengeView(animate);
                break;
		}
	}

	private void SwitchToToDoView(bool animate = true) {
		UpdateVisibleView(ClipboardView.ToDo);

		// Mission entries are rebuilt every time the to-do page is shown, including on Show.
		toDoView.InitMissionEntries();

        if(animate) {
			clipboardAnim.SetTrigger("pageChange");
			AudioManager.Play("sfx_runner_turnpage");
		}

		activeView = ClipboardView.ToDo;
		UpdateSelectedTab();
	}

	private void SwitchToCvView(bool animate = true) {
		UpdateVisibleView(ClipboardView.CV);

		// Init picks the page for the saved CV level; the pending flag is cleared before the fill
		// starts, so each CV increase plays the text fill once.
		cvView.Init();
		if(ApplicationModel.SaveData.isCvIncreasePending) {
			ApplicationModel.SaveData.isCvIncreasePending = false;
			cvView.FillCvPageText();
		}

        if(animate) {
			clipboardAnim.SetTrigger("pageChange");
			AudioManager.Play("sfx_runner_turnpage");
		}

		activeView = ClipboardView.CV;
		UpdateSelectedTab();
	}

	private void SwitchToStatsView(bool animate = true) {
		UpdateVisibleView(ClipboardView.Stats);

		// The star-level animation plays only when the saved star levels report a change.
		if(ApplicationModel.SaveData.starLevels.IsStarLevelChanged) {
			statsView.UpdateStarLevelsAnim();
		}

        if (animate) {
			clipboardAnim.SetTrigger("pageChange");
			AudioManager.Play("sfx_runner_turnpage");
		}

		// This voice line plays on every switch to stats, including a Show that opens on the stats
		// page with no page turn.
		AudioManager.Play("vo_game_stats_group");
		activeView = ClipboardView.Stats;
		UpdateSelectedTab();
	}

    private void SwitchToSettingsView(bool animate = true) {
        UpdateVisibleView(ClipboardView.Settings);

        if(animate) {
			clipboardAnim.SetTrigger("pageChange");
			AudioManager.Play("sfx_runner_turnpage");
		}

        activeView = ClipboardView.Settings;
        UpdateSelectedTab();
    }

    private void SwitchToChallengeView(bool animate = true) {
        UpdateVisibleView(ClipboardView.Challenge);

        if(animate) {
			clipboardAnim.SetTrigger("pageChange");
			AudioManager.Play("sfx_runner_turnpage");
		}

        activeView = ClipboardView.Challenge;
        UpdateSelectedTab();
    }

    /// <summary>
    /// All five pages are deactivated first, so exactly one stays active for any enum value; the
    /// OnXSelected handlers rely on that activeSelf state.
    /// </summary>
    private void UpdateVisibleView(ClipboardView view) {
        toDoView.gameObject.SetActive(false);
        cvView.gameObject.SetActive(false);
        statsView.gameObject.SetActive(false);
        settingsView.gameObject.SetActive(false);
        challengeView.gameObject.SetActive(false);

        switch(view) {
            case ClipboardView.ToDo:
                toDoView.gameObject.SetActive(true);
                break;
            case ClipboardView.CV:
                cvView.gameObject.SetActive(true);
                break;
            case ClipboardView.Stats:
                statsView.gameObject.SetActive(true);
                break;
            case ClipboardView.Settings:
                settingsView.gameObject.SetActive(true);
                break;
            case ClipboardView.Challenge:
                challengeView.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Must run after activeView is set, since each tab's selection is derived from it.
    /// </summary>
    private void UpdateSelectedTab() {
        toDoTab.Selected(activeView == ClipboardView.ToDo);
        cvTab.Selected(activeView == ClipboardView.CV);
        statsTab.Selected(activeView == ClipboardView.Stats);
        settingsTab.Selected(activeView == ClipboardView.Settings);
        challengeTab.Selected(activeView == ClipboardView.Challenge);
    }

	/// <summary>
	/// Tapping the tab of the page already showing does nothing, so the page turn and sound are not
	/// replayed.
	/// </summary>
	public void OnToDoSelected() {
		if(!toDoView.gameObject.activeSelf) {
			SwitchToView(ClipboardView.ToDo);
		}
	}

	public void OnCvSelected() {
		if(!cvView.gameObject.activeSelf) {
			SwitchToView(ClipboardView.CV);
		}
	}

	public void OnStatsSelected() {
		if(!statsView.gameObject.activeSelf) {
			SwitchToView(ClipboardView.Stats);
		}
	}

	public void OnSettingsViewSelected() {
        if(!settingsView.gameObject.activeSelf) {
            SwitchToView(ClipboardView.Settings);
        }
	}

    public void OnChallengeViewSelected() {
        if(!challengeView.gameObject.activeSelf) {
            SwitchToView(ClipboardView.Challenge);
        }
    }

	/// <summary>
	/// Hiding is refused while the to-do view reports it is animating.
	/// </summary>
	public void OnClipboardHidePressed() {
		if(!toDoView.IsAnimating) {
			Hide();
		}
	}

    /// <summary>
    /// While the to-do view turns a page, the tabs and the hide area stop taking touches so input
    /// cannot switch or close the clipboard mid-animation.
    /// </summary>
    private void OnToDoPageChangeStart() {
        clipboardHideTouchArea.enabled = false;
        toDoTab.tabCollider.enabled = false;
        cvTab.tabCollider.enabled = false;
        statsTab.tabCollider.enabled = false;
        settingsTab.tabCollider.enabled = false;
        challengeTab.tabCollider.enabled = false;
    }

    private void OnToDoPageChangeComplete() {
        clipboardHideTouchArea.enabled = true;
        toDoTab.tabCollider.enabled = true;
        cvTab.tabCollider.enabled = true;
        statsTab.tabCollider.enabled = true;
        settingsTab.tabCollider.enabled = true;
        challengeTab.tabCollider.enabled = true;
    }

	/// <summary>
	/// Unsubscribes first so this handler runs once per detour, then after 1.5 seconds turns back
	/// to the to-do page and half a second later plays the completed-missions animation.
	/// </summary>
	private void OnStatsStarLevelAnimComplete() {

		statsView.StarLevelAnimCompleteEvent -= OnStatsStarLevelAnimComplete;
		Utility.PerformAction(this, 1.5f, () => {
			SwitchToToDoView();
			Utility.PerformAction(this, 0.5f, () => {
				toDoView.UpdateCompletedMissionsAnim();
			});
		});

	}

	/// <summary>
	/// Same return path as the stats detour, but with a 1.8 second wait, and the unsubscribe
	/// happens inside the delayed action rather than immediately.
	/// </summary>
	private void OnCvUpdateAnimComplete() {

		Utility.PerformAction(this, 1.8f, () => {
			cvView.TextFillCompleteEvent -= OnCvUpdateAnimComplete;
			SwitchToToDoView();
			Utility.PerformAction(this, 0.5f, () => {
				toDoView.UpdateCompletedMissionsAnim();
			});
		});
	}

	private void OnToDoPrePageChangeStatsUpdate() {
		Utility.PerformAction(this, 0.5f, () => {
			// Subscribing before the switch matters because SwitchToStatsView is what starts the
			// star-level animation whose completion this handler waits for.
			statsView.StarLevelAnimCompleteEvent += OnStatsStarLevelAnimComplete;
			SwitchToStatsView();
		});
	}

	private void OnToDoPrePageChangeCvUpdate() {
		Utility.PerformAction(this, 0.5f, () => {
			// Subscribing before the switch matters because SwitchToCvView is what starts the text
			// fill when a CV increase is pending.
			cvView.TextFillCompleteEvent += OnCvUpdateAnimComplete;
			SwitchToCvView();
		});
	}

	public void OnTermsButtonPressed() {
		TermsPressedEvent();
	}

}
