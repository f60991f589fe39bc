// Stand-in for the Unity engine: TextMesh, GUIText and Font, holding what is set on them (nothing is drawn).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public class Font : Object
    {
        public Font()
        {
        }
    }

    public sealed class TextMesh : Component
    {
        string content = "";

        public string text
        {
            get { return content; }
            // The text is only stored. Unity's TextMesh also builds its mesh from the text, while
            // here nothing is generated.
            set { content = value; }
        }

        public Color color { get; set; } = Color.white;
    }

    public sealed class GUIText : Behaviour
    {
        string content = "";

        public string text
        {
            get { return content; }
            set { content = value; }
        }

        public Color color { get; set; } = Color.white;
        public Vector2 pixelOffset { get; set; }
        public bool richText { get; set; } = true;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Font font { get; set; }
    }
}
