// Stand-in for the Unity engine: GUI, the immediate-mode GUI used from OnGUI. Nothing is drawn; the host's part
// gives a click with GUI.Click and the GUI.Button under it answers true once.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        static bool armed;
        static Vector2 clickPoint;
        static int armedFrame;
        static int boundFrame = -1;

        /// <summary>
        /// Host side: a click at a screen point (pixels, bottom-left origin, as Input and touches use). It is
        /// seen by the OnGUI pass of the next frame run by StandIn.Engine.Step: there GUI coordinates apply
        /// (top-left origin, y down), so the point becomes (x, Screen.height - y). The first GUI.Button whose
        /// rectangle contains it returns true and uses it; unused, it ends with that frame.
        /// </summary>
        public static void Click(Vector2 screenPoint)
        {
            armed = true;
            clickPoint = new Vector2(screenPoint.x, Screen.height - screenPoint.y);
            armedFrame = Time.frameCount;
            boundFrame = -1;
        }

        /// <summary>Host side: the click at a GUI point (top-left origin, y down).</summary>
        public static void ClickGUIPoint(Vector2 guiPoint)
        {
            Click(new Vector2(guiPoint.x, Screen.height - guiPoint.y));
        }

        static bool TakeClick(Rect position)
        {
            if (!armed)
            {
                return false;
            }
            int frame = Time.frameCount;
            if (frame < armedFrame || (boundFrame >= 0 && frame != boundFrame))
            {
                armed = false;
                return false;
            }
            if (boundFrame < 0)
            {
                if (frame == armedFrame)
                {
                    return false;
                }
                boundFrame = frame;
            }
            if (!position.Contains(clickPoint))
            {
                return false;
            }
            armed = false;
            return true;
        }

        public static bool Button(Rect position, string text)
        {
            return TakeClick(position);
        }
    }
}
