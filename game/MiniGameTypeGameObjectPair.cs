/*
 * Serializable pairing of a minigame type with the object shown for it.
 */
using System;
using UnityEngine;

[Serializable]
public class MiniGameTypeGameObjectPair
{
  public MiniGameType miniGameType;
  public GameObject gameObject;
}
