// Stand-in for the Unity engine: the legacy Animation component, playing its clips for their length.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationState
    {
        internal bool playing;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; }

        public AnimationClip clip { get; }

        public float length
        {
            get { return clip.length; }
        }

        public float time { get; set; }

        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField] List<string> clipNames = new List<string>();
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();

        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        // No clip assets exist: a name never added is a one-second placeholder clip, made once.
        public AnimationClip GetClip(string name)
        {
            return State(name).clip;
        }

        public AnimationState this[string name]
        {
            // An unknown name gets a new state with a placeholder clip here, whereas Unity's
            // indexer gives null.
            get { return State(name); }
        }

        public bool isPlaying
        {
            get { return states.Values.Any(s => s.playing); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state;
            return name != null && states.TryGetValue(name, out state) && state.playing;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // Stops the other clips; one already playing goes on without rewinding, as in Unity.
        public bool Play(string animation)
        {
            if (animation == null)
            {
                return false;
            }
            // Any non-null name plays, since a missing clip is made on demand; Unity's Play
            // returns false when no clip by that name exists.
            AnimationState state = State(animation);
            foreach (AnimationState other in states.Values)
            {
                if (other != state)
                {
                    Rewind(other);
                }
            }
            state.playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in states.Values)
            {
                Rewind(state);
            }
        }

        AnimationState State(string name)
        {
            AnimationState state;
            if (states.TryGetValue(name, out state))
            {
                return state;
            }
            int index = clipNames.LastIndexOf(name);
            AnimationClip found = index >= 0 ? clips[index] : (clip != null && clip.name == name ? clip : null);
            if (found == null)
            {
                found = new AnimationClip();
                found.name = name;
            }
            state = new AnimationState(name, found);
            states[name] = state;
            return state;
        }

        static void Rewind(AnimationState state)
        {
            state.playing = false;
            state.time = 0f;
        }

        // Scaled time; a disabled Animation holds its clips where they are.
        internal override void EngineFrame()
        {
            if (!enabled)
            {
                return;
            }
            foreach (AnimationState state in states.Values)
            {
                if (!state.playing)
                {
                    continue;
                }
                state.time += Time.deltaTime * state.speed;
                // Every clip stops and rewinds at its length whatever its wrap mode, whereas Unity
                // repeats a clip set to loop.
                if (state.time >= state.length)
                {
                    Rewind(state);
                }
            }
        }
    }
}
