/*
 * Drives the in-run heads-up display: a distance readout, a coin counter, and a pause button that
 * also shows mission-level progress by being full or empty. InitOnce must run before Init, Update
 * or Show, because it fetches the shared game model and the mission manager and records the
 * resting height that the show and hide tweens move the counters to and from. Show and Hide slide
 * the counters between that height and two units above it, and scale the pause button. They then
 * raise ShowCompleteEvent or HideCompleteEvent, either through an iTween oncomplete callback or
 * directly when not animating.
 */
using UnityEngine;
using System;

public class InGameUIView : MonoBehaviour
{
  const string DISTANCE_FORMAT = "{0} m";
  public tk2dTextMesh coinsCurrentText;
  public tk2dTextMesh distanceText;
  public GameObject distanceDisplay;
  public GameObject coinTotalDisplay;
  public GameObject pauseButton;
  public ToggleEmptyFullSlot pauseButtonToggle;
  public float uiShowAnimateTime = 0.5f;
  public float uiHideAnimateTime = 0.5f;
  /// <summary>
  /// Coin totals that are non-zero multiples of this value play a sound and punch the counter. With
  /// 100, totals 100 and 200 do this and 150 does not. The value must be non-zero, since
  /// OnCurrencyChanged takes a modulo by it.
  /// </summary>
  public int coinAttractEvery = 100;
  /// <summary>
  /// Starting each event with an empty handler lets the class raise it without a null check.
  /// </summary>
  public event Action ShowCompleteEvent = () => {};
  public event Action HideCompleteEvent = () => {};
  private RunnerGameModel gameModel;
  private MissionManager missionManager;
  /// <summary>
  /// The last whole-metre distance written to the text, so Update rebuilds the string only when the
  /// integer part changes.
  /// </summary>
  private int prevDistanceVal;
  /// <summary>
  /// The resting world Y of the distance display; the coin display is also placed at this same Y.
  /// </summary>
  private float counterUiInitialY;

  public void InitOnce()
  {
    // The null check limits the mission event subscriptions to the first call.
    if (missionManager == null)
    {
      missionManager = FindObjectOfType<MissionManager>();
      missionManager.MissionLevelCompleteEvent += OnMissionLevelComplete;
      missionManager.NewMissionLevelEvent += OnNewMissionLevel;
    }

    gameModel = ApplicationModel.RunnerGameModel;
    gameModel.CurrencyChangedEvent += OnCurrencyChanged;
    // This reads the current position, so it must run while the counters sit at their resting
    // height.
    counterUiInitialY = distanceDisplay.transform.position.y;
  }

  public void Init()
  {
    coinsCurrentText.text = gameModel.Currency.ToString();
    // Distance is truncated, not rounded: 12.9 shows as "12 m".
    distanceText.text = ((int) gameModel.Distance).ToString() + " m";
    prevDistanceVal = (int) gameModel.Distance;   
    // Clears any fill left on the pause button by OnMissionLevelComplete.
    pauseButtonToggle.SetFull(false);
  }

  public void OnDestroy()
  {
    // gameModel is only set by InitOnce, so this skips unsubscribing if InitOnce never ran.
    if (gameModel != null)
    {
      gameModel.CurrencyChangedEvent -= OnCurrencyChanged;
    }
  }

  public void Update()
  {
    if (prevDistanceVal != (int) gameModel.Distance)
    {
      distanceText.text = ((int) gameModel.Distance).ToString() + " m";
      prevDistanceVal = (int) gameModel.Distance;
    }
  }

  public void Show(bool animate = true)
  {
    if (animate)
    {
      distanceDisplay.SetActive(true);
      coinTotalDisplay.SetActive(true);
      pauseButton.SetActive(true);

      // The counters start two units above their resting height and tween down to it over
      // uiShowAnimateTime.
      distanceDisplay.transform.position = new Vector3(distanceDisplay.transform.position.x, counterUiInitialY + 2, distanceDisplay.transform.position.z);
      coinTotalDisplay.transform.position = new Vector3(coinTotalDisplay.transform.position.x, counterUiInitialY + 2, coinTotalDisplay.transform.position.z);
      iTween.MoveTo(distanceDisplay, iTween.Hash("y", counterUiInitialY, "time", uiShowAnimateTime));
      iTween.MoveTo(coinTotalDisplay, iTween.Hash("y", counterUiInitialY, "time", uiShowAnimateTime));

      // The button grows from zero to scale 100 with an overshooting ease while rotating from -32
      // on z. Only this tween carries the oncomplete, so ShowCompleteEvent fires once, when the
      // scale finishes.
      pauseButton.transform.localScale = Vector3.zero;
      iTween.RotateFrom(pauseButton, iTween.Hash("z", -32f, "time", uiShowAnimateTime));
      iTween.ScaleTo(pauseButton, iTween.Hash("scale", Vector3.one * 100, "time", uiShowAnimateTime, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OnShowComplete", "oncompletetarget", gameObject));
    }
    else
    {
      distanceDisplay.SetActive(true);
      coinTotalDisplay.SetActive(true);
      pauseButton.SetActive(true);
      // This reaches the same end state as the animated branch without tweens, and raises the
      // completion event at once.
      distanceDisplay.transform.position = new Vector3(distanceDisplay.transform.position.x, counterUiInitialY, distanceDisplay.transform.position.z);
      coinTotalDisplay.transform.position = new Vector3(coinTotalDisplay.transform.position.x, counterUiInitialY, coinTotalDisplay.transform.position.z);

      pauseButton.transform.localScale = Vector3.one * 100;
      OnShowComplete();
    }

    // Once all missions are done, the button is kept empty.
    if (ApplicationModel.SaveData.allMissionsCompleted)
    {
      pauseButtonToggle.SetFull(false);
    }
  }

  private void OnShowComplete()
  {
    ShowCompleteEvent();
  }

  public void Hide(bool animate = true)
  {
    if (animate)
    {
      // Only the distance tween carries oncomplete; both counter tweens share uiHideAnimateTime,
      // and OnHideComplete then deactivates all three objects.
      iTween.MoveTo(distanceDisplay, iTween.Hash("y", counterUiInitialY + 2, "time", uiHideAnimateTime, "oncomplete", "OnHideComplete", "oncompletetarget", gameObject));
      iTween.MoveTo(coinTotalDisplay, iTween.Hash("y", counterUiInitialY + 2, "time", uiHideAnimateTime));
      iTween.ScaleTo(pauseButton, Vector3.zero, uiHideAnimateTime);
      // The pause button is deactivated a quarter of the way through: with a 0.5 s hide time,
      // after 0.125 s, before its shrink tween ends.
      Utility.PerformAction(this, uiHideAnimateTime * 0.25f, () =>
      {
        pauseButton.SetActive(false);
      });
    }
    else
    {
      // Without animation, objects are deactivated where they are and HideCompleteEvent is raised
      // at once.
      OnHideComplete();
    }
  }

  private void OnHideComplete()
  {
    distanceDisplay.SetActive(false);
    coinTotalDisplay.SetActive(false);
    pauseButton.SetActive(false);

    HideCompleteEvent();
  }

  private void OnCurrencyChanged(int newCurrency)
  {
    // The non-zero check keeps a total of zero from counting as a milestone.
    if (newCurrency % coinAttractEvery == 0 && newCurrency != 0)
    {
      AudioManager.Play("sfx_runner_100coins");
      iTween.PunchScale(coinsCurrentText.gameObject, iTween.Hash("x", coinsCurrentText.transform.localScale.x * 1.25f, "y", coinsCurrentText.transform.localScale.y * 1.25f, "time", 1.5f));
    }

    coinsCurrentText.text = newCurrency.ToString();
  }

  private void OnMissionLevelComplete(MissionLevel missionLevel)
  {
    // After 1.5 s the pause button fills and punches to mark the finished level; OnNewMissionLevel
    // empties it again.
    Utility.PerformAction(this, 1.5f, () =>
    {
      pauseButtonToggle.SetFull(true);
      iTween.PunchScale(pauseButton, iTween.Hash("amount", Vector3.one * 200, "time", 2f));
    });
  }

  private void OnNewMissionLevel(MissionLevel newMissionLevel)
  {
    pauseButtonToggle.SetFull(false);
  }
}
