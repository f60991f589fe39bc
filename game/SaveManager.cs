using UnityEngine;

public static class SaveManager
{
	/// <summary>
	/// Every save lives under this one key, so Load, Save and DeleteSave all share it.
	/// </summary>
	private const string SAVE_DATA_KEY="SaveDataJson";

	public static T Load<T>() //generic method for loading the save data from player prefs.
	{
		// Returns default(T), null for a class, when nothing is stored, so callers must handle a
		// missing save.
		T save=default(T);
		string loadString=PlayerPrefs.GetString(SAVE_DATA_KEY, null); //null if the key does not exist

		if (string.IsNullOrEmpty(loadString))
		{
			Debug.LogWarning("SaveManager.Load(): Save was not loaded, the save data json was null.");
			return save;
		}
		else
		{
			save=JsonUtility.FromJson<T>(loadString); //load data from local storage
		}

		return save;
	}

	public static void Save<T>(T save) //generic method for saving class values as player prefs
	{
		string jsonSave=JsonUtility.ToJson(save); //save the data in the object as a Json string
		PlayerPrefs.SetString(SAVE_DATA_KEY, jsonSave);
		// Writes to disk now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}
	
	public static void DeleteSave() //delete the user save data
	{
		PlayerPrefs.DeleteKey(SAVE_DATA_KEY);
		PlayerPrefs.Save();
	}
}
