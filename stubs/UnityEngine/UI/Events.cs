// Stand-in for the Unity engine: UnityEvent and UnityAction (UnityEngine.Events).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> runtimeCalls = new List<Delegate>();

        internal void AddRuntime(Delegate call)
        {
            if (call != null)
            {
                Runtime.Add(call);
            }
        }

        List<Delegate> Runtime
        {
            get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); }
        }

        /// <summary>The listeners added from code, over a snapshot taken at the call.</summary>
        protected void InvokeCalls(Action<Delegate> runtimeInvoke)
        {
            foreach (Delegate d in Runtime.ToArray())
            {
                runtimeInvoke(d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddRuntime(call);
        }

        public void Invoke()
        {
            // Only listeners added with AddListener are called. Unity would also call the
            // persistent listeners set in the inspector, which this stub does not hold.
            InvokeCalls(d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddRuntime(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
