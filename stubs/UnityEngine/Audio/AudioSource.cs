// Stand-in for the Unity engine: AudioSource, playing silent clips in real time for their length.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public class AudioSource : Behaviour
    {
        AudioClip audioClip;
        float sourceVolume = 1f;
        float sourcePitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        /// <summary>
        /// These three are only stored: no spatial, Doppler or rolloff processing happens here,
        /// unlike Unity.
        /// </summary>
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] double position;
        [NonSerialized] readonly List<double> oneShots = new List<double>();

        public AudioClip clip
        {
            get { return audioClip; }
            set
            {
                if (ReferenceEquals(audioClip, value))
                {
                    return;
                }
                // A new clip stops the old one, as in Unity.
                playing = false;
                paused = false;
                position = 0;
                audioClip = value;
            }
        }

        public float volume
        {
            get { return sourceVolume; }
            set { sourceVolume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return sourcePitch; }
            set { sourcePitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public float time
        {
            get
            {
                Sync();
                return (float)position;
            }
            set
            {
                if (audioClip != null)
                {
                    position = Mathf.Clamp(value, 0f, audioClip.length);
                }
            }
        }

        // True while the clip or a one-shot plays; false while paused.
        public bool isPlaying
        {
            get
            {
                Sync();
                return !paused && (playing || oneShots.Count > 0);
            }
        }

        public void Play()
        {
            if (!CanPlay())
            {
                return;
            }
            if (audioClip == null)
            {
                return;
            }
            // Playing restarts from the beginning; paused resumes; stopped starts from a set time.
            if ((playing && !paused) || position >= audioClip.length)
            {
                position = 0;
            }
            playing = true;
            paused = false;
            Report(audioClip, sourceVolume);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay())
            {
                return;
            }
            oneShots.Add(clip.length);
            Report(clip, sourceVolume * volumeScale);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0;
            oneShots.Clear();
        }

        public void Pause()
        {
            if (playing || oneShots.Count > 0)
            {
                paused = true;
            }
        }

        public void UnPause()
        {
            paused = false;
        }

        internal override void EngineAwake()
        {
            if (playOnAwake && audioClip != null && enabled)
            {
                Play();
            }
        }

        internal override void EngineFrame()
        {
            Sync();
            if (paused || AudioListener.pause || (!playing && oneShots.Count == 0))
            {
                return;
            }
            // Pitch only changes how fast the silent playback position moves; the stub produces no
            // sound.
            double step = (double)Time.unscaledDeltaTime * sourcePitch;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= step;
                if (oneShots[i] <= 0)
                {
                    oneShots.RemoveAt(i);
                }
            }
            if (!playing)
            {
                return;
            }
            double length = audioClip != null ? audioClip.length : 0;
            position += step;
            if (position >= length)
            {
                if (loop)
                {
                    position = length > 0 ? position % length : 0;
                }
                else
                {
                    Stop();
                }
            }
        }

        bool CanPlay()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        // A disabled or deactivated source stops, as in Unity.
        void Sync()
        {
            if ((playing || oneShots.Count > 0) && !isActiveAndEnabled)
            {
                Stop();
            }
        }

        void Report(AudioClip played, float v)
        {
            // Instead of producing sound, each Play or PlayOneShot writes the object's name, the
            // clip's name and the effective volume to standard output.
            Console.WriteLine("[audio] " + gameObject.name + ": " + played.name + " (volume " + v.ToString("0.##", CultureInfo.InvariantCulture) + ")");
        }
    }
}
