using System;
using UnityEngine;

public class KeyboardTextInput : MonoBehaviour
{
	public Action<string> KeyboardClosedEvent;

	[HideInInspector]
	public string currentEnteredText = string.Empty;
	public int maxInputStringLength  = int.MaxValue;

	protected TouchScreenKeyboard keyboard;
	protected bool keyboardActive;

	private string previousString;

	public bool KeyboardActive
	{
		get
		{
			if(keyboard != null)
			{
				return keyboard.active;
			}

			return false;
		}
	}

	public void Update()
	{
		if(keyboard != null && keyboard.text != null)
		{
			UpdateWithInput(keyboard.text);

			#if UNITY_IOS
			if(Input.GetKeyDown(KeyCode.Backspace))
			{
				Debug.Log("BackspacePressed " + keyboard.text + " " + previousString);

				if(keyboard.text.Equals(previousString) && keyboard.text.Length > 0)
				{
					keyboard.text = UpdateWithInput(keyboard.text.Substring(0, keyboard.text.Length-1));
				}
			}
			#endif

			previousString = keyboard.text;

			if(keyboard.done || keyboard.wasCanceled)
			{
				string result = CloseKeyboard();
				CompleteWithInput(result);
			}
		}

		#if UNITY_IOS
		if(keyboard != null)
		{
			if((keyboard.active && !TouchScreenKeyboard.visible) || (!keyboard.active && keyboardActive))
			{
				string result = CloseKeyboard();
				CompleteWithInput(result);
			}
		}
		#endif
	}

	public void OpenKeyboard(string defaultText = "")
	{

		#if UNITY_IOS
		currentEnteredText       = defaultText;
		keyboardActive           = true;
		TouchScreenKeyboard.hideInput            = true;
		keyboard = TouchScreenKeyboard.Open(defaultText, TouchScreenKeyboardType.Default, false);
		#endif
	}

	public string CloseKeyboard()
	{
		Debug.Log("Close Keyboard");
		keyboardActive = false;
		if(keyboard == null)
		{
			return string.Empty;
		}

		if(keyboard.wasCanceled)
		{
			keyboard = null;
			return string.Empty;
		}

		string response = keyboard.text;
		keyboard.active = false;
		keyboard = null;

		if(response == null)
		{
			return string.Empty;
		}

		return response;
	}

	public void ClearKeyboardText()
	{
		if(keyboard != null)
		{
			keyboard.text = string.Empty;
		}

	}

	private string UpdateWithInput(string inputText)
	{
		if(inputText.Length > maxInputStringLength)
		{
			Debug.Log("Shorten string");
			inputText = inputText.Substring(0, maxInputStringLength);
			keyboard.text = inputText;
		}

		if(string.IsNullOrEmpty(inputText))
		{
			currentEnteredText = string.Empty;
		}
		else
		{
			currentEnteredText=  inputText;
		}

		return inputText;
	}

	private void CompleteWithInput(string inputText)
	{
		inputText = UpdateWithInput(inputText).Trim();

		if(KeyboardClosedEvent != null)
		{
			KeyboardClosedEvent(inputText);
		}
	}
}
