// Stand-in for the Unity engine: Canvas and RectTransform, kept simple: a UI element's screen rectangle is its
// object's world position (x, y in screen pixels) ± its size / 2 × lossyScale, as on a Screen Space Overlay canvas.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>
    /// Here a RectTransform is a component beside the object's Transform (the core gives every object a plain
    /// Transform): it holds a size and pivot (Unity's defaults); positions are those of gameObject.transform.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100f, 100f);
        Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        Transform Placement
        {
            get { return gameObject.transform; }
        }

        /// <summary>The rectangle on screen, in pixels with a bottom-left origin.</summary>
        internal Rect ScreenRect()
        {
            Transform t = Placement;
            Vector3 p = t.position;
            Vector3 s = t.lossyScale;
            float w = size.x * Mathf.Abs(s.x), h = size.y * Mathf.Abs(s.y);
            return new Rect(p.x - pivotPoint.x * w, p.y - pivotPoint.y * h, w, h);
        }
    }
}
