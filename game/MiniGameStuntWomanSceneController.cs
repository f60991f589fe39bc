/**
 * Overriden scene controller to define minigame specific events.
 * */
using UnityEngine;

/// <summary>
/// Adds nothing over its base class.
/// </summary>
public class MiniGameStuntWomanSceneController : MiniGameSceneController
{
}
