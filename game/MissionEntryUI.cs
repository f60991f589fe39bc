/*
 * Holds one mission line's text and animator, and whether its strike plays the cross-through
 * sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MissionEntryUI
{
  public Text missionText;
  public Animator animator;
  public bool isCrossThrough = false;
}
