// Stand-in for the Unity engine: Assert (UnityEngine.Assertions). Unity raises only in development builds; here a failure always raises.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        readonly string userMessage;

        public AssertionException(string message, string userMessage) : base(message)
        {
            this.userMessage = userMessage;
        }

        public override string Message
        {
            get { return userMessage != null ? userMessage + "\n" + base.Message : base.Message; }
        }
    }

    public static class Assert
    {
        static void Fail(string message, string userMessage)
        {
            throw new AssertionException("Assertion failed. " + message, userMessage);
        }

        public static void IsTrue(bool condition)
        {
            IsTrue(condition, null);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                Fail("Value was False", message);
            }
        }

        public static void IsFalse(bool condition)
        {
            IsFalse(condition, null);
        }

        public static void IsFalse(bool condition, string message)
        {
            if (condition)
            {
                Fail("Value was True", message);
            }
        }

        public static void IsNull<T>(T value) where T : class
        {
            IsNull(value, null);
        }

        public static void IsNull<T>(T value, string message) where T : class
        {
            if (!IsNullValue(value))
            {
                Fail("Value was not Null", message);
            }
        }

        public static void IsNotNull<T>(T value) where T : class
        {
            IsNotNull(value, null);
        }

        public static void IsNotNull<T>(T value, string message) where T : class
        {
            if (IsNullValue(value))
            {
                Fail("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual)
        {
            AreEqual(expected, actual, null);
        }

        public static void AreEqual<T>(T expected, T actual, string message)
        {
            bool equal = typeof(Object).IsAssignableFrom(typeof(T)) ? (Object)(object)expected == (Object)(object)actual : EqualityComparer<T>.Default.Equals(expected, actual);
            if (!equal)
            {
                Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
            }
        }

        static bool IsNullValue(object value)
        {
            Object o = value as Object;
            return ReferenceEquals(o, null) ? value == null : o == null;
        }
    }
}
