using UnityEngine;

/// <summary>
/// A number line tick that switches between default and highlighted visuals and shows its label on
/// every text mesh.
/// </summary>
public class ScalePoint : MonoBehaviour
{
    public GameObject defaultDisplay; // default grey display case point game objects
    public GameObject highlightDisplay; // display case point highlighted game objects

    public Transform highlightRangeMin;
    public Transform highlightRangeMax;

    public TextMesh[] textMeshes;

    public virtual void Awake()
    {
        // daefault to off
        SetActivePoint(false);
    }

    public virtual void SetActivePoint(bool isActive)
    {
        Highlight(isActive);
    }

    public virtual void Highlight(bool highlight)
    {
        // Toggle default vs highlight nodes
        if (defaultDisplay != null && highlightDisplay != null)
        {
            defaultDisplay.SetActive(!highlight);
            highlightDisplay.SetActive(highlight);
        }
    }

    public virtual void SetText(string text)
    {
        for (int i = 0; i < textMeshes.Length; i++)
        {
            if (textMeshes[i] != null)
            {
                textMeshes[i].text = text;
            }
        }
    }
}
