/*
 * Plays a banner animation for each completed mission and queues texts that arrive while one is
 * playing. It subscribes to MissionManager's completion event in Awake, and the animator callback
 * starts the next queued text. Banners therefore appear one at a time in arrival order, each with
 * a sound 0.5 s in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskCompleteUIView : MonoBehaviour
{
  public Text taskText;
  private Animator animator;
  private bool isPlaying;
  private Queue<string> taskCompleteQueue = new Queue<string>();
  private MissionManager missionManager;

  public void Awake()
  {
    animator = GetComponent<Animator>();
    missionManager = FindObjectOfType<MissionManager>();
    missionManager.MissionCompleteEvent += OnMissionComplete;
  }

  public void OnDestroy()
  {
    if (missionManager != null)
    {
      missionManager.MissionCompleteEvent -= OnMissionComplete;
    }
  }

  public void PlayTaskCompleteAnim(string taskText)
  {
    if (!isPlaying)
    {
      this.taskText.text = taskText;
      animator.SetTrigger("task_complete");
      AnimationUtility.PlayAnimationUsingTriggerWithCallback(animator, "task_complete", "TaskComplete", OnTaskCompleteAnimComplete, this, "Base Layer");
      isPlaying = true;
      Utility.PerformAction(this, 0.5f, () =>
      {
        AudioManager.Play("sfx_runner_objectivecomplete");
      });
    }
    else
    {
      taskCompleteQueue.Enqueue(taskText);
    }
  }

  private void OnTaskCompleteAnimComplete()
  {
    // isPlaying is cleared before the dequeue, so the call below starts the next banner instead of
    // queuing it again.
    isPlaying = false;

    if (taskCompleteQueue.Count > 0)
    {
      PlayTaskCompleteAnim(taskCompleteQueue.Dequeue());
    }
  }

  private void OnMissionComplete(Mission mission)
  {
    PlayTaskCompleteAnim(MissionManager.GetMissionText(mission));
  }

}
