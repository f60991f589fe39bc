using System;
using UnityEngine;

/// <summary>
/// Script to detect when the weight has been added and removed.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class WeightDetector : MonoBehaviour
{
    /// <summary>
    /// Box collider attached to the object. This is used to query the area for weights.
    /// </summary>
    private BoxCollider2D boxCollider;

    /// <summary>
    /// Event when weights get added.
    /// </summary>
    public event Action<Weight, WeightDetector> WeightAddedEvent = (a, b) => { };

    /// <summary>
    /// Event when weights get removed.
    /// </summary>
    public event Action<Weight, WeightDetector> WeightRemovedEvent = (a, b) => { };

    /// <summary>
    /// Cache box collider.
    /// </summary>
    public void Awake()
    {
        // RequireComponent guarantees a BoxCollider2D here. CalculateTotalWeight queries its
        // world-space bounds, which are axis-aligned, so a rotated box covers more area than its
        // outline.
        boxCollider = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Weight was added.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
        // If weight
        if (other.gameObject.layer == LayerMask.NameToLayer("Weight"))
        {
            // Add
            WeightAddedEvent(other.GetComponent<Weight>(), this);
        }
    }

    /// <summary>
    /// Weight was removed.
    /// </summary>
    public void OnTriggerExit2D(Collider2D other)
    {
        // If weight
        if (other.gameObject.layer == LayerMask.NameToLayer("Weight"))
        {
            // Remove
            WeightRemovedEvent(other.GetComponent<Weight>(), this);
        }
    }

    /// <summary>
    /// Sum of all weights on the detector.
    /// </summary>
    public float CalculateTotalWeight()
    {
        // If no bounds, do nothing
        if (boxCollider == null)
        {
            // Reached if this runs before Awake has cached the collider, or after the collider is
            // destroyed, since Unity treats a destroyed component as null. Zero is reported as an
            // empty plate instead of throwing.
            return 0;
        }

        // Overlap area
        Collider2D[] hitColliders = Physics2D.OverlapAreaAll(boxCollider.bounds.min, boxCollider.bounds.max, 1 << LayerMask.NameToLayer("Weight"));

        // Total weight
        float total = 0;

        // Iterate through each collider
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // Add
            total += hitColliders[i].GetComponent<Weight>().mass;
        }

        // Return
        return total;
    }
}
