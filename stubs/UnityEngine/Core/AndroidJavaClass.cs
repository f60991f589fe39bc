// Stand-in for the Unity engine: the phone's Java side. Each static call is recorded in StandIn.Engine.JavaCalls
// and answered with what the host's part set in StandIn.Engine.JavaReturns, else the default of its type.
using System;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            StandIn.Engine.JavaCalls.Add((className, methodName, args));
            Console.WriteLine("[phone] " + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            object value;
            if (StandIn.Engine.JavaReturns.TryGetValue(methodName, out value))
            {
                return (T)value;
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }
}
