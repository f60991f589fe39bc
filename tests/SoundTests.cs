// The sound system: AudioManager's channels, categories, containers, priorities and timed callbacks; scene
// changes, additive managers, the idle prompt, the persistent menu music and the coin sounds.
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

public class SoundTests : GameTest
{
    /// <summary>
    /// Builds a bare manager holding only the given clip definitions as its scene audio.
    /// </summary>
    static AudioManager Manager(params AudioClipDef[] clips)
    {
        AudioManager manager = null;
        Engine.Build(() =>
        {
            manager = new GameObject("AudioManager").AddComponent<AudioManager>();
            manager.sceneAudio.AddRange(clips);
        });
        return manager;
    }

    static AudioClipDef Vox(string name, float seconds = 1f)
    {
        return StartScenes.ClipDef(name, "vox", seconds);
    }

    // An sfx clip's intParam is how many of the channel's players may play it at once.
    static AudioClipDef Sfx(string name, float seconds)
    {
        AudioClipDef clip = StartScenes.ClipDef(name, "sfx", seconds);
        clip.intParam = 1;
        return clip;
    }

    static AudioClipDef Container(string name, AudioSelectionMode selection, AudioSequenceMode sequence, params string[] children)
    {
        return new AudioClipDef { name = name, channel = "vox", children = children.ToList(), selectionMode = selection, sequenceMode = sequence };
    }

    static AudioSource Playing(string clip)
    {
        // The first playing source with that clip, or null when none is playing it.
        return Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    static string OnVox()
    {
        // vox01 is the player the vox channel uses first, so this reports what that channel is
        // sounding now.
        AudioSource source = GameObject.Find("vox01").GetComponent<AudioSource>();
        return source.isPlaying ? source.clip.name : null;
    }

    static string PlayOnVox(string name, params object[] args)
    {
        // Priority 0, with args passed on as name and value pairs for clip filters.
        AudioManager.Play(name, 0, args);
        return OnVox();
    }

    [Fact]
    public void PlayStartsASoundAfterItsDelayOnItsChannelAtClipTimesChannelTimesCategoryVolume()
    {
        AudioClipDef hello = Vox("vo_hello");
        hello.volume = 0.8f;
        hello.delay = 0.5f;
        AudioManager manager = Manager(hello, StartScenes.ClipDef("amb_wind", "amb", 2f));
        manager.channels.Add(new AudioChannelDef("amb") { category = "sfx" });
        // Clip 0.8 × channel 0.5 × vox category 0.5 gives the 0.2 asserted below.
        AudioManager.ChangeChannelVolume("vox", 0.5f);
        AudioManager.SetVoxVolume(0.5f);

        AudioManager.Play("vo_hello");
        // A name with no clip is expected to do nothing and not throw.
        AudioManager.Play("vo_nobody");
        // The 0.5 s delay keeps the clip silent at 0.4 s; it plays by 0.6 s and its 1 s ends
        // before 1.6 s.
        Run(0.4f);
        Assert.Null(Playing("vo_hello"));
        Run(0.2f);
        AudioSource source = Playing("vo_hello");
        Assert.Equal("vox01", source.name);
        Assert.Equal(0.2f, source.volume, 3);
        Run(1f);
        Assert.Null(Playing("vo_hello"));

        AudioManager.Play("amb_wind");
        Assert.Equal("amb01", Playing("amb_wind").name);
        // vox and amb have each played by now, and two queue managers are expected.
        Assert.Equal(2, Object.FindObjectsOfType<AudioQueueManager>().Length);
    }

    [Fact]
    public void ALinearContainerPlaysItsChildrenInTurnAndAGroupQueuesThemAll()
    {
        Manager(Vox("a"), Vox("b"), Vox("c"),
            Container("turns", AudioSelectionMode.Linear, AudioSequenceMode.Single, "a", "b", "c"),
            Container("all", AudioSelectionMode.Linear, AudioSequenceMode.Group, "c", "a"));

        // Each play takes the next child in turn and wraps: a, b, c, then a again.
        Assert.Equal(new[] { "a", "b", "c", "a" }, Enumerable.Range(0, 4).Select(i => PlayOnVox("turns")).ToArray());

        Assert.Equal("c", PlayOnVox("all"));
        // A group queues all its children: c plays its 1 s, a follows at about 1 s and nothing
        // plays after 2.05 s.
        Run(0.95f);
        Assert.Equal("c", OnVox());
        Run(0.1f);
        Assert.Equal("a", OnVox());
        Run(1f);
        Assert.Null(OnVox());
    }

    [Fact]
    public void ARandomGroupPlaysEveryChildOnceBeforeAnyRepeats()
    {
        Manager(Vox("a"), Vox("b"), Vox("c"), Container("any", AudioSelectionMode.Random, AudioSequenceMode.Group, "a", "b", "c"));
        for (int round = 0; round < 5; round++)
        {
            string[] played = { PlayOnVox("any"), null, null };
            // Checks land in the middle of the second and third 1 s clips; sorting the three names
            // must give a, b, c in each of the five rounds.
            Run(1.05f);
            played[1] = OnVox();
            Run(1f);
            played[2] = OnVox();
            Run(1f);
            Assert.Equal(new[] { "a", "b", "c" }, played.OrderBy(n => n).ToArray());
        }
    }

    [Fact]
    public void AFilterPicksTheChildMatchingThePlayArguments()
    {
        AudioClipDef early = Vox("vo_early");
        early.filter = "isEarly == true";
        AudioClipDef late = Vox("vo_late");
        late.filter = "isEarly==false";
        Manager(early, late, Container("vo_level", AudioSelectionMode.Linear, AudioSequenceMode.Single, "vo_early", "vo_late"),
            Container("vo_earlies", AudioSelectionMode.Linear, AudioSequenceMode.Group, "vo_early"));

        AudioManager.Play("vo_earlies");
        // Without arguments the only child's filter fails, so the group plays nothing.
        Assert.Null(Playing("vo_early"));
        Assert.Equal("vo_early", PlayOnVox("vo_level", "isEarly", true));
        // A linear container still picks vo_early twice in a row, because the filter overrides its
        // turn.
        Assert.Equal("vo_early", PlayOnVox("vo_level", "isEarly", true));
        Assert.Equal("vo_late", PlayOnVox("vo_level", "isEarly", false));
        // An argument no filter names is ignored.
        Assert.Equal("vo_early", PlayOnVox("vo_level", "isLoud", true, "isEarly", true));
        // With no isEarly argument, vo_late's "isEarly==false" filter passes while vo_early's
        // fails.
        Assert.Equal("vo_late", PlayOnVox("vo_level"));
    }

    [Fact]
    public void ARandomContainerPlaysTheOneChildAFilterPassesThoughAPlayWithoutThatFilterJustPickedIt()
    {
        // Seeding fixes the random picks so that runs repeat.
        Random.InitState(1);
        AudioClipDef late = Vox("vo_late", 0.1f);
        late.filter = "isEarly==false";
        Manager(Vox("vo_any", 0.1f), late, Container("vo_pick", AudioSelectionMode.Random, AudioSequenceMode.Single, "vo_any", "vo_late"));
        for (int i = 0; i < 8; i++)
        {
            PlayOnVox("vo_pick");
            // 0.15 s lets the 0.1 s clip finish before the filtered play.
            Run(0.15f);
            Assert.Equal("vo_any", PlayOnVox("vo_pick", "isEarly", true));
        }
    }

    [Fact]
    public void AnEqualPriorityTakesTheChannelOverAndTheOldSoundDecays()
    {
        Manager(Vox("vo_first", 2f), Vox("vo_second"));
        AudioManager.Play("vo_first", 5);
        Run(0.5f);
        // Equal priority replaces the sound on vox01; the old one goes on at its place on a Decay
        // Audio source.
        AudioManager.Play("vo_second", 5);

        Assert.Equal("vo_second", OnVox());
        AudioSource decaying = Playing("vo_first");
        Assert.Equal("Decay Audio", decaying.name);
        Assert.Equal(0.5f, decaying.time, 2);
        Run(0.05f);
        // Halfway down 0.05 s into the decay, and silent by 0.25 s.
        Assert.Equal(0.5f, decaying.volume, 2);
        Run(0.2f);
        Assert.Null(Playing("vo_first"));
    }

    [Fact]
    public void ALowerPriorityIsDroppedWhileTheChannelIsBusy()
    {
        Manager(Vox("vo_first"), Vox("vo_second"));
        AudioManager.Play("vo_first", 5);
        Run(0.5f);
        // Priority 4 is lower than the 5 still playing, so it is dropped, and not queued; once the
        // 1 s clip has ended the same call plays.
        AudioManager.Play("vo_second", 4);
        Assert.Equal("vo_first", OnVox());
        Run(0.6f);
        AudioManager.Play("vo_second", 4);
        Assert.Equal("vo_second", OnVox());
    }

    [Fact]
    public void TimedActionsFireAtTheirFractionOfTheirClipOrOfTheWholeQueue()
    {
        Manager(Vox("a", 0.98f), Vox("b", 1.38f), Container("ab", AudioSelectionMode.Linear, AudioSequenceMode.Group, "a", "b"));
        int halfOfB = 0, end = 0;
        // b starts after a's 0.98 s, so half of b falls at 0.98 + 0.69 = 1.67 s and the queue ends
        // at 0.98 + 1.38 = 2.36 s, matching the checks either side.
        AudioManager.Play("ab", 0, new TimedAction(() => halfOfB++, 0.5f, "b"), new TimedAction(() => end++));
        Run(1.65f);
        Assert.Equal(0, halfOfB);
        Run(0.1f);
        Assert.Equal(1, halfOfB);
        Run(0.6f);
        Assert.Equal(0, end);
        Run(0.1f);
        Assert.Equal(1, end);
    }

    [Fact]
    public void ChannelsStopPauseAndUnpauseOneByOneOrAllTogether()
    {
        Manager(Vox("vo_a", 5f), StartScenes.ClipDef("mux_a", "music", 5f), Sfx("sfx_a", 5f));
        AudioManager.Play("vo_a");
        AudioManager.Play("mux_a");
        AudioManager.Play("sfx_a");
        AudioManager.Pause("vox");
        Run(0.5f);
        Assert.Null(Playing("vo_a"));
        Assert.Equal(0.5f, Playing("mux_a").time, 2);
        AudioManager.Unpause("vox");
        // vox was paused straight after starting, so it resumes at time 0 while music has moved on
        // 0.5 s.
        Assert.Equal(0f, Playing("vo_a").time);

        AudioManager.Pause();
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
        AudioManager.Unpause();
        // Stopping moves a sound onto a Decay Audio source, as replacement does, and after 0.3 s
        // nothing plays.
        AudioManager.Stop("sfx");
        Assert.Equal("vox01", Playing("vo_a").name);
        Assert.Equal("music01", Playing("mux_a").name);
        Assert.StartsWith("Decay Audio", Playing("sfx_a").name);
        AudioManager.Stop();
        Assert.Null(OnVox());
        Assert.StartsWith("Decay Audio", Playing("vo_a").name);
        Assert.StartsWith("Decay Audio", Playing("mux_a").name);
        Assert.StartsWith("Decay Audio", Playing("sfx_a").name);
        Run(0.3f);
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void CategoryAndChannelVolumesReachWhatPlaysAndADisabledCategoryIsSilent()
    {
        AudioClipDef mux = StartScenes.ClipDef("mux_a", "music", 5f);
        mux.volume = 0.5f;
        Manager(Vox("vo_a", 5f), mux, Sfx("sfx_a", 5f));
        AudioManager.Play("vo_a");
        AudioManager.Play("mux_a");
        AudioManager.Play("sfx_a");

        AudioManager.ChangeChannelCategoryVolume("music", 0.5f);
        // Clip 0.5 × category 0.5 = 0.25.
        Assert.Equal(0.25f, Playing("mux_a").volume, 3);
        AudioManager.SetMusicVolume(0.8f);
        AudioManager.ChangeChannelVolume("music", 0.5f);
        // 0.5 clip × 0.5 channel × 0.8 = 0.2, so SetMusicVolume replaced the category's earlier
        // 0.5 rather than multiplying with it.
        Assert.Equal(0.2f, Playing("mux_a").volume, 3);
        AudioManager.GetChannelCategory("sfx").Volume = 0.4f;
        Assert.Equal(0.4f, Playing("sfx_a").volume, 3);
        AudioManager.SetVoxVolume(0.3f);
        Assert.Equal(0.3f, Playing("vo_a").volume, 3);

        AudioManager.EnableChannelCategory("sfx", false);
        // Disabling the sfx category silences only its sounds; vox keeps 0.3, and enabling
        // restores 0.4.
        Assert.Equal(0f, Playing("sfx_a").volume);
        Assert.True(AudioManager.GetChannel("vox").Enabled);
        Assert.Equal(0.3f, Playing("vo_a").volume, 3);
        AudioManager.EnableChannelCategory("sfx", true);
        Assert.Equal(0.4f, Playing("sfx_a").volume, 3);
    }

    [Fact]
    public void ALoadFadesWhatPlaysOutOnFadersThatSurviveItAndASoundPlayedBetweenLoadsPlaysOn()
    {
        // An empty scene to load into.
        Engine.Scenes["Next"] = () => { };
        Manager(StartScenes.ClipDef("mux_a", "music", 10f), Sfx("sfx_go", 1f));
        AudioManager.Play("mux_a");
        Run(1f);
        AudioManager.PlayBetweenLoad("sfx_go");
        SceneManager.LoadLevel("Next");
        Run(0.05f);

        Assert.Equal("Next", Scenes.GetActiveScene().name);
        // The manager goes with its scene, but the music fades on a PersistentFadeOut object that
        // outlives the load.
        Assert.Null(AudioManager.Instance);
        AudioSource fading = Playing("mux_a");
        Assert.Equal("PersistentFadeOut_mux_a", fading.name);
        Assert.InRange(fading.volume, 0.85f, 0.95f);
        // The between-load sound plays on an object named after the clip, which is gone once its 1
        // s clip has ended.
        AudioSource between = GameObject.Find("sfx_go").GetComponent<AudioSource>();
        Assert.True(between.isPlaying);
        Run(0.5f);
        Assert.Null(Playing("mux_a"));
        Assert.Null(GameObject.Find("PersistentFadeOut_mux_a"));
        Assert.True(between.isPlaying);
        Run(0.5f);
        Assert.Null(GameObject.Find("sfx_go"));
    }

    [Fact]
    public void AnAdditiveSceneManagerMergesIntoTheMasterTakesItsClipsBackWhenItGoesAndItsChannelPlaysOnItsNextLoad()
    {
        Manager(Vox("vo_a"));
        Engine.Scenes["MiniGame"] = () =>
        {
            AudioManager mini = new GameObject("AudioManager").AddComponent<AudioManager>();
            mini.sceneAudio.Add(StartScenes.ClipDef("amb_mini", "amb", 1f));
            mini.channels.Add(new AudioChannelDef("amb") { category = "ambience" });
            mini.categories.Add(new AudioChannelCategoryDef("ambience"));
        };
        Scenes.LoadScene("MiniGame", LoadSceneMode.Additive);
        Run(0.05f);

        // The first manager is renamed as master and the additive scene's clips, channel and
        // category are merged into it.
        Assert.Equal("AudioManager_MASTER", AudioManager.Instance.name);
        AudioManager.ChangeChannelCategoryVolume("ambience", 0.5f);
        AudioManager.Play("amb_mini");
        Assert.Equal("amb01", Playing("amb_mini").name);
        // Clip 1 × channel 1 × ambience 0.5 = 0.5.
        Assert.Equal(0.5f, Playing("amb_mini").volume, 3);
        Run(0.05f);

        Scenes.UnloadScene("MiniGame");
        // Unloading removes only the additive scene's clips; the master keeps its own.
        Assert.Null(AudioManager.GetClip("amb_mini"));
        Assert.NotNull(AudioManager.GetClip("vo_a"));
        Run(0.05f);
        // Loading the scene again merges its clips back, so amb_mini plays a second time.
        Scenes.LoadScene("MiniGame", LoadSceneMode.Additive);
        Run(0.05f);
        AudioManager.Play("amb_mini");
        Assert.NotNull(Playing("amb_mini"));
    }

    [Fact]
    public void AnEnabledTimeoutPlaysItsPromptAfterItsDelayFiresItsCallbacksAndRearms()
    {
        Manager(Vox("vo_idle", 0.98f));
        AudioTimeoutTrigger trigger = AudioManager.GetTimeoutTrigger();
        trigger.timeoutAudioID = "vo_idle";
        trigger.delay = 2f;
        int fired = 0, completed = 0;
        trigger.onTimeoutTrigger += () => fired++;
        trigger.onTimeoutComplete += () => completed++;
        // While timeouts are off, 3 s pass without the prompt.
        Run(3f);
        Assert.Null(Playing("vo_idle"));

        AudioManager.TimeoutEnabled = true;
        // Enabled, the prompt waits its 2 s delay: silent at 1.9 s, playing at 2.1 s with the
        // trigger callback run once.
        Run(1.9f);
        Assert.Null(Playing("vo_idle"));
        Run(0.2f);
        Assert.NotNull(Playing("vo_idle"));
        Assert.Equal(1, fired);
        Run(1f);
        Assert.Equal(1, completed);
        // The 0.98 s clip ends and completes by 3.1 s, and the rearmed trigger plays again between
        // 5.0 and 5.2 s.
        Run(1.9f);
        Assert.Null(Playing("vo_idle"));
        Run(0.2f);
        Assert.NotNull(Playing("vo_idle"));
        Assert.Equal(2, fired);
    }

    [Fact]
    public void MenuMusicKeepsOneObjectAcrossLoadsAndStopMusicFadesIt()
    {
        AudioClip song = StartScenes.Clip("mux_menu", 30f);
        Engine.Scenes["Menu"] = () =>
        {
            PersistentMenuMusic music = new GameObject("MenuMusic").AddComponent<PersistentMenuMusic>();
            music.audioClip = song;
            music.volume = 0.8f;
        };
        Scenes.LoadScene("Menu");
        Run(0.5f);
        PersistentMenuMusic first = PersistentMenuMusic.Instance;
        Assert.Equal(0.8f, Playing("mux_menu").volume, 3);
        // Reloading keeps the one music object and its playback, at about 0.5 + 0.1 s.
        SceneManager.LoadLevel("Menu");
        Run(0.1f);
        Assert.Same(first, Object.FindObjectsOfType<PersistentMenuMusic>().Single());
        Assert.InRange(Playing("mux_menu").time, 0.55f, 0.65f);

        PersistentMenuMusic.ChangeVolume(0.6f);
        Assert.Equal(0.6f, PersistentMenuMusic.GetVolume(), 3);
        // A new clip replaces the old one and starts from 0.
        PersistentMenuMusic.PlayMusic(StartScenes.Clip("mux_other", 30f));
        Assert.Null(Playing("mux_menu"));
        Assert.Equal(0f, Playing("mux_other").time);

        PersistentMenuMusic.StopMusic();
        // StopMusic fades the volume from 0.6 to about 0.3 in 0.1 s; by 0.3 s the instance is gone
        // and GetVolume gives −1.
        Run(0.1f);
        Assert.Equal(0.3f, PersistentMenuMusic.GetVolume(), 2);
        Run(0.2f);
        Assert.Null(PersistentMenuMusic.Instance);
        Assert.Equal(-1f, PersistentMenuMusic.GetVolume());
        Assert.Null(Playing("mux_other"));
    }

    [Fact]
    public void CoinSoundsPlayOnFreePooledSourcesThatReturnWhenTheirClipEnds()
    {
        Engine.Build(() =>
        {
            CollectableSFXController sfx = new GameObject("CollectableSFX").AddComponent<CollectableSFXController>();
            sfx.scoreCollectableClips = new[] { StartScenes.Clip("sfx_coin_0", 0.3f), StartScenes.Clip("sfx_coin_1", 0.3f) };
            sfx.poolSize = 4;
            sfx.volume = 0.7f;
        });
        // The second round needs all four sources back in the pool after the 0.3 s clips end, or
        // fewer than four would play.
        for (int round = 0; round < 2; round++)
        {
            for (int i = 0; i < 4; i++)
            {
                CollectableSFXController.instance.PlaySound();
            }
            AudioSource[] playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
            Assert.Equal(4, playing.Length);
            Assert.All(playing, s => Assert.Equal(0.7f, s.volume, 3));
            Run(0.35f);
            Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
        }
    }
}
