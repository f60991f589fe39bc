/*
 * Renders the mission clipboard: the current level's missions in slot order, a number for the
 * level, and icons for any minigame or prop mission. Init must run before InitMissionEntries,
 * which compares each live mission with the cached copy of the level kept on the runner game
 * model. From that comparison it decides which entries show already struck, which stay plain, and
 * which are queued for a strike animation. UpdateCompletedMissionsAnim then plays the queued
 * strikes one after another through animator callbacks. Once the level is complete, PageChange
 * advances the level, re-runs both init methods and animates a copy of the old page away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionUIView : MonoBehaviour
{
  public GameObject photoDisplay;
  public GameObject propTypeDisplay;
  public Text missionNumberText;
  public Camera pageChangeCamera;
  public Canvas pageChangeCanvas;
  public Animator pageChangeAnimator;
  public Transform pageChangeTransform;
  public GameObject[] pageChangeCopyObjects;
  /// <summary>
  /// Slot order for entries, indexed like missionEntries. An Any slot takes a mission whose type
  /// appears in no slot of this array.
  /// </summary>
  public MissionType[] missionEntryOrderPriority;
  public MissionEntryUI[] missionEntries;
  public MiniGameTypeGameObjectPair[] photoTypeList;
  public PropTypeGameObjectPair[] propTypeList;
  public Action PageChangeStartEvent;
  public Action PageChangeCompleteEvent;
  public Action PrePageChangeStatsUpdateEvent;
  public Action PrePageChangeCvUpdateEvent;
  public GameObject missionListView;
  public GameObject wellDoneView;
  /// <summary>
  /// Entries whose mission became complete since the cached level was taken, in slot order;
  /// strikeThroughIndex walks this list.
  /// </summary>
  private List<MissionEntryUI> entriesToComplete = new List<MissionEntryUI>();
  private MissionManager missionManager;
  private Mission[] orderedMissions;
  private int strikeThroughIndex;
  /// <summary>
  /// A clone of this view, parented under pageChangeTransform, that shows the old page during the
  /// turn animation.
  /// </summary>
  private GameObject pageChangeCopy;
  private bool isAnimating = false;
  public float strikeThroughDelay = 0.5f;
  // A strike stopped by hiding the page no longer counts.
  public bool IsAnimating { get { return isAnimating && isActiveAndEnabled; } }

  public void Awake()
  {
    if (missionManager == null)
    {
      missionManager = FindObjectOfType<MissionManager>();
    }
  }

  public void Init()
  {
    if (missionManager == null)
    {
      missionManager = FindObjectOfType<MissionManager>();
    }

    // From here on, slot j of missionEntries is bound to orderedMissions[j].
    orderedMissions = GetOrderedMissionList(missionManager.Missions, missionEntryOrderPriority);

    // Prepare minigame photo for clipboard
    if (missionManager.MissionLevel.HasMissionType(MissionType.MiniGame))
    {
      photoDisplay.SetActive(true);
      for (int i = 0; i < photoTypeList.Length; i++)
      {
        // Only the photo that matches the level's minigame mission stays active; the prop icons
        // below follow the same rule.
        if (photoTypeList[i].miniGameType == missionManager.GetMissionByType(MissionType.MiniGame).miniGameType)
        {
          photoTypeList[i].gameObject.SetActive(true);
        }
        else
        {
          photoTypeList[i].gameObject.SetActive(false);
        }
      }
    }
    else
    {
      photoDisplay.SetActive(false);
    }

    // Prepare propTypeIcon for clipboard
    if (missionManager.MissionLevel.HasMissionType(MissionType.Prop))
    {
      propTypeDisplay.SetActive(true);
      for (int i = 0; i < propTypeList.Length; i++)
      {
        if (propTypeList[i].propType == missionManager.GetMissionByType(MissionType.Prop).propType)
        {
          propTypeList[i].gameObject.SetActive(true);
        }
        else
        {
          propTypeList[i].gameObject.SetActive(false);
        }
      }
    }
    else
    {
      propTypeDisplay.SetActive(false);
    }

    // Prepare mission level for clipboard
    int missionLevelIndexToDisplay = (ApplicationModel.SaveData.missionSaveData.missionLevel.levelIndex % 6) + 1;
    missionNumberText.text = missionLevelIndexToDisplay.ToString();

    if (ApplicationModel.SaveData.allMissionsCompleted)
    {
      missionListView.SetActive(false);
      wellDoneView.SetActive(true);
    }
    else
    {
      missionListView.SetActive(true);
      wellDoneView.SetActive(false);
    }
  }

  public void InitMissionEntries()
  {
    // Resets the strike queue, then checks every slot against each cached mission of the same
    // type.
    isAnimating = false;
    strikeThroughIndex = 0;
    List<Mission> cachedMissions = ApplicationModel.RunnerGameModel.CachedMissionLevel.missions;
    entriesToComplete.Clear();

    for (int j = 0; j < orderedMissions.Length; j++)  
    {
      for (int i = 0; i < cachedMissions.Count; i++)
      {
        if (cachedMissions[i].type == orderedMissions[j].type)
        {
          // Assign crossThrough or lineThrough to missionEntries
          if (orderedMissions[j].IsComplete && !cachedMissions[i].IsComplete)
          {
            missionEntries[j].animator.Play("StrikeNone");
            entriesToComplete.Add(missionEntries[j]);
            cachedMissions[i].IsComplete = true;
          }
          else
          {
            // Every other entry snaps to its final look and takes the live mission's text.
            missionEntries[j].animator.Play(orderedMissions[j].IsComplete ? "StrikeDone" : "StrikeNone");
            missionEntries[j].missionText.text = MissionManager.GetMissionText(orderedMissions[j]);
          }
        }
      }
    }

    // PageChangeStartEvent is invoked without a null check, so a handler must be assigned before
    // this runs on a completed level.
    if (missionManager.MissionLevel.IsComplete && !ApplicationModel.SaveData.allMissionsCompleted)
    {
      // Page change must occur before a mission updates the UI entry text
      PageChangeStartEvent();
    }
  }

  public void UpdateCompletedMissionsAnim()
  {
    // Queued strikes come first. With none queued, the page turns only when both the live level
    // and its cached copy report complete.
    if (entriesToComplete.Count > 0)
    {
      StrikeThroughAnimation(strikeThroughDelay);
    }
    else if (missionManager.MissionLevel.IsComplete && ApplicationModel.RunnerGameModel.CachedMissionLevel.IsComplete)
    {
      PageChange();
    }
  }

  private void StrikeThroughAnimation(float delay)
  {
    isAnimating = true;
    // Each strike waits for the delay, plays the sound chosen by isCrossThrough, then fires the
    // strike_through trigger. The completion callback chains the next strike, so queued strikes
    // run one at a time.
    Utility.PerformAction(this, delay, () =>
    {
      if (entriesToComplete[strikeThroughIndex].isCrossThrough)
      {
        AudioManager.Play("sfx_runner_ui_clipboard_cross-through");
      }
      else
      {
        AudioManager.Play("sfx_runner_ui_clipboard_line-through");
      }

      AnimationUtility.PlayAnimationUsingTriggerWithCallback(entriesToComplete[strikeThroughIndex].animator, "strike_through", "StrikeAnim", OnSingleStrikeThroughAnimationComplete, this, "Base Layer");
    });
  }

  private void OnSingleStrikeThroughAnimationComplete()
  {
    // For example, with two queued entries the index goes 0, then 1 (next strike), then 2 (all
    // done).
    strikeThroughIndex++;

    if (strikeThroughIndex < entriesToComplete.Count)
    {
      StrikeThroughAnimation(strikeThroughDelay);
    }
    else
    {
      OnAllStrikeThroughAnimationsComplete();
    }
  }

  private void OnAllStrikeThroughAnimationsComplete()
  {
    isAnimating = false;
    if (missionManager.MissionLevel.IsComplete)
    {
      PageChange();
    }
  }

  private void PageChange()
  {
    // Don't change the page if the starLevel is also updated
    if (ApplicationModel.SaveData.starLevels.IsStarLevelChanged && ApplicationModel.RunnerGameModel.CachedMissionLevel.levelIndex == 0)
    {
      // While a star level has changed and the cached level is the first one, the turn is put off.
      // Only PrePageChangeStatsUpdateEvent is raised, and the level is not advanced.
      if (PrePageChangeStatsUpdateEvent != null)
      {
        PrePageChangeStatsUpdateEvent();
      }
      return;
    }

    // Don't change the page if the spring is raised
    if (ApplicationModel.SaveData.isCvIncreasePending && ApplicationModel.SaveData.missionSaveData.missionLevel.levelIndex >= 5)
    {
      // The turn is likewise put off while isCvIncreasePending is set and the saved level index is
      // 5 or more.
      if (PrePageChangeCvUpdateEvent != null)
      {
        PrePageChangeCvUpdateEvent();
      }
      return;
    }

    if (pageChangeCopy != null)
    {
      // Removes any clone still left from an earlier turn, so only one copy exists.
      DestroyImmediate(pageChangeCopy);
    }

    // Copy object rotation, position and scale
    pageChangeCopy = Instantiate(gameObject) as GameObject;
    pageChangeCopy.transform.SetParent(pageChangeTransform);
    pageChangeCopy.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
    pageChangeCopy.transform.rotation = transform.rotation;
    pageChangeCopy.transform.localScale = transform.localScale;
    Utility.SetLayerRecursive(pageChangeCopy, LayerMask.NameToLayer("MissionPage"));

    missionManager.IncreaseMissionLevel();
    // Cache mission level so copy change during page animation doesn't effect it
    ApplicationModel.RunnerGameModel.CachedMissionLevel = missionManager.MissionLevel.Clone();

    // When the advanced level is index 29 and already complete, allMissionsCompleted is set, so
    // the Init call below shows wellDoneView.
    if (missionManager.MissionLevel.IsComplete && missionManager.MissionLevel.levelIndex == 29)
    {
      ApplicationModel.SaveData.allMissionsCompleted = true;
    }

    Init(); // Update UI to show next mission level
    InitMissionEntries(); // Correctly update the check marks for ingame levels

    // InitMissionEntries has just set isAnimating to false, so it is set back to true here for the
    // length of the turn.
    isAnimating = true;
    pageChangeCamera.gameObject.SetActive(true);
    pageChangeCanvas.gameObject.SetActive(true);
    AnimationUtility.PlayAnimationUsingTriggerWithCallback(pageChangeAnimator, "pageChange", "PageTransition", OnPageChangeAnimationComplete, this, "Base Layer");
    AudioManager.Play("sfx_runner_ui_clipboard_list-complete");
  }

  private void OnPageChangeAnimationComplete()
  {
    // Resets the page animator to PageOn and hides the page-turn camera and canvas before raising
    // completion.
    pageChangeAnimator.Play("PageOn");
    pageChangeCamera.gameObject.SetActive(false);
    pageChangeCanvas.gameObject.SetActive(false);
    Destroy(pageChangeCopy);

    if (PageChangeCompleteEvent != null)
    {
      PageChangeCompleteEvent();
    }
    isAnimating = false;
  }

  /// <summary>
  /// Places missions into the slots named by priority; each Any takes the first mission whose type
  /// is in no priority slot, and remaining empty slots are filled in list order.
  /// </summary>
  private Mission[] GetOrderedMissionList(List<Mission> missions, MissionType[] priority)
  {
    List<Mission> missionsClone = new List<Mission>(missions);
    // For example, with missions [MiniGame, Prop] and priority [Any, Prop], slot 0 gets MiniGame
    // (its type is not in the priority array) and slot 1 gets Prop. PriorityContainsMissionType
    // reads the missionEntryOrderPriority field, which is the array Init passes in.
    Mission[] orderedMissions = new Mission[missions.Count];

    if (priority != null)
    {
      for (int i = 0; i < priority.Length; i++)
      {
        if (priority[i] == MissionType.Any)
        {
          for (int j = 0; j < missionsClone.Count; j++)
          {
            if (!PriorityContainsMissionType(missionsClone[j].type))
            {
              orderedMissions[i] = missionsClone[j];
              missionsClone.RemoveAt(j);
              break;
            }
          }
        }
        else
        {
          for (int j = 0; j < missionsClone.Count; j++)
          {
            if (missionsClone[j].type == priority[i])
            {
              orderedMissions[i] = missionsClone[j];
              missionsClone.RemoveAt(j);
              break;
            }
          }
        }
      }
    }

    for (int i = 0; i < orderedMissions.Length; i++)
    {
      if (orderedMissions[i] == null)
      {
        // Slots left empty by unmatched priorities take the leftover missions in their original
        // order.
        orderedMissions[i] = missionsClone[0];
        missionsClone.RemoveAt(0);
      }
    }
    return orderedMissions;
  }

  private bool PriorityContainsMissionType(MissionType missionType)
  {
    for (int i = 0; i < missionEntryOrderPriority.Length; i++)
    {
      if (missionEntryOrderPriority[i] == missionType)
      {
        return true;
      }
    }
    return false;
  }
}
