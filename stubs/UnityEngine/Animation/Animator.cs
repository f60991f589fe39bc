// Stand-in for the Unity engine: Animator, storing its parameters and playing one-second placeholder states.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly bool playing;
        readonly float time;

        internal AnimatorStateInfo(bool playing, float normalizedTime)
        {
            this.playing = playing;
            time = normalizedTime;
        }

        // No controller assets exist: a playing placeholder state answers to every name.
        public bool IsName(string name)
        {
            return playing;
        }

        public float normalizedTime
        {
            get { return time; }
        }

        public bool loop
        {
            get { return false; }
        }
    }

    public class Animator : Behaviour
    {
        const float StateLength = 1f;
        static readonly uint[] crcTable = BuildCrcTable();

        float playbackSpeed = 1f;

        [NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] bool statePlaying;
        [NonSerialized] float stateTime;
        [NonSerialized] int lastFrame;
        [NonSerialized] int stateFrame;

        public float speed
        {
            get { return playbackSpeed; }
            set { playbackSpeed = value; }
        }

        public int layerCount
        {
            get { return 1; }
        }

        public string GetLayerName(int layerIndex)
        {
            return layerIndex == 0 ? "Base Layer" : "";
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return unchecked((int)~crc);
        }

        static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        #region Parameters

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            bool old;
            if (!bools.TryGetValue(id, out old) || old != value)
            {
                bools[id] = value;
                // Any changed parameter restarts the one placeholder state at 0, whereas Unity
                // moves between states only through the controller's transitions.
                StartState(0f);
            }
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return triggers.Contains(id) || (bools.TryGetValue(id, out value) && value);
        }

        public void SetFloat(int id, float value)
        {
            float old;
            if (!floats.TryGetValue(id, out old) || old != value)
            {
                floats[id] = value;
                StartState(0f);
            }
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            int old;
            if (!ints.TryGetValue(id, out old) || old != value)
            {
                ints[id] = value;
                StartState(0f);
            }
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return ints.TryGetValue(id, out value) ? value : 0;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            triggers.Add(id);
            StartState(0f);
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            triggers.Remove(id);
        }

        #endregion

        #region States

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The state name and layer are ignored: any call restarts the one placeholder state,
            // at the given normalized time, or at 0 when that time is infinite or NaN.
            StartState(float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!statePlaying || !gameObject.activeInHierarchy)
            {
                return new AnimatorStateInfo(false, 0f);
            }
            return new AnimatorStateInfo(true, stateTime);
        }

        public bool IsInTransition(int layerIndex)
        {
            // Always false here, since this stub has no controller and so no transitions.
            return false;
        }

        void StartState(float normalizedTime)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            stateFrame = Time.frameCount;
            statePlaying = true;
            stateTime = normalizedTime;
        }

        // The state ends on the frame after the one where normalizedTime first reaches 1, so that frame reports
        // normalizedTime >= 1 with IsName still true (a 1 s state at 0.1 s frames: 10 frames from 0.1 to 1.0).
        internal override void EngineFrame()
        {
            if (lastFrame != 0 && lastFrame < Time.frameCount - 1 && stateFrame <= lastFrame)
            {
                // The object was inactive since the state began: it was reset, as Unity does.
                statePlaying = false;
            }
            lastFrame = Time.frameCount;
            // Pending triggers are dropped every frame here, whereas Unity keeps a trigger set
            // until a transition consumes it or ResetTrigger clears it.
            triggers.Clear();
            if (!enabled || !statePlaying)
            {
                return;
            }
            if (stateTime >= 1f)
            {
                statePlaying = false;
                stateTime = 0f;
                return;
            }
            stateTime += Time.deltaTime * playbackSpeed / StateLength;
        }

        #endregion
    }
}
