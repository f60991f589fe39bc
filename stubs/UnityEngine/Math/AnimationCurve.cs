// Stand-in for the Unity engine: AnimationCurve and its Keyframe, a curve of keys evaluated as cubic Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    // Outside the keys' time range the curve holds the first or last key's value (Unity's default wrap).
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => Keys().ToArray();
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                // Stable sort by time.
                Keyframe[] sorted = m_Keys.ToArray();
                int[] order = new int[sorted.Length];
                for (int i = 0; i < order.Length; i++)
                {
                    order[i] = i;
                }
                Array.Sort(order, (a, b) => sorted[a].time != sorted[b].time ? sorted[a].time.CompareTo(sorted[b].time) : a.CompareTo(b));
                for (int i = 0; i < order.Length; i++)
                {
                    m_Keys[i] = sorted[order[i]];
                }
            }
        }

        public int length => Keys().Count;

        public Keyframe this[int index] => Keys()[index];

        public float Evaluate(float time)
        {
            List<Keyframe> list = Keys();
            int n = list.Count;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= list[0].time)
            {
                return list[0].value;
            }
            if (time >= list[n - 1].time)
            {
                return list[n - 1].value;
            }
            int i = 0;
            while (i < n - 2 && time >= list[i + 1].time)
            {
                i++;
            }
            Keyframe a = list[i];
            Keyframe b = list[i + 1];
            double dt = (double)b.time - a.time;
            if (dt <= 0.0 || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            double s = (time - a.time) / dt;
            double s2 = s * s, s3 = s2 * s;
            double h00 = 2.0 * s3 - 3.0 * s2 + 1.0;
            double h10 = s3 - 2.0 * s2 + s;
            double h01 = -2.0 * s3 + 3.0 * s2;
            double h11 = s3 - s2;
            return (float)(h00 * a.value + h10 * a.outTangent * dt + h01 * b.value + h11 * b.inTangent * dt);
        }

        private List<Keyframe> Keys()
        {
            if (m_Keys == null)
            {
                m_Keys = new List<Keyframe>();
            }
            return m_Keys;
        }
    }
}
