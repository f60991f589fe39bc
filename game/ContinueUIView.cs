/*
 * Game-over continue screen with two pages, distance first and then coins. Init fills the distance
 * page, counting the run distance up over two seconds and styling it as a new hi-score when it
 * beats cachedDistanceHiScore, and enables the continue button only when currency covers
 * continueCost. The next button or the device back key moves to the coins page, which counts the
 * run's coins and the new total; a second back press cancels. Awake registers the back action
 * under "continue_screen" once, and Init makes that the default back key.
 */
using UnityEngine;
using System;
using System.Collections;

public class ContinueUIView : MonoBehaviour {

	/// <summary>
	/// The "0" custom format prints whole numbers with no group separators or decimals.
	/// </summary>
	private const string numberFormat = "0";

	public event Action ContinueConfirmEvent = () => {};
	public event Action ContinueCancelEvent = () => {};
	public event Action ShareEvent = () => {};

	public GameObject distanceView;
	public GameObject coinsView;
	public TextMesh runDistanceText;
	public TextMesh distanceHiScoreText;
    public TextMesh distanceHiScoreHeaderText;
	public Color distanceHiScoreDefaultTextColor = Color.white;
	public Color distanceHiScoreTextColor = Color.white;
    public GameObject distanceNewHiScoreHeader;
	public TextMesh runCoinsText;
	public TextMesh totalCoinsText;
	public TextMesh continueRequiredCurrencyText;
	public ToggleEmptyFullSlot continueButtonDisplay;
    public Collider2D continueButtonCollider;

    private RunnerGameModel runnerGameModel;
    private SaveData saveData;

	public void Awake() {
		runnerGameModel = ApplicationModel.RunnerGameModel;
        saveData = ApplicationModel.SaveData;

		if(!DeviceBackButtonManager.IsRegistered("continue_screen")) {
			DeviceBackButtonManager.RegisterBackButtonAction(OnDeviceBackButtonPressed, "continue_screen");
		}
	}

	public void Init() {

		DeviceBackButtonManager.DefaultBackActionKey = "continue_screen";

		ShowDistanceView();
		StartCoroutine(CountTextDisplayToValue(runDistanceText, 0, (int)runnerGameModel.Distance, 0f, countTime: 2f, suffix: "m"));
		// When the run beats the cached hi-score, the hi-score field counts up alongside the run
		// distance; otherwise it shows the saved distance immediately in the default colour.
		if(runnerGameModel.Distance > runnerGameModel.cachedDistanceHiScore) {
			StartCoroutine(CountTextDisplayToValue(distanceHiScoreText, 0, (int)runnerGameModel.Distance, 0f, countTime: 2f, suffix: "m"));
			distanceHiScoreText.color = distanceHiScoreTextColor;
            distanceHiScoreHeaderText.text = "New Hi-Score!";
            distanceNewHiScoreHeader.SetActive(true);
		} else {
            distanceHiScoreText.text = ((int)saveData.distance).ToString(numberFormat) + "m";
            distanceHiScoreText.color = distanceHiScoreDefaultTextColor;
            distanceHiScoreHeaderText.text = "Hi-Score";
			distanceNewHiScoreHeader.SetActive(false);
		}

		// Equal is enough: with 100 coins and a continue cost of 100, the button fills and its
		// collider is enabled.
		bool enoughCurrency = runnerGameModel.TotalCurrency >= runnerGameModel.continueCost;
		continueButtonDisplay.SetFull(enoughCurrency);
        continueButtonCollider.enabled = enoughCurrency;
		if(enoughCurrency) {
			continueRequiredCurrencyText.text = runnerGameModel.continueCost.ToString();
		}
	}

	private void ShowDistanceView() {
		distanceView.SetActive(true);
		coinsView.SetActive(false);
	}

	private void ShowCoinsView() {
		distanceView.SetActive(false);
		coinsView.SetActive(true);

		// Run coins are the difference from the cached total: with 250 now and 200 cached, run
		// coins count from 0 to 50 while the total counts from 200 to 250, both over one second.
		StartCoroutine(CountTextDisplayToValue(runCoinsText, 0, runnerGameModel.TotalCurrency - runnerGameModel.cachedTotalCurrency, 0f, countTime: 1f));
		StartCoroutine(CountTextDisplayToValue(totalCoinsText, runnerGameModel.cachedTotalCurrency, runnerGameModel.TotalCurrency, 0f, countTime: 1f));

		AudioManager.Play("sfx_runner_bankcoins");
	}

	/// <summary>
	/// The -1 defaults mark a mode as unused; countPerSec is checked first, so a counter is
	/// rate-based if it is set and time-based only otherwise, and with neither set the text jumps
	/// straight to endVal after the delay.
	/// </summary>
	private IEnumerator CountTextDisplayToValue(TextMesh textDisplay, int startVal, int endVal, float countStartDelay, float countPerSec = -1, float countTime = -1f, string suffix = "", Action onComplete = null) {

		textDisplay.text = startVal.ToString(numberFormat);
		if(!string.IsNullOrEmpty(suffix)) {
			textDisplay.text += suffix;
		}

		yield return new WaitForSeconds(countStartDelay);
		int currentVal = startVal;

		if(countPerSec != -1f) {
			while(currentVal < endVal) {
				currentVal += (int)(countPerSec * Time.deltaTime);
				textDisplay.text = currentVal.ToString(numberFormat);
				if(!string.IsNullOrEmpty(suffix)) {
					textDisplay.text += suffix;
				}
				yield return null;
			}
		} else if(countTime != -1f) {
			float timer = 0f;
			while(timer < countTime) {
				timer += Time.deltaTime;
				// Linear progress through the count time: from 200 to 250 over 1 second, at timer
				// 0.5 the display reads 200 + (int)(50 × 0.5) = 225.
				currentVal = startVal + (int)((endVal - startVal) * (timer/countTime));
				textDisplay.text = currentVal.ToString(numberFormat);
				if(!string.IsNullOrEmpty(suffix)) {
					textDisplay.text += suffix;
				}
				yield return null;
			}
		}

		// The final write shows endVal exactly whichever mode ran, before onComplete is called.
		textDisplay.text = endVal.ToString(numberFormat);
		if(!string.IsNullOrEmpty(suffix)) {
			textDisplay.text += suffix;
		}

		if(onComplete != null) {
			onComplete();
		}
	}

	public void OnNextViewButtonPressed() {
		ShowCoinsView();
	}

	public void OnToDoListButtonPressed() {
		OnContinueCancel();
	}

	public void OnContinueConfirm() {
		// Currency is checked again at press time, not only when Init set the button state.
		if(runnerGameModel.TotalCurrency >= runnerGameModel.continueCost) {
			AudioManager.Play("sfx_gameover_continue");
			ContinueConfirmEvent();
		}
	}

	public void OnContinueCancel() {
		ContinueCancelEvent();
	}

	public void OnShareButtonPressed() {
		ShareEvent();
	}

	/// <summary>
	/// On the distance page back acts like the next button, on the coins page like the to-do list
	/// button, and with neither page active it does nothing.
	/// </summary>
	private void OnDeviceBackButtonPressed() {
		if(distanceView.activeSelf) {
			OnNextViewButtonPressed();
		} else if(coinsView.activeSelf) {
			OnToDoListButtonPressed();
		}
	}

}
