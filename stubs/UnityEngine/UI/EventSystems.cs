// Stand-in for the Unity engine: the UI event system (UnityEngine.EventSystems): EventSystem, pointer event data,
// raycast results and the raycaster base. Input is not dispatched to UI handlers; game code asks raycasters itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first active and enabled EventSystem, as Unity's first one enabled.</summary>
        public static EventSystem current
        {
            get { return System.Array.Find(FindObjectsOfType<EventSystem>(), e => e.enabled); }
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            eventSystemUsed = eventSystem;
        }

        internal EventSystem eventSystemUsed { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}
