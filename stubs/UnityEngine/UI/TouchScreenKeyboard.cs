// Stand-in for the Unity engine: TouchScreenKeyboard, the phone's on-screen keyboard. It holds what is set; the
// host's part types or submits through the keyboard last opened.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7,
        NintendoNetworkAccount = 8,
        Social = 9,
        Search = 10
    }

    public class TouchScreenKeyboard
    {
        bool isActive;

        TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType)
        {
            this.text = text;
            type = keyboardType;
            isActive = true;
        }

        /// <summary>Host side: the keyboard the game opened last (null before any).</summary>
        public static TouchScreenKeyboard lastOpened { get; private set; }

        public static bool hideInput { get; set; }

        internal static void Reset()
        {
            lastOpened = null;
            hideInput = false;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            lastOpened = new TouchScreenKeyboard(text, keyboardType);
            return lastOpened;
        }

        public string text { get; set; }
        public TouchScreenKeyboardType type { get; private set; }
        public bool done { get; private set; }
        public bool wasCanceled { get; private set; }

        public bool active
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>Host side: the user presses Done with this text; the keyboard closes.</summary>
        public void Submit(string typed)
        {
            text = typed;
            done = true;
            isActive = false;
        }
    }
}
