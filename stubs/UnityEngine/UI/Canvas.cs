// Stand-in for the Unity engine: Canvas and RectTransform, kept simple: a UI element's screen rectangle is its
// object's world position (x, y in screen pixels) ± sizeDelta / 2 × lossyScale, as on a Screen Space Overlay canvas.
using System;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases()
        {
        }
    }

    /// <summary>
    /// Here a RectTransform is a component beside the object's Transform (the core gives every object a plain
    /// Transform): it holds sizeDelta and pivot; positions are those of gameObject.transform.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100f, 100f);
        Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        Transform Placement
        {
            get { return gameObject.transform; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        public Vector2 pivot
        {
            get { return pivotPoint; }
            set { pivotPoint = value; }
        }

        /// <summary>The local position's x and y (anchors at the parent's centre).</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = Placement.localPosition;
                return new Vector2(p.x, p.y);
            }
            set
            {
                Vector3 p = Placement.localPosition;
                Placement.localPosition = new Vector3(value.x, value.y, p.z);
            }
        }

        public Rect rect
        {
            get { return new Rect(-pivotPoint.x * size.x, -pivotPoint.y * size.y, size.x, size.y); }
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
