// Stand-in for the Unity engine: Light, ParticleSystem and Gizmos. Lights and gizmos hold what is set on them;
// a particle system plays as a placeholder (no particles move).
using System;

namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Playing from Play until Stop; a system that does not loop also stops main.duration seconds
    /// (scaled time) after Play. New systems loop, with a duration of 5 s, as in Unity.</summary>
    public sealed class ParticleSystem : Component
    {
        float duration = 5f;
        bool looping = true;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;
        [NonSerialized] int emitted;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return playing && (looping || Time.time - startTime < duration); }
        }

        /// <summary>Particles emitted by Emit since the last Clear.</summary>
        public int particleCount
        {
            get { return emitted; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.isPlaying)
                {
                    ps.playing = true;
                    ps.startTime = Time.time;
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = false;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.emitted = 0;
            }
        }

        public void Emit(int count)
        {
            emitted += count;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
