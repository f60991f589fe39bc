// Stand-in for the Unity engine: UnityEvent and UnityAction (UnityEngine.Events).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A listener set in the inspector: a target object and a method name. Instantiate copies it and points
    /// a target inside the copied hierarchy at the copy, as Unity does.
    /// </summary>
    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string methodName;
        [NonSerialized] MethodInfo method;

        internal void Invoke(object[] args)
        {
            if (target == null || string.IsNullOrEmpty(methodName))
            {
                return;
            }
            if (method == null || !method.DeclaringType.IsInstanceOfType(target))
            {
                method = Find(target.GetType(), methodName, args);
            }
            if (method == null)
            {
                Debug.LogError("Method " + methodName + " not found on " + target.GetType().Name);
                return;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        static MethodInfo Find(Type type, string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == args.Length && (ps.Length == 0 || args[0] == null || ps[0].ParameterType.IsInstanceOfType(args[0])))
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> runtimeCalls = new List<Delegate>();

        internal void AddRuntime(Delegate call)
        {
            if (call != null)
            {
                Runtime.Add(call);
            }
        }

        internal void RemoveRuntime(Delegate call)
        {
            Runtime.RemoveAll(d => d.Equals(call));
        }

        internal void AddPersistent(Delegate call)
        {
            Object target = call == null ? null : call.Target as Object;
            if (ReferenceEquals(target, null))
            {
                throw new ArgumentException("A persistent listener's target must be a UnityEngine.Object (a method of a component or asset).");
            }
            persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name });
        }

        List<Delegate> Runtime
        {
            get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); }
        }

        public int GetPersistentEventCount()
        {
            return persistentCalls.Count;
        }

        /// <summary>Removes the listeners added from code; inspector (persistent) listeners stay, as in Unity.</summary>
        public void RemoveAllListeners()
        {
            Runtime.Clear();
        }

        /// <summary>Persistent listeners first, then those added from code, over a snapshot taken at the call.</summary>
        protected void InvokeCalls(object[] args, Action<Delegate> runtimeInvoke)
        {
            foreach (PersistentCall p in persistentCalls.ToArray())
            {
                p.Invoke(args);
            }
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

        public void RemoveListener(UnityAction call)
        {
            RemoveRuntime(call);
        }

        /// <summary>Host side: wires a listener as the inspector would (kept by Instantiate); call.Target must be a UnityEngine.Object.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            AddPersistent(call);
        }

        public void Invoke()
        {
            InvokeCalls(new object[0], d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddRuntime(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveRuntime(call);
        }

        /// <summary>Host side: wires a listener as the inspector would (kept by Instantiate); call.Target must be a UnityEngine.Object.</summary>
        public void AddPersistentListener(UnityAction<T0> call)
        {
            AddPersistent(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
