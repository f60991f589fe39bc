/*
 * Gives a typewriter effect across five CV text fields in a fixed order. StartTextFill stores each
 * field's current text in textBuffers, blanks the fields and counts their total characters.
 * FillInText then reveals one field at a time, chaining to the next field and calling the stored
 * callback after the last one. The reveal rate is set from the total, so the whole page takes
 * roughly textFillTime seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CvPage : MonoBehaviour {

	public TextMesh personalStatementText;
	public TextMesh jobTitleText;
	public TextMesh roleText;
	public TextMesh skillsText;
	public TextMesh previousExperienceText;

	public float textFillTime = 1f;

	private Action onTextFillComplete;
	private List<string> textBuffers = new List<string>();
	private List<TextMesh> textMeshes = new List<TextMesh>();

	private int fillIndex;
	private int totalChars;

	public void StartTextFill(Action onTextFillComplete = null) {

		this.onTextFillComplete = onTextFillComplete;

		textMeshes.Clear();
		textMeshes.Add(personalStatementText);
		textMeshes.Add(jobTitleText);
		textMeshes.Add(roleText);
		textMeshes.Add(skillsText);
		textMeshes.Add(previousExperienceText);

		textBuffers.Clear();
		textBuffers.Add(personalStatementText.text);
		textBuffers.Add(jobTitleText.text);
		textBuffers.Add(roleText.text);
		textBuffers.Add(skillsText.text);
		textBuffers.Add(previousExperienceText.text);

		personalStatementText.text = string.Empty;
		jobTitleText.text = string.Empty;
		roleText.text = string.Empty;
		skillsText.text = string.Empty;
		previousExperienceText.text = string.Empty;

		fillIndex = 0;
		totalChars = 0;
		for(int i = 0; i < textBuffers.Count; i++) {
			totalChars += textBuffers[i].Length;
		}

		StartCoroutine(FillInText(textBuffers[fillIndex], textMeshes[fillIndex]));
	}

	private IEnumerator FillInText(string text, TextMesh target) {

		int len = text.Length;
		int charIndex = 0;

		// Example: 300 characters in total and textFillTime 1 give 300 characters per second,
		// about 5 per frame at 60 frames per second.
		int charsPerSec = Mathf.CeilToInt(totalChars/textFillTime);

		while(charIndex < len) {
			// Rounding up means a positive rate always reveals at least one character per frame.
			charIndex += Mathf.CeilToInt(charsPerSec * Time.deltaTime);
			// Substring takes charIndex + 1 characters and switches to the full text once that
			// passes the end; an empty field skips the loop and moves straight to the next one.
			if(charIndex+1 > text.Length) {
				target.text = text;
			} else {
				target.text = text.Substring(0, (charIndex+1));
			}
			yield return null;
		}

		fillIndex++;
		if(fillIndex < textMeshes.Count) {
			StartCoroutine(FillInText(textBuffers[fillIndex], textMeshes[fillIndex]));
		} else {
			OnTextFillComplete();
		}
	}

	private void OnTextFillComplete() {
		if(onTextFillComplete != null) {
			onTextFillComplete();
		}
	}

}
