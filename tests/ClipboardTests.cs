// The clipboard and its pages: to-do, CV, stats, settings and challenge.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using View = ClipboardUIView.ClipboardView;

/// <summary>
/// The constructor builds a clipboard by hand, giving each page the children its view reads. The
/// tests then drive it through Show, Hide, the tab handlers and the end of a run.
/// </summary>
public class ClipboardTests : GameTest
{
    /// <summary>
    /// Missions from MissionTests; RunAndShow completes them, and some tests set their level
    /// directly.
    /// </summary>
    readonly MissionManager missions;
    readonly ClipboardUIView clipboard;
    /// <summary>
    /// Names of raised clipboard events in the order they fired, appended by the handlers wired up
    /// in the constructor.
    /// </summary>
    readonly List<string> events = new List<string>();

    static GameObject Child(GameObject parent, string name)
    {
        return StartScenes.Child(parent, name);
    }

    static T Page<T>(GameObject root, string name) where T : Component
    {
        return Child(root, name).AddComponent<T>();
    }

    /// <summary>
    /// Creates count children named after the parent with an index suffix, e.g. List0, List1, List2
    /// under the to-do list.
    /// </summary>
    static GameObject[] Children(GameObject parent, int count)
    {
        return Enumerable.Range(0, count).Select(i => Child(parent, parent.name + i)).ToArray();
    }

    /// <summary>The runner scene's clipboard with its pages and tabs, and the missions as RunnerSceneController sets them up.</summary>
    public ClipboardTests()
    {
        // The AudioManager is created before the views; the settings test later reads its channel
        // volumes.
        new GameObject("AudioManager").AddComponent<AudioManager>();
        missions = MissionTests.Missions();
        // The cached level is a copy of the current one. It is the baseline the to-do page
        // compares against to find the missions done since.
        ApplicationModel.RunnerGameModel.CachedMissionLevel = missions.MissionLevel.Clone();

        GameObject root = new GameObject("Clipboard");
        clipboard = root.AddComponent<ClipboardUIView>();
        clipboard.clipboardAnim = root.AddComponent<Animator>();
        clipboard.clipboardHideTouchArea = Child(root, "HideArea").AddComponent<BoxCollider2D>();

        MissionUIView toDo = clipboard.toDoView = Page<MissionUIView>(root, "ToDo");
        toDo.photoDisplay = Child(toDo.gameObject, "Photo");
        toDo.propTypeDisplay = Child(toDo.gameObject, "PropIcon");
        toDo.missionNumberText = Child(toDo.gameObject, "Number").AddComponent<Text>();
        toDo.missionListView = Child(toDo.gameObject, "List");
        toDo.wellDoneView = Child(toDo.gameObject, "WellDone");
        // Entries are filled by mission type in this priority. The Any test changes it to show how
        // unlisted types are placed.
        toDo.missionEntryOrderPriority = new[] { MissionType.MiniGame, MissionType.Any, MissionType.Prop };
        toDo.missionEntries = Children(toDo.missionListView, 3).Select(e => new MissionEntryUI { missionText = e.AddComponent<Text>(), animator = e.AddComponent<Animator>() }).ToArray();
        toDo.missionEntries[0].isCrossThrough = true;
        GameObject[] photos = Children(toDo.photoDisplay, 6), props = Children(toDo.propTypeDisplay, 5);
        // Index i pairs with the mini-game type, or prop type, whose value is i: six photos and
        // five prop icons.
        toDo.photoTypeList = photos.Select((p, i) => new MiniGameTypeGameObjectPair { miniGameType = (MiniGameType)i, gameObject = p }).ToArray();
        toDo.propTypeList = props.Select((p, i) => new PropTypeGameObjectPair { propType = (PropType)i, gameObject = p }).ToArray();
        toDo.pageChangeCamera = Child(root, "PageChangeCamera").AddComponent<Camera>();
        toDo.pageChangeCanvas = Child(root, "PageChangeCanvas").AddComponent<Canvas>();
        toDo.pageChangeAnimator = toDo.pageChangeCanvas.gameObject.AddComponent<Animator>();
        toDo.pageChangeTransform = toDo.pageChangeCanvas.transform;
        // The page-turn camera and canvas start hidden. The all-done test expects the camera to
        // show only during the turn.
        toDo.pageChangeCamera.gameObject.SetActive(false);
        toDo.pageChangeCanvas.gameObject.SetActive(false);

        clipboard.cvView = Page<CvUIView>(root, "CV");
        clipboard.cvView.cvPages = RunnerScene.CvPages(clipboard.cvView.gameObject);

        StatsUIView stats = clipboard.statsView = Page<StatsUIView>(root, "Stats");
        stats.totalCoinsText = Child(stats.gameObject, "Coins").AddComponent<TextMesh>();
        stats.propsCollectedText = Child(stats.gameObject, "Props").AddComponent<TextMesh>();
        stats.longestRunText = Child(stats.gameObject, "LongestRun").AddComponent<TextMesh>();
        stats.starLevelEarnedParticles = Child(stats.gameObject, "Particles").AddComponent<ParticleSystem>();
        // Six star displays, one per mini-game type by index, each with six slots. The stats test
        // reads each slot's full child and the colour of its empty sprite.
        stats.miniGameStarDisplays = Children(stats.gameObject, 6).Select((d, i) =>
        {
            MiniGameStarDisplay display = d.AddComponent<MiniGameStarDisplay>();
            display.miniGameType = (MiniGameType)i;
            display.starSlots = Children(d, 6).Select(s =>
            {
                ToggleEmptyFullSlot slot = s.AddComponent<ToggleEmptyFullSlot>();
                slot.empty = Child(s, "Empty");
                slot.empty.AddComponent<tk2dSprite>();
                slot.full = Child(s, "Full");
                return slot;
            }).ToArray();
            return display;
        }).ToArray();

        SettingsUIView settings = clipboard.settingsView = Page<SettingsUIView>(root, "Settings");
        settings.sfxMuteDisplay = Child(settings.gameObject, "SfxMuted");
        settings.musicMuteDisplay = Child(settings.gameObject, "MusicMuted");
        settings.lightingOnDisplay = Child(settings.gameObject, "LightingOn");
        settings.lightingOffDisplay = Child(settings.gameObject, "LightingOff");
        clipboard.challengeView = Page<ChallengeUIView>(root, "Challenge");

        // Each tab gets a collider, which the all-done test sees disabled during a page turn, and
        // a Selected child marking the open tab.
        Func<string, ClipboardTabButton> tab = name =>
        {
            ClipboardTabButton button = Child(root, name + "Tab").AddComponent<ClipboardTabButton>();
            button.tabCollider = button.gameObject.AddComponent<BoxCollider2D>();
            button.selectedState = Child(button.gameObject, "Selected");
            return button;
        };
        clipboard.toDoTab = tab("ToDo");
        clipboard.cvTab = tab("CV");
        clipboard.statsTab = tab("Stats");
        clipboard.settingsTab = tab("Settings");
        clipboard.challengeTab = tab("Challenge");

        // Every handler logs its event by name; lighting also logs its flag, e.g. lighting True.
        clipboard.HideEvent += () => events.Add("hide");
        clipboard.HideCompleteEvent += () => events.Add("hideComplete");
        clipboard.TermsPressedEvent += () => events.Add("terms");
        clipboard.cvView.TextFillCompleteEvent += () => events.Add("cvFilled");
        settings.HomePressedEvent += () => events.Add("home");
        settings.LightingEnabledEvent += on => events.Add("lighting " + on);
        clipboard.challengeView.ChallengePressedEvent += () => events.Add("challenge");
    }

    /// <summary>
    /// Pages are listed in the order the View values are taken to run, so AssertOpenOn can index
    /// pages and tabs by (int)view.
    /// </summary>
    Component[] Pages
    {
        get { return new Component[] { clipboard.toDoView, clipboard.cvView, clipboard.statsView, clipboard.settingsView, clipboard.challengeView }; }
    }

    /// <summary>
    /// Checks that the page and tab at index (int)view are active and every other page and tab is
    /// inactive.
    /// </summary>
    void AssertOpenOn(View view)
    {
        ClipboardTabButton[] tabs = { clipboard.toDoTab, clipboard.cvTab, clipboard.statsTab, clipboard.settingsTab, clipboard.challengeTab };
        for (int i = 0; i < tabs.Length; i++)
        {
            Assert.Equal(i == (int)view, Pages[i].gameObject.activeSelf);
            Assert.Equal(i == (int)view, tabs[i].selectedState.activeSelf);
        }
    }

    /// <summary>
    /// True while the entry's animator is in the StrikeAnim state on layer 0.
    /// </summary>
    bool Striking(int entry)
    {
        return clipboard.toDoView.missionEntries[entry].animator.GetCurrentAnimatorStateInfo(0).IsName("StrikeAnim");
    }

    string[] EntryTexts
    {
        get { return clipboard.toDoView.missionEntries.Select(e => e.missionText.text).ToArray(); }
    }

    /// <summary>The clipboard seen before a run, the run completing the given missions of the level, then the clipboard shown again.</summary>
    void RunAndShow(int missionCount)
    {
        // Show and Hide are each given 1.2 s to finish, as at the start of a run; only then are
        // missions completed.
        clipboard.Show();
        Run(1.2f);
        clipboard.Hide();
        Run(1.2f);
        // Completes the first missionCount missions in list order by reporting each at its own
        // target value, then saves the level before showing the clipboard again.
        foreach (Mission mission in missions.Missions.Take(missionCount).ToArray())
        {
            missions.SetMissionProgress(mission.type, mission.value, mission.miniGameType, mission.propType);
        }
        missions.SaveMissionLevelData();
        clipboard.Show();
    }

    [Fact]
    public void ShowOpensOnThePageAndTheTabsSwitchPages()
    {
        // Show with a view opens straight on that page. Each tab handler then switches the page
        // and its tab together.
        clipboard.Show(View.CV);
        Assert.True(clipboard.IsShowing);
        AssertOpenOn(View.CV);
        var tabs = new Dictionary<View, Action>
        {
            { View.Stats, clipboard.OnStatsSelected }, { View.Settings, clipboard.OnSettingsViewSelected },
            { View.Challenge, clipboard.OnChallengeViewSelected }, { View.ToDo, clipboard.OnToDoSelected }, { View.CV, clipboard.OnCvSelected }
        };
        foreach (var pair in tabs)
        {
            pair.Value();
            AssertOpenOn(pair.Key);
        }
    }

    [Fact]
    public void HidingRaisesHideThenHideCompleteAndTermsRaisesItsEvent()
    {
        clipboard.Show();
        Run(1.2f);
        Assert.True(clipboard.IsTransitionComplete);
        // The hide press raises hide at once and disables the hide touch area. hideComplete
        // follows once the 1.2 s animation has run.
        clipboard.OnClipboardHidePressed();
        Assert.Equal(new[] { "hide" }, events);
        Assert.False(clipboard.clipboardHideTouchArea.enabled);
        Run(1.2f);
        Assert.Equal(new[] { "hide", "hideComplete" }, events);
        // Hide on a hidden clipboard, and Show on a showing one, finish at once and leave the
        // transition complete.
        clipboard.Hide();
        Assert.True(clipboard.IsTransitionComplete);
        clipboard.Show();
        Run(1.2f);
        clipboard.Show(View.CV);
        Assert.True(clipboard.IsTransitionComplete);
        clipboard.OnTermsButtonPressed();
        Assert.Equal("terms", events.Last());
    }

    [Fact]
    public void ToDoListsTheMissionsAndStrikesThroughThoseDoneSinceTheCache()
    {
        // Two of three missions are done. Level 1 shows its missions in list order, with the Key
        // Grip photo up and the prop icon hidden.
        RunAndShow(2);
        Assert.Equal(new[] { "Help the Key Grip.", "Collect 50 coins.", "Jump over 3 obstacles." }, EntryTexts);
        Assert.Equal("1", clipboard.toDoView.missionNumberText.text);
        Assert.True(clipboard.toDoView.photoTypeList[(int)MiniGameType.KeyGrip].gameObject.activeSelf);
        Assert.False(clipboard.toDoView.propTypeDisplay.activeSelf);
        // Strikes play one at a time: entry 0 by 1.7 s. A hide press during the strikes leaves the
        // clipboard showing until entry 1 has struck. Entry 2 never strikes, the level stays at
        // index 0, and no page turn starts.
        Run(1.7f);
        Assert.True(Striking(0));
        Assert.False(Striking(1));
        clipboard.OnClipboardHidePressed();
        Assert.True(clipboard.IsShowing);
        Run(1.55f);
        Assert.True(Striking(1));
        Run(3f);
        Assert.False(Striking(2));
        Assert.Equal(0, missions.MissionLevel.levelIndex);
        Assert.False(clipboard.toDoView.pageChangeCamera.gameObject.activeSelf);
        // The next run caches the level as it stands: nothing is struck again.
        ApplicationModel.RunnerGameModel.CachedMissionLevel = missions.MissionLevel.Clone();
        // With the strikes finished, a hide press closes the clipboard at once.
        clipboard.OnClipboardHidePressed();
        Assert.False(clipboard.IsShowing);
        Run(1.2f);
        clipboard.Show();
        Run(1.7f);
        Assert.False(Striking(0));
    }

    [Fact]
    public void AnyTakesOneMissionOfATypeNotListedAndTheRestFillTheEmptySlots()
    {
        // With Prop first in the priority and no prop mission, Any takes the coins mission as the
        // first of an unlisted type. The mini-game and jump missions then fill the remaining slots
        // in list order.
        clipboard.toDoView.missionEntryOrderPriority = new[] { MissionType.Prop, MissionType.Any };
        clipboard.Show();
        Assert.Equal(new[] { "Collect 50 coins.", "Help the Key Grip.", "Jump over 3 obstacles." }, EntryTexts);
    }

    [Fact]
    public void AllDoneTurnsThePageToTheNextLevel()
    {
        RunAndShow(3);
        Assert.False(clipboard.cvTab.tabCollider.enabled);
        Run(6f);
        Assert.True(clipboard.toDoView.pageChangeCamera.gameObject.activeSelf);
        Assert.Equal(1, missions.MissionLevel.levelIndex);
        Assert.Equal("2", clipboard.toDoView.missionNumberText.text);
        Assert.Equal(new[] { "Help the Stunt Double.", "Run 250 metres.", "Duck under 3 obstacles." }, EntryTexts);
        Run(1.2f);
        Assert.False(clipboard.toDoView.pageChangeCamera.gameObject.activeSelf);
        Assert.Null(GameObject.Find("ToDo(Clone)"));
        Assert.True(clipboard.cvTab.tabCollider.enabled);
        Assert.True(clipboard.clipboardHideTouchArea.enabled);
    }

    [Fact]
    public void TheLastLevelDoneShowsWellDone()
    {
        // Completing level index 29 keeps the index, sets allMissionsCompleted and replaces the
        // mission list with the well-done view.
        missions.SetMissionLevel(29);
        ApplicationModel.RunnerGameModel.CachedMissionLevel = missions.MissionLevel.Clone();
        // The pending CV increase is cleared; the CV test shows that a pending increase opens the
        // CV page before the turn.
        ApplicationModel.SaveData.isCvIncreasePending = false;
        RunAndShow(3);
        Run(7f);
        Assert.Equal(29, missions.MissionLevel.levelIndex);
        Assert.True(ApplicationModel.SaveData.allMissionsCompleted);
        Assert.True(clipboard.toDoView.wellDoneView.activeSelf);
        Assert.False(clipboard.toDoView.missionListView.activeSelf);
    }

    [Fact]
    public void ChangedStarsShowTheStatsBeforeThePageTurns()
    {
        // A changed earned star level opens the stats page first: at 6.5 s the level is still 0,
        // and within 3 s more the to-do page is back with level 1.
        ApplicationModel.SaveData.starLevels.SetEarnedStarLevel(MiniGameType.KeyGrip, 0);
        RunAndShow(3);
        Run(6.5f);
        AssertOpenOn(View.Stats);
        Assert.Equal(0, missions.MissionLevel.levelIndex);
        Run(3f);
        AssertOpenOn(View.ToDo);
        Assert.Equal(1, missions.MissionLevel.levelIndex);
    }

    [Fact]
    public void APendingCvIncreaseShowsTheCvBeforeThePageTurns()
    {
        // With a CV increase pending from level 5, the CV page opens first and types its text,
        // raising cvFilled, before the page turns to level 6.
        missions.SetMissionLevel(5);
        ApplicationModel.RunnerGameModel.CachedMissionLevel = missions.MissionLevel.Clone();
        ApplicationModel.SaveData.cvLevel = 1;
        RunAndShow(3);
        Run(6.5f);
        AssertOpenOn(View.CV);
        Assert.Equal(5, missions.MissionLevel.levelIndex);
        Run(4f);
        Assert.Contains("cvFilled", events);
        AssertOpenOn(View.ToDo);
        Assert.Equal(6, missions.MissionLevel.levelIndex);
    }

    [Fact]
    public void CvShowsItsLevelsPageAndTypesItsTextIn()
    {
        // CV level 2 opens page index 2 only. The text types in over time: after 0.1 s the
        // statement has 1 to 24 characters and the job title is empty. By 1.3 s every field is
        // filled, cvFilled has been raised once and the pending increase is cleared.
        ApplicationModel.SaveData.cvLevel = 2;
        clipboard.Show(View.CV);
        CvPage page = clipboard.cvView.cvPages[2];
        Assert.True(page.gameObject.activeSelf);
        Assert.False(clipboard.cvView.cvPages[1].gameObject.activeSelf);
        Run(0.1f);
        Assert.InRange(page.personalStatementText.text.Length, 1, 24);
        Assert.Equal("", page.jobTitleText.text);
        Run(1.2f);
        Assert.Equal("Crew Member", page.jobTitleText.text);
        Assert.Equal("Set Assistant.", page.previousExperienceText.text);
        Assert.Equal(new[] { "cvFilled" }, events);
        Assert.False(ApplicationModel.SaveData.isCvIncreasePending);

        CvViewLevelDataCollection cvData = Resources.Load<CvViewLevelDataCollection>("CvViewLevelDataCollection");
        // Out-of-range curriculum levels fall to the end entries: -1 gives the first job title and
        // 99 the last.
        Assert.Equal("Runner", cvData.GetCvLevelDataForCurriculumLevel(-1).jobTitle);
        Assert.Equal("Director", cvData.GetCvLevelDataForCurriculumLevel(99).jobTitle);
    }

    [Fact]
    public void StatsFillTheStarsFromTheCachedLevelsThenCacheAndSave()
    {
        MiniGameStarLevelSaveData stars = ApplicationModel.SaveData.starLevels;
        // For Key Grip, earned level 1 and unlocked level 2 fill the slots one after another: slot
        // 0 by 0.6 s and slot 1 by 2.1 s. Slot 1's empty sprite starts at alpha 0.65, and slot 2
        // stays empty and white.
        stars.SetEarnedStarLevel(MiniGameType.KeyGrip, 1);
        stars.SetUnlockedStarLevel(MiniGameType.KeyGrip, 2);
        ToggleEmptyFullSlot[] slots = clipboard.statsView.miniGameStarDisplays[(int)MiniGameType.KeyGrip].starSlots;
        clipboard.Show(View.Stats);
        Assert.False(slots[0].full.activeSelf);
        Assert.Equal(0.65f, slots[1].empty.GetComponent<tk2dSprite>().color.a);
        Run(0.6f);
        Assert.True(slots[0].full.activeSelf);
        Assert.False(slots[1].full.activeSelf);
        Run(1.5f);
        Assert.True(slots[1].full.activeSelf);
        Assert.Equal(Color.white, slots[2].empty.GetComponent<tk2dSprite>().color);
        Assert.False(slots[2].full.activeSelf);
        // After filling, the view caches the levels and saves, so the saved cache holds 1 and 2
        // and the changed flag is cleared.
        SaveData saved = SaveManager.Load<SaveData>();
        Assert.Equal(1, saved.starLevels.GetCachedEarnedStarLevel(MiniGameType.KeyGrip));
        Assert.Equal(2, saved.starLevels.GetCachedUnlockedStarLevel(MiniGameType.KeyGrip));
        Assert.False(saved.starLevels.IsStarLevelChanged);
    }

    [Fact]
    public void SettingsToggleAndSaveSoundAndLightingAndRaiseHomeAndChallenge()
    {
        clipboard.Show(View.Settings);
        SettingsUIView settings = clipboard.settingsView;
        // Each mute press sets its channel's volume to 0, and a second music press restores it to
        // 1. The lighting press turns lighting on and raises its event with true.
        settings.OnSfxMutePressed();
        settings.OnMusicMutePressed();
        Assert.Equal(0f, AudioManager.GetChannelCategory("sfx").Volume);
        Assert.Equal(0f, AudioManager.GetChannelCategory("music").Volume);
        Assert.True(settings.sfxMuteDisplay.activeSelf);
        settings.OnLightingPressed();
        Assert.True(settings.lightingOnDisplay.activeSelf);
        settings.OnHomeButtonPressed();
        clipboard.OnChallengeViewSelected();
        clipboard.challengeView.OnChallengeButtonPressed();
        Assert.Equal(new[] { "lighting True", "home", "challenge" }, events);

        settings.OnMusicMutePressed();
        Assert.Equal(1f, AudioManager.GetChannelCategory("music").Volume);
        // After MissionTests.Relaunch the save still holds sfx muted, music unmuted and lighting
        // on, so every toggle was saved as it was pressed.
        MissionTests.Relaunch();
        Assert.True(ApplicationModel.SaveData.isSFXmute);
        Assert.False(ApplicationModel.SaveData.isMusicMute);
        Assert.True(ApplicationModel.SaveData.isLightingEnabled);
    }
}
