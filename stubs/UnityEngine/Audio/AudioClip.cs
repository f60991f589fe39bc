// Stand-in for the Unity engine: AudioClip, a silent clip of a given length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int sampleCount;
        int channelCount = 1;
        int sampleRate = 44100;

        // A placeholder (as Resources.Load makes for missing art) is empty: length 0.
        public AudioClip()
        {
        }

        public float length
        {
            get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; }
        }

        public int samples
        {
            get { return sampleCount; }
        }

        public int frequency
        {
            get { return sampleRate; }
        }

        public int channels
        {
            get { return channelCount; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = Mathf.Max(0, lengthSamples);
            clip.channelCount = channels;
            clip.sampleRate = frequency;
            return clip;
        }
    }
}
