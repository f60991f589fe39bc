/*
 * Runs the help screen for mini games. A help camera renders into a 640×360 render texture that is
 * drawn on a quad, and the screen shows the HelpScreenDisplay that matches the last mini game type
 * played. The play, pause and replay buttons move the screen through the Ready, Playing, Paused
 * and Complete states and raise matching events for listeners. The MiniGameController's
 * HintPlaybackCompleteEvent moves the state to Complete. A "help_screen" device back-button action
 * works the same as skip and is unregistered on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Links one mini game type to its display object and title text.
/// </summary>
[System.Serializable]
public class HelpScreenDisplay
{
    public MiniGameType miniGameType;
    public GameObject display;
    public Text titleText;

    public void Show()
    {
        display.SetActive(true);
    }

    public void Hide()
    {
        display.SetActive(false);
    }
}

////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Help Screen
/// extends: MonoBehaviour <see cref="MonoBehaviour.cs"/>
/// </summary>
////////////////////////////////////////////////////////////////////////////////
public class HelpScreen : MonoBehaviour
{
    ////////////////////////////////////////////////////////////////////////////
    // PUBLIC MEMBERS
    ////////////////////////////////////////////////////////////////////////////
    public Camera helpElementCamera = null;
    public MeshRenderer videoQuad = null;
    public GameObject screenPlayButton = null;
    public GameObject playButton = null;
    public GameObject pauseButton = null;
    public GameObject replayButton = null;

    public HelpScreenDisplay[] helpScreenDisplays;

    public Color videoQuadPauseColour = Color.white;

    /// <summary>
    /// The events start with empty handlers, so they can be raised without a null check even when
    /// nothing is listening.
    /// </summary>
    public event Action PlayEvent = () => { };
    public event Action PauseEvent = () => { };
    public event Action ReplayEvent = () => { };
    public event Action CloseEvent = () => { };

    ////////////////////////////////////////////////////////////////////////////
    // PRIVATE MEMBERS
    ////////////////////////////////////////////////////////////////////////////
    RenderTexture helpRT = null;

    HelpScreenDisplay activeDisplay;

    MiniGameController miniGameController;

    HelpScreenPlaybackState playbackState;

    ////////////////////////////////////////////////////////////////////////////
    // METHODS
    ////////////////////////////////////////////////////////////////////////////

    ////////////////////////////////////////////////////////////////////////////
    // Awake <see cref="MonoBehaviour"/>
    ////////////////////////////////////////////////////////////////////////////
    public void Awake()
    {
        // Requires a MiniGameController in the scene. The subscription is removed in OnDestroy.
        miniGameController = FindObjectOfType<MiniGameController>();
        miniGameController.HintPlaybackCompleteEvent += OnHintPlaybackComplete;

        // 640×360 with a 24-bit depth buffer matches the 16:9 aspect given to the camera below.
        helpRT = new RenderTexture(640, 360, 24, RenderTextureFormat.ARGB32);
        helpRT.generateMips = false;
        helpRT.useMipMap = false;
        helpRT.antiAliasing = 1;
        helpRT.wrapMode = TextureWrapMode.Clamp;
        helpElementCamera.aspect = 16f / 9f;
        helpElementCamera.targetTexture = helpRT;

        videoQuad.material.SetTexture("_MainTex", helpRT);

        // Every display whose type matches is shown. If several match, the last one becomes
        // activeDisplay. If none match, activeDisplay stays null and SetTitleText does nothing.
        for (var i = 0; i < helpScreenDisplays.Length; i++)
        {
            if (helpScreenDisplays[i].miniGameType == ApplicationModel.RunnerGameModel.lastMiniGameType)
            {
                activeDisplay = helpScreenDisplays[i];
                activeDisplay.Show();
            }
            else
            {
                helpScreenDisplays[i].Hide();
            }
        }

        Reset();
    }

    ////////////////////////////////////////////////////////////////////////////
    // OnDestroy <see cref="MonoBehaviour"/>
    ////////////////////////////////////////////////////////////////////////////
    public void OnDestroy()
    {
        // Frees the render texture created in Awake.
        helpRT.DiscardContents();
        helpRT.Release();

        miniGameController.HintPlaybackCompleteEvent -= OnHintPlaybackComplete;

        DeviceBackButtonManager.UnregisterBackButtonAction("help_screen");
    }

    public void SetTitleText(string text)
    {
        if (activeDisplay != null && !string.IsNullOrEmpty(text))
        {
            // Multi-line instructions become one line. For example, "Pay the extra.\nWorked…"
            // becomes "Pay the extra. Worked…". Null or empty text leaves the title unchanged.
            text = text.Replace('\n', ' ');

            activeDisplay.titleText.text = text;
        }
    }

    public void Reset()
    {
        screenPlayButton.SetActive(true);
        playButton.SetActive(true);
        pauseButton.SetActive(false);
        replayButton.SetActive(false);
        // The pause colour tints the quad whenever playback is not running.
        videoQuad.material.color = videoQuadPauseColour;

        // The check keeps repeated Reset calls from registering twice. The default key is still
        // set on every call.
        if (!DeviceBackButtonManager.IsRegistered("help_screen"))
        {
            DeviceBackButtonManager.RegisterBackButtonAction(OnDeviceBackButtonPressed, "help_screen");
        }
        
        DeviceBackButtonManager.DefaultBackActionKey = "help_screen";

        playbackState = HelpScreenPlaybackState.Ready;
    }

    public void OnPlayPressed()
    {
        screenPlayButton.SetActive(false);
        playButton.SetActive(false);
        pauseButton.SetActive(true);
        replayButton.SetActive(false);
        videoQuad.material.color = Color.white;

        // Playing again after completion goes through a replay first. Replay calls back into this
        // method with the state already set to Ready, so the recursion stops after one step, and
        // this call ends there, having played once.
        if (playbackState == HelpScreenPlaybackState.Complete)
        {
            OnReplayPressed();
            return;
        }

        playbackState = HelpScreenPlaybackState.Playing;

        PlayEvent();
    }

    /// <summary>
    /// Returns the buttons to the play layout and tints the quad again. Replay visibility is left
    /// unchanged.
    /// </summary>
    public void OnPausePressed()
    {
        screenPlayButton.SetActive(true);
        playButton.SetActive(true);
        pauseButton.SetActive(false);
        videoQuad.material.color = videoQuadPauseColour;

        playbackState = HelpScreenPlaybackState.Paused;

        PauseEvent();
    }

    /// <summary>
    /// Resets the state to Ready and raises ReplayEvent before OnPlayPressed raises PlayEvent, so
    /// listeners see the replay before the play.
    /// </summary>
    public void OnReplayPressed()
    {
        replayButton.SetActive(false);

        playbackState = HelpScreenPlaybackState.Ready;

        ReplayEvent();

        OnPlayPressed();
    }

    public void OnSkipPressed()
    {
        CloseEvent();
    }

    /// <summary>
    /// With the state set to Complete, the next play press goes through OnReplayPressed.
    /// </summary>
    public void OnHintPlaybackComplete()
    {
        pauseButton.SetActive(false);
        playButton.SetActive(true);
        replayButton.SetActive(true);

        playbackState = HelpScreenPlaybackState.Complete;
    }

    /// <summary>
    /// The device back button works as skip and raises CloseEvent.
    /// </summary>
    void OnDeviceBackButtonPressed()
    {
        OnSkipPressed();
    }

    /// <summary>
    /// Maps the active scene's name to its mini game type. Any other scene maps to None.
    /// </summary>
    MiniGameType GetMiniGameTypeBySceneName()
    {
        switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
        {
            case "MiniGame_AccountantScene":
                return MiniGameType.Accountant;
            case "MiniGame_ExplosivesExpertScene":
                return MiniGameType.ExplosivesExpert;
            case "MiniGame_KeyGripScene":
                return MiniGameType.KeyGrip;
            case "MiniGame_MakeUpArtistScene":
                return MiniGameType.MakeUpArtist;
            case "MiniGame_PropsDesignerScene":
                return MiniGameType.PropsDesigner;
            case "MiniGame_StuntWomanScene":
                return MiniGameType.StuntWoman;
            default:
                return MiniGameType.None;
        }
    }
}
