// Stand-in for the Unity engine: AudioListener, with the global pause.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        // While true, no AudioSource advances.
        public static bool pause { get; set; }

        internal static void Reset()
        {
            pause = false;
        }
    }
}
