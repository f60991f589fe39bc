// Stand-in for the Unity engine: finds and calls message methods (Awake, Update, SendMessage...) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            var key = (type, name, withArgument);
            MethodInfo found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            MethodInfo fallback = null;
            for (Type t = type; t != null && t.Assembly != typeof(UnityEngine.Object).Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if (count == (withArgument ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                    if (count <= 1 && fallback == null)
                    {
                        fallback = m;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? fallback;
            cache[key] = found;
            return found;
        }

        /// <summary>Calls the message; a returned IEnumerator runs as a coroutine. False when there is no such method.</summary>
        internal static bool Send(Component target, string name, object argument)
        {
            return Send(target, name, argument, argument != null);
        }

        internal static bool Send(Component target, string name, object argument, bool withArgument)
        {
            MethodInfo m = Find(target.GetType(), name, withArgument);
            if (m == null)
            {
                return false;
            }
            object result = Invoke(target, m, argument);
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            // Any message returning an IEnumerator starts a coroutine here, Update and Awake
            // included; Unity allows this only for some messages such as Start and reports an
            // error for a coroutine Update or Awake.
            if (routine != null && mb != null && !mb.destroyed)
            {
                Engine.StartCoroutine(mb, routine, null);
            }
            return true;
        }

        internal static object Call(Component target, string name, object argument, bool logMissing)
        {
            MethodInfo m = Find(target.GetType(), name, argument != null);
            if (m == null)
            {
                return null;
            }
            return Invoke(target, m, argument);
        }

        static object Invoke(Component target, MethodInfo m, object argument)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args[0] = argument ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null);
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
