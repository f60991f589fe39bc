/*
 * Pairs a minigame type with the star slots that show its level.
 */
using UnityEngine;

public class MiniGameStarDisplay : MonoBehaviour
{
  public MiniGameType miniGameType;
  public ToggleEmptyFullSlot[] starSlots;
}
