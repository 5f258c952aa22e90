// Stand-in for Unity's assertion library (UnityEngine.Assertions): a failed check throws AssertionException, as with raiseExceptions on.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static bool raiseExceptions = true;

        static void Fail(string message, string userMessage)
        {
            if (raiseExceptions) throw new AssertionException(message, userMessage);
            // With raiseExceptions off, this stub logs through Debug.LogError, while Unity logs an
            // assertion entry with Debug.LogAssertion.
            Debug.LogError(userMessage == null ? message : message + "\n" + userMessage);
        }

        /// <summary>
        /// These checks always run here, but Unity marks them Conditional on UNITY_ASSERTIONS, so
        /// there the calls vanish where that symbol is undefined.
        /// </summary>
        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }

        public static void IsNull(object value) { IsNull(value, null); }
        public static void IsNull(object value, string message) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value) { IsNotNull(value, null); }
        public static void IsNotNull(object value, string message) { if (IsNullValue(value)) Fail("Value was Null", message); }

        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
        }

        static bool IsNullValue(object value)
        {
            var o = value as Object;
            if (o is Object) return o == null;
            return value == null;
        }
    }
}
