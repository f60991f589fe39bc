/*
 * Picks the speech text for the current mini-game type before showing the bubble through the base
 * class.
 */
using UnityEngine;
using System;

[Serializable]
public class MiniGameSpeechText 
{
	public MiniGameType miniGameType;
	[TextArea]
	public string speechText;
}

public class CharacterSpeechBubble : SpeechBubble
{
	public MiniGameSpeechText[] characterSpeechText;

	private MiniGameType miniGameType;

	public void SetMiniGameType(MiniGameType type)
	{
		miniGameType = type;	
	}

	public override void Show(bool instant = false)
	{		
		// Each matching entry calls SetText, so with duplicate types the last one wins; with no
		// match the bubble keeps its previous text.
		for(int i = 0; i < characterSpeechText.Length; i++)
		{
			if(characterSpeechText[i].miniGameType == miniGameType)
			{
				SetText(characterSpeechText[i].speechText);
			}
		}

		base.Show(instant);
	}
}
