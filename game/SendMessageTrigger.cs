/*
 * Invokes the inspector-set OnTriggered event when a matching layer enters.
 */
using UnityEngine;

public class SendMessageTrigger : Triggerable {

    public UnityEngine.Events.UnityEvent OnTriggered;
    
    public override void Triggered () {
        OnTriggered.Invoke();
    }
}
