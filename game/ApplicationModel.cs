/*
 * Holds the save data and the runner model as statics for the whole session; each is made on its
 * first read, and every later read returns that same instance.
 */
using UnityEngine;

/// <summary>
/// Session-wide state: the player's save, the runner's model and the mini-game load mode.
/// </summary>
public static class ApplicationModel
{
	public static readonly string NN_SUPPORT_URL = "https://www.example.com/support";
	public static readonly string NN_CHALLENGE_URL = "https://www.example.com/challenge";
	public static readonly string NN_TERMS_URL = "https://www.example.com/terms";

	public static bool MINI_GAME_LOAD_ADDITIVE = false;

	private static SaveData saveData;
	private static RunnerGameModel runnerGameModel;

	public static SaveData SaveData
	{
		get
		{
			if (saveData == null)
			{
				// A null result from SaveManager.Load falls back to a new, default SaveData.
				saveData = SaveManager.Load<SaveData>() ?? new SaveData();
			}
			return saveData;
		}
	}

	public static RunnerGameModel RunnerGameModel
	{
		get
		{
			if (runnerGameModel == null)
			{
				runnerGameModel = new RunnerGameModel();
			}
			return runnerGameModel;
		}
	}
}
