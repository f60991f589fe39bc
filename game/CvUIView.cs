/*
 * Shows the CV page for the saved cvLevel and runs its text fill, raising TextFillCompleteEvent
 * when the fill ends.
 */
using UnityEngine;
using System;

public class CvUIView : MonoBehaviour {

	public event Action TextFillCompleteEvent = () => {};

	public CvPage[] cvPages;

	private int cvPageIndex;
	private bool isTextFillAnim;

	public void Init() {

		// cvLevel is used directly as the index into cvPages, and FillCvPageText uses the index
		// from the most recent Init, so Init must run first.
		cvPageIndex = ApplicationModel.SaveData.cvLevel;

		for(int i = 0; i < cvPages.Length; i++) {
			if(i == cvPageIndex) {
				cvPages[i].gameObject.SetActive(true);
			} else {
				cvPages[i].gameObject.SetActive(false);
			}
		}
	}

	public void FillCvPageText() {
		isTextFillAnim = true;
		cvPages[cvPageIndex].StartTextFill(OnCvPageTextFillComplete);
		AudioManager.Play("sfx_cvupdate");
	}

	private void OnCvPageTextFillComplete() {
		isTextFillAnim = false;
		TextFillCompleteEvent();
	}

}
