/*
 * Keeps its game object alive when later scenes are loaded.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	public void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
}
