// Stand-in for the Unity engine: AudioListener, with the global volume and pause.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static float globalVolume = 1f;

        public static float volume
        {
            get { return globalVolume; }
            set { globalVolume = Mathf.Clamp01(value); }
        }

        // While true, no AudioSource advances.
        public static bool pause { get; set; }

        internal static void Reset()
        {
            globalVolume = 1f;
            pause = false;
        }
    }
}
