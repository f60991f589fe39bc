/*
 * Builds a number line of ScalePoint objects evenly spaced between two transforms and highlights
 * the point nearest a normalised position. InitScaleDisplay removes any earlier points and makes
 * one point per minor increment. It uses the start, end or major prefab where it applies and
 * labels every point except minor ones. SetActiveScalePoint depends on the points being stored in
 * creation order, which is left to right along the line. If it is called before any points exist,
 * it does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScaleDisplay : MonoBehaviour
{
    /// <summary>
    /// The point for minNumber is placed here, and the last point at maxPointTransform, with even
    /// steps between them in world space.
    /// </summary>
    public Transform minPointTransform;
    public Transform maxPointTransform; // number line end point
    
    public ScalePoint majorScalePointPrefab;
    public ScalePoint minorScalePointPrefab;
    public ScalePoint startScalePointPrefab;
    public ScalePoint endScalePointPrefab;

    /// <summary>
    /// Labels show minNumber plus each point's offset, so with minNumber 5 and a minor increment of
    /// 5 the labels read 5, 10, 15 and so on.
    /// </summary>
    public float minNumber; // minimum value to display on number line

    /// <summary>
    /// The major test uses the offset from minNumber, not the label. With minNumber 5 and a major
    /// increment of 10, the labels 5, 15 and 25 are major.
    /// </summary>
    public float majorPointIncrement = 10f;
    public float minorPointIncrement = 5f;
    
    public float maxNumber = 100f;// maximum value to display on number line

    /// <summary>
    /// Overwritten by InitScaleDisplay. It counts intervals, so the line has pointCount + 1 points.
    /// </summary>
    private int pointCount = 11;
    
    public bool initOnStart = true; // Call to setup scale panel on start
 
    private List<ScalePoint> scalePointInstances = new List<ScalePoint>();

    /// <summary>
    /// Index into scalePointInstances of the highlighted point, or -1 when none is highlighted.
    /// Clearing the points resets it.
    /// </summary>
    private int previousActivePointIndex = -1;
    
    public void Start()
    {
        if (initOnStart)
        {
            // With initOnStart false, the caller must call InitScaleDisplay itself, for example
            // after setting the range.
            InitScaleDisplay();
        }
    }
    
    public void InitScaleDisplay()
    {
        // Clearing first means a rebuild replaces the old points rather than adding to them.
        ClearScalePointGameObjects();
        
        float numberRange = maxNumber - minNumber;
        // For example, 0..100 with a minor increment of 5 gives 20 intervals. With 0..97 it gives
        // 19, so the last point reads 95 but still sits at maxPointTransform.
        pointCount = Mathf.FloorToInt(numberRange / minorPointIncrement);

        float numberInc = 0;
        
        Vector3 scaleLine = maxPointTransform.position - minPointTransform.position; // number line line vector
        float scaleLineNormalisedPos = 0;
        
        for (int i = 0; i < (pointCount+1); i++)
        {
            // The i == 0 branch avoids dividing by a zero pointCount, which happens when the range
            // is smaller than one minor increment. In that case only one point is made.
            scaleLineNormalisedPos = i == 0 ? 0 :(float)i / (float)pointCount;

            // number value
            numberInc = i * minorPointIncrement;

            // Add start point prefab if the prefab has been assigned in the inspector
            if (startScalePointPrefab != null && i == 0)
            {
                // At i == 0 the start prefab wins over the major and minor ones.
                InstantiateStartScalePoint(numberInc, scaleLine, scaleLineNormalisedPos);
            }
            // Add end point prefab if the prefab has been assigned in the inspector
            else if (endScalePointPrefab != null && i == pointCount)
            {
                InstantiateEndScalePoint(numberInc, scaleLine, scaleLineNormalisedPos);
            }
            // Add major point if applicable
            else if (majorScalePointPrefab != null && Mathf.Approximately(numberInc % majorPointIncrement, 0))
            {
                // Mathf.Approximately allows for float error in the remainder. For example, a
                // minor increment of 2.5 with a major of 10 makes offsets 0, 10 and 20 major.
                InstantiateMajorScalePoint(numberInc, scaleLine, scaleLineNormalisedPos);
            }
            // Else add smaller point
            else if (minorScalePointPrefab != null)
            {
                // When no prefab fits a step, no point is created for it, and the list then holds
                // fewer entries.
                InstantiateMinorScalePoint(numberInc, scaleLine, scaleLineNormalisedPos);
            }
        }
    }

    // NOTE: normalised to world x coord
    public void SetActiveScalePoint(float normalisedPosition)
    {
        // Nothing has been built yet, so there is nothing to highlight.
        if (scalePointInstances.Count < 1)
        {
            return;
        }
        
        if (previousActivePointIndex != -1)
        {
            scalePointInstances[previousActivePointIndex].SetActivePoint(false);
        }
        
        // Only x coordinates are used, so the highlight widths below are measured along world x.
        float scalePointValuesWorldXMax = scalePointInstances[scalePointInstances.Count - 1].transform.position.x;
        float scalePointValuesWorldXMin = scalePointInstances[0].transform.position.x;
        
        float scalePointWorldRange = scalePointValuesWorldXMax - scalePointValuesWorldXMin;
        
        int scalePointCount = scalePointInstances.Count;
        
        // Point i is taken to sit at i / (count - 1). For example, 21 points are 0.05 apart.
        float normalisedWidth = 1f / (scalePointCount - 1);
        float pointNormalisedPosition = 0f;
        
        // check highlighted point
        for (int i = 0; i < scalePointCount; i++)
        {
            if (i == 0)
            {
                pointNormalisedPosition = 0;
            }
            else
            {
                pointNormalisedPosition += normalisedWidth;
            }
            
            float pointHighlightWidth = Mathf.Abs(scalePointInstances[i].highlightRangeMax.localPosition.x - scalePointInstances[i].highlightRangeMin.localPosition.x);
            // Half the highlight width is converted to normalised units. A width of 0.5 over a
            // world range of 10 gives 0.025 on each side of the point.
            float pointNormalisedWidth = (pointHighlightWidth * 0.5f) / scalePointWorldRange;
            
            // The range is half-open. Because of the break, the first matching point wins when
            // neighbouring ranges overlap.
            if (normalisedPosition >= pointNormalisedPosition - pointNormalisedWidth &&
                normalisedPosition < pointNormalisedPosition + pointNormalisedWidth)
            {
                scalePointInstances[i].SetActivePoint(true);
                
                previousActivePointIndex = i;
                
                break;
            }
            else
            {
                // Points before the match are turned off here. Points after it stay as they were,
                // and the previous highlight was already cleared above.
                scalePointInstances[i].SetActivePoint(false);
            }
        }
    }

    protected virtual ScalePoint InstantiateMajorScalePoint(float numberInc, Vector3 scaleLine, float lineNormalisedPos)
    {
        ScalePoint majorPoint = InstantiateScalePointPrefab(majorScalePointPrefab, numberInc, scaleLine, lineNormalisedPos);
        // For example, minNumber 5 with an offset of 10 gives the label "15".
        majorPoint.SetText((numberInc + minNumber).ToString());
        
        return majorPoint;
    }

    protected virtual ScalePoint InstantiateMinorScalePoint(float numberInc, Vector3 scaleLine, float lineNormalisedPos)
    {
        // Minor points get no label.
        return InstantiateScalePointPrefab(minorScalePointPrefab, numberInc, scaleLine, lineNormalisedPos);
    }

    protected virtual ScalePoint InstantiateStartScalePoint(float numberInc, Vector3 scaleLine, float lineNormalisedPos)
    {
        ScalePoint startPoint = InstantiateScalePointPrefab(startScalePointPrefab, numberInc, scaleLine, lineNormalisedPos);
        startPoint.SetText((numberInc + minNumber).ToString());
        
        return startPoint;
    }
    
    protected virtual ScalePoint InstantiateEndScalePoint(float numberInc, Vector3 scaleLine, float lineNormalisedPos)
    {
        ScalePoint endPoint = InstantiateScalePointPrefab(endScalePointPrefab, numberInc, scaleLine, lineNormalisedPos);
        endPoint.SetText((numberInc + minNumber).ToString());
        
        return endPoint;
    }

    private ScalePoint InstantiateScalePointPrefab(ScalePoint scalePointPrefab, float numberInc, Vector3 scaleLine, float lineNormalisedPos)
    {
        ScalePoint scPoint = Instantiate(scalePointPrefab) as ScalePoint;
        scPoint.gameObject.transform.SetParent(this.transform);

        // Keeps the new point on this display's layer, so the same cameras render it.
        Utility.SetLayerRecursive(scPoint.gameObject, gameObject.layer);
        
        // For example, a factor of 0.5 places the point midway between the two end transforms.
        scPoint.transform.position = minPointTransform.position + (scaleLine * lineNormalisedPos);
        
        // Points are added in the order they are created, which SetActiveScalePoint relies on for
        // the first and last x and for the index positions.
        scalePointInstances.Add(scPoint);

        return scPoint;
    }

    private void ClearScalePointGameObjects()
    {
        for (int i = 0; i < scalePointInstances.Count; i++)
        {
            // Points destroyed elsewhere compare equal to null in Unity and are skipped.
            if (scalePointInstances[i] != null)
            {
                Destroy(scalePointInstances[i].gameObject);
            }
        }
        
        scalePointInstances.Clear();
        // Old indices no longer point at live objects once the list is cleared.
        previousActivePointIndex = -1;
    }
}
