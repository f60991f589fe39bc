/*
 * Shows lifetime stats and per-minigame star levels, and animates the stars gained since the last
 * cached snapshot. Init fills the texts, draws the current star levels and stores starLevelsData,
 * so it must run before UpdateStarLevelsAnim. That method redraws from the cached levels, then a
 * coroutine steps each display up to the current levels, half a second per step. On completion, or
 * when the object is disabled mid-animation, the current levels are cached and saved so the same
 * gains aren't animated again. Only normal completion raises StarLevelAnimCompleteEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatsUIView : MonoBehaviour
{
  const string MAX_DISTANCE_TEXT_FORMAT = "{0} M";
  public TextMesh totalCoinsText;
  public TextMesh propsCollectedText;
  public TextMesh longestRunText;
  public ParticleSystem starLevelEarnedParticles;
  public MiniGameStarDisplay[] miniGameStarDisplays;
  public event Action StarLevelAnimCompleteEvent = () => {};
  private MiniGameStarLevelSaveData starLevelsData;
  private bool isAnimating;

  public void Init()
  {
    totalCoinsText.text = ApplicationModel.SaveData.currency.ToString();
    propsCollectedText.text = ApplicationModel.SaveData.propsCollectedCount.ToString();
    // The distance is formatted with no decimals, so 123.6 shows as "124 M".
    longestRunText.text = string.Format(MAX_DISTANCE_TEXT_FORMAT, (ApplicationModel.SaveData.distance.ToString("0")));
    starLevelsData = ApplicationModel.SaveData.starLevels;
    SetStarLevelDisplays(starLevelsData.EarnedStarLevels, starLevelsData.UnlockedStarLevels);
  }

  public void OnDisable()
  {
    // This should only be needed if star display is shut down abruptly
    if (isAnimating)
    {
      // Records and saves the current levels even if the animation is cut short; the completion
      // event is not raised on this path.
      isAnimating = false;
      starLevelsData.CacheCurrentStarLevelData();
      ApplicationModel.SaveData.Save();
    }
  }

  public void UpdateStarLevelsAnim()
  {
    // Starting from the cached levels shows the earlier state before the coroutine fills in the
    // gains.
    SetStarLevelDisplays(starLevelsData.CachedEarnedStarLevels , starLevelsData.CachedUnlockedStarLevels);
    isAnimating = true;
    StartCoroutine(StarLevelAnimCoroutine());
  }

  IEnumerator StarLevelAnimCoroutine()
  {
    int displayIndex = 0;
    while (displayIndex < miniGameStarDisplays.Length)
    {
      MiniGameStarDisplay display = miniGameStarDisplays[displayIndex];
      int earnedStarLevel = starLevelsData.GetEarnedStarLevel(display.miniGameType);
      int unlockedStarLevel = starLevelsData.GetUnlockedStarLevel(display.miniGameType);

      // The cached star level
      int cachedStarLevel = starLevelsData.GetCachedEarnedStarLevel(display.miniGameType);
      int cachedUnlockedStarLevel = starLevelsData.GetCachedUnlockedStarLevel(display.miniGameType);

      // Slot n stands for star level n, so each step fills the slot one above: cached 0 and earned
      // 2 fill slot 1, then slot 2.
      int currentStarIndex = cachedStarLevel;
      int currentUnlockedIndex = cachedUnlockedStarLevel;

      // Earn and unlock stars
      while (currentUnlockedIndex < unlockedStarLevel || currentStarIndex < earnedStarLevel)
      {
        if (currentStarIndex < earnedStarLevel)
        {
          yield return new WaitForSeconds(.5f);
          currentStarIndex++;
          display.starSlots[currentStarIndex].SetFull(true);
          starLevelEarnedParticles.transform.position = display.starSlots[currentStarIndex].transform.position;
          starLevelEarnedParticles.Play();
        }

        if (currentUnlockedIndex < unlockedStarLevel)
        {
          yield return new WaitForSeconds(.5f);
          currentUnlockedIndex++;
          // Unlocking makes the empty-slot sprite fully opaque and punches it; filling is the
          // earned step's job.
          display.starSlots[currentUnlockedIndex].empty.GetComponent<tk2dSprite>().color = Color.white;
          iTween.PunchScale(display.starSlots[currentUnlockedIndex].empty, iTween.Hash("amount", Vector3.one * 1.05f, "time", .5f));
        }
      }
      displayIndex++;
    }
    OnStarLevelAnimComplete();
  }

  private void OnStarLevelAnimComplete()
  {
    isAnimating = false;
    starLevelsData.CacheCurrentStarLevelData();
    ApplicationModel.SaveData.Save();
    StarLevelAnimCompleteEvent();
  }
    
  private void SetStarLevelDisplays(List<MiniGameStarLevel> earnedStarLevels, List<MiniGameStarLevel> unlockedStarLevels)
  {
    // Clone both list so things don't get affected in parent class
    List<MiniGameStarLevel> earnedStarLevelsCopy = new List<MiniGameStarLevel>(earnedStarLevels);
    List<MiniGameStarLevel> unlockedStarLevelsCopy = new List<MiniGameStarLevel>(unlockedStarLevels);

    for (int i = 0; i < miniGameStarDisplays.Length; i++)
    {
      MiniGameStarDisplay display = miniGameStarDisplays[i];
      // -1 marks a minigame with no entry: unlocked -1 dims every slot, and earned -1 fills none.
      int unlockedStarLevel = -1;
      int earnedStarLevel = -1;

      // Iterate earned level to see if display is earned
      for (int j = 0; j < earnedStarLevelsCopy.Count; j++)
      {
        if (earnedStarLevelsCopy[j].miniGameType == display.miniGameType)
        {
          earnedStarLevel = earnedStarLevelsCopy[j].starLevel;
          earnedStarLevelsCopy.RemoveAt(j);
          break;
        }
      }

      // Iterate unlock stars to see if display is unlocked
      for (int j = 0; j < unlockedStarLevelsCopy.Count; j++)
      {
        if (unlockedStarLevelsCopy[j].miniGameType == display.miniGameType)
        {
          unlockedStarLevel = unlockedStarLevelsCopy[j].starLevel;
          unlockedStarLevelsCopy.RemoveAt(j);
        }
      }

      for (int j = 0; j < display.starSlots.Length; j++)
      {
        // Slots up to and including the unlocked level are opaque and the rest are at 65% alpha.
        // With unlocked 1 and earned 0, slot 0 is opaque and full, slot 1 opaque and empty, and
        // slot 2 onward dimmed and empty.
        if (j <= unlockedStarLevel && j < display.starSlots.Length)
        {
          display.starSlots[j].empty.GetComponent<tk2dSprite>().color = Color.white;
        }
        else
        {
          display.starSlots[j].empty.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, .65f);
        }

        if (earnedStarLevel != -1 && j <= earnedStarLevel)
        {
          display.starSlots[j].SetFull(true);
        }
        else
        {
          display.starSlots[j].SetFull(false);
        }
      }
    }
  }
}
