using UnityEngine;

/// <summary>
/// Awake turns the required collider into a trigger, so a plain collider is enough.
/// </summary>
[RequireComponent(typeof(Collider))]
public abstract class Triggerable : MonoBehaviour {

    public LayerMask triggeredByLayerMask; //<--- Use LayerMask b/c it's small, and can be baked into segments (unlike TagsAndLayers)
    public bool oneShotTrigger = true; //true if this Triggerable is "destroyed"/disabled after it is triggered
    protected Collider triggerCollider;

    public bool IsEnabled {
        get {
            return triggerCollider.enabled;
        }
    }

	public virtual void Awake () {
        triggerCollider = GetComponent<Collider>();
        triggerCollider.isTrigger = true;
    }

    public void EnableTriggerCollider (bool enable) {
        triggerCollider.enabled = enable;
    }

    public virtual void OnTriggerEnter (Collider other) {
        // Bit test on the mask; for example, layer 8 checks bit 1<<8 = 256.
        if((triggeredByLayerMask.value & 1 << other.gameObject.layer) != 0) {
            Triggered();

            // Disabling the collider ends further entries; OnSpawned re-enables it in
            // MiniGameTrigger.
            if(oneShotTrigger) {
                EnableTriggerCollider(false);
            }
        }
    }

    public virtual void OnTriggerExit (Collider other) {
        
    }

    public abstract void Triggered ();
}
