// Stand-in for the Unity engine: UI components (UnityEngine.UI). They hold what is set (nothing is drawn); the
// GraphicRaycaster finds the graphics under a screen point from their RectTransforms.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public bool raycastTarget { get; set; } = true;

        /// <summary>The RectTransform on this object (see RectTransform: a component beside the Transform here).</summary>
        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        /// <summary>The nearest enabled Canvas on this object or a parent.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = gameObject.transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }
    }

    public class Image : MaskableGraphic
    {
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Adds a result for each active, enabled raycast-target Graphic of this object's Canvas whose screen
        /// rectangle contains the event position; topmost (latest in hierarchy order) first.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || eventData == null || resultAppendList == null)
            {
                return;
            }
            List<Graphic> ordered = new List<Graphic>();
            Collect(canvas.gameObject.transform, ordered);
            Vector2 point = eventData.position;
            List<(Graphic graphic, int depth)> hits = new List<(Graphic, int)>();
            for (int i = 0; i < ordered.Count; i++)
            {
                Graphic g = ordered[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.canvas != canvas)
                {
                    continue;
                }
                RectTransform rt = g.rectTransform;
                if (rt != null && rt.ScreenRect().Contains(point))
                {
                    hits.Add((g, i));
                }
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var hit in hits)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.graphic.gameObject,
                    module = this,
                    distance = 0f,
                    index = resultAppendList.Count,
                    depth = hit.depth,
                    sortingOrder = canvas.sortingOrder,
                    screenPosition = point
                });
            }
        }

        static void Collect(Transform t, List<Graphic> into)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            into.AddRange(t.GetComponents<Graphic>());
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), into);
            }
        }
    }
}
