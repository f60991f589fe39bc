// The engine's part of the start path: what InitScene, NarrativeIntroScene, TitleScene and LoadingScene
// hold (objects, components and the inspector's values), built when the game loads them.
using System.Linq;
using StandIn;
using UnityEngine;

/// <summary>
/// Fills Engine.Scenes with one builder for each start scene. The helpers below make the child
/// objects and the silent clips that those builders use.
/// </summary>
public static class StartScenes
{
    /// <summary>
    /// BuildIntro gives each of these names a child object of its own. That object has an
    /// AudioSource that does not play on awake and holds a silent two-second clip of the same name.
    /// </summary>
    public static readonly string[] IntroSounds =
    {
        "spaceship_ambience", "alarm_panel_0", "woosh_panel_0", "alarm_panel_1", "woosh_panel_1", "hit_panel_1",
        "alarm_panel_2", "woosh_panel_2", "hit_panel_2", "alarm_panel-buildup_2", "woosh_panel-buildup_2",
        "scratch_panel_3", "cut_panel_4", "ambient_panel_4", "todolist_panel_6"
    };

    public static void Register()
    {
        // Each entry runs when the game loads the scene of that name. InitScene and LoadingScene
        // hold only their controller, and the LoadingScene one has a half-second sceneLoadDelay.
        Engine.Scenes["InitScene"] = () => new GameObject("InitSceneController").AddComponent<InitSceneController>();
        Engine.Scenes["NarrativeIntroScene"] = BuildIntro;
        Engine.Scenes["TitleScene"] = BuildTitle;
        Engine.Scenes["LoadingScene"] = () => new GameObject("LoadingSceneController").AddComponent<LoadingSceneController>().sceneLoadDelay = 0.5f;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the new object keeps its zero local position, so it sits
        // exactly where its parent does.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A silent placeholder clip of the given length.</summary>
    public static AudioClip Clip(string name, float seconds)
    {
        // Uses one mono channel at 44100 samples a second, so a 2-second clip has 88200 samples;
        // the cast drops any fraction of a sample.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static AudioClipDef ClipDef(string name, string channel, float seconds)
    {
        return new AudioClipDef { name = name, channel = channel, clip = Clip(name, seconds) };
    }

    static void BuildIntro()
    {
        GameObject root = new GameObject("NarrativeIntro");
        NarrativeIntroScene intro = root.AddComponent<NarrativeIntroScene>();
        intro.cam = Child(root, "IntroCamera").AddComponent<Camera>();
        intro.cam.orthographic = true;
        intro.cam.transform.position = new Vector3(0f, 0f, -10f);
        Child(root, "TouchController").AddComponent<TouchController>();
        intro.introAnimator = root.AddComponent<Animator>();
        // Makes seven panels, each with an Animator on an Art child, spaced 20 units apart on x;
        // Panel3 sits at x = 60.
        intro.panels = Enumerable.Range(0, 7).Select(i =>
        {
            GameObject panel = Child(root, "Panel" + i);
            panel.transform.position = new Vector3(i * 20f, 0f, 0f);
            Child(panel, "Art").AddComponent<Animator>();
            return panel;
        }).ToArray();
        // A new float array, so every panel delay is zero.
        intro.panelDelays = new float[intro.panels.Length];
        intro.nextButton = Child(root, "NextButton");
        intro.cameraFrame = Child(root, "CameraFrame");
        GameObject clock = Child(root, "Clock");
        intro.tickingTimer = clock.AddComponent<TickingTime>();
        intro.tickingTimer.hoursText = Child(clock, "Hours").AddComponent<TextMesh>();
        intro.tickingTimer.minutesText = Child(clock, "Minutes").AddComponent<TextMesh>();
        intro.tickingTimer.secondsText = Child(clock, "Seconds").AddComponent<TextMesh>();
        intro.tickingTimer.millisecondsText = Child(clock, "Milliseconds").AddComponent<TextMesh>();
        // The ticking clock starts at 23:59:50.
        intro.startHours = 23;
        intro.startMinutes = 59;
        intro.startSeconds = 50;
        foreach (string sound in IntroSounds)
        {
            AudioSource source = Child(root, sound).AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = Clip(sound, 2f);
        }
        // Made as a root object of its own rather than under NarrativeIntro. It starts paused,
        // with a silent 30-second menu track.
        PersistentMenuMusic music = new GameObject("PersistentMenuMusic").AddComponent<PersistentMenuMusic>();
        music.startPaused = true;
        music.audioClip = Clip("mux_menu", 30f);
    }

    static void BuildTitle()
    {
        // Registers three clips on the vox, music and sfx channels before the TitleSceneController
        // object is made.
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.sceneAudio.Add(ClipDef("vo_title_title", "vox", 2f));
        audio.sceneAudio.Add(ClipDef("mux_title", "music", 30f));
        audio.sceneAudio.Add(ClipDef("sfx_title_play", "sfx", 1f));
        new GameObject("TitleSceneController").AddComponent<TitleSceneController>();
    }
}
