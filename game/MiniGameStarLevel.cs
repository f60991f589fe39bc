/*
 * Serializable record of the star level reached for one mini-game type.
 */
using UnityEngine;
using System;

[Serializable]
public class MiniGameStarLevel 
{	
	public MiniGameType miniGameType;
	public int starLevel;

	public MiniGameStarLevel(MiniGameType type, int starLevel)
	{
		this.miniGameType = type;
		this.starLevel = starLevel;
	}
}
