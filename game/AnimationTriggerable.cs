/*
 * Fires the configured Animator trigger when triggered, and does nothing if the animator is unset
 * or the trigger name empty.
 */
using UnityEngine;

public class AnimationTriggerable : Triggerable
{
    public Animator animator;
    public string triggerParam;

    public override void Triggered()
    {
        // Set animator param if it exists
        if (animator != null && !string.IsNullOrEmpty(triggerParam))
        {
            animator.SetTrigger(triggerParam);
        }
    }
}
