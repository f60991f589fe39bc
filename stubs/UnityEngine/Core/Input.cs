// Stand-in for the Unity engine: Input. The host's part sets touches, the mouse and keys for the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static List<Touch> nextTouches = new List<Touch>();
        static Touch[] current = new Touch[0];
        static Vector3 nextMouse, mouse;
        static bool nextMouseHeld, mouseHeld, mouseWasHeld;

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static int touchCount
        {
            get { return current.Length; }
        }

        public static Touch[] touches
        {
            get { return current.ToArray(); }
        }

        public static Touch GetTouch(int index)
        {
            return current[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>
        /// Only button 0 can ever be reported here; Unity also tracks the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseHeld && !mouseWasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !mouseHeld && mouseWasHeld;
        }

        #region The host's part

        /// <summary>Presses a key for the next frame: GetKeyDown is true then.</summary>
        public static void PressKey(KeyCode key)
        {
            nextDown.Add(key);
        }

        /// <summary>Touches seen in the next frame only.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            nextTouches = touches.ToList();
        }

        /// <summary>The mouse position and whether button 0 is held, from the next frame on.</summary>
        public static void SetMouse(Vector3 position, bool buttonHeld)
        {
            nextMouse = position;
            nextMouseHeld = buttonHeld;
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(nextDown);
            nextDown.Clear();
            current = nextTouches.ToArray();
            nextTouches.Clear();
            mouseWasHeld = mouseHeld;
            mouseHeld = nextMouseHeld;
            mouse = nextMouse;
        }

        internal static void EndFrame()
        {
        }

        internal static void Reset()
        {
            nextDown.Clear();
            down.Clear();
            nextTouches.Clear();
            current = new Touch[0];
            nextMouse = mouse = Vector3.zero;
            nextMouseHeld = mouseHeld = mouseWasHeld = false;
            multiTouchEnabled = true;
        }

        #endregion
    }
}
