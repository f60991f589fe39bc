// Stand-in for the Unity engine: AudioClip, a silent clip of a given length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int sampleCount;
        int sampleRate = 44100;

        // A placeholder (as Resources.Load makes for missing art) is empty: length 0.
        public AudioClip()
        {
        }

        public float length
        {
            get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = Mathf.Max(0, lengthSamples);
            clip.sampleRate = frequency;
            return clip;
        }
    }
}
