/*
 * Runtime assertion helpers. Each check tests a condition and, on failure, calls Throw. Throw
 * walks the current stack past every frame of a class named Assert and reports the first outside
 * frame's file and line in an InvalidOperationException. Overloads that take a read-only reactive
 * property test only its current Value at the moment of the call; they do not subscribe.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UniRx;

namespace Connect.Utilities.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// Every path out of this method is a throw, so callers need no code after calling it.
        /// StackTrace(true) asks for file and line data, which can still come back null or zero
        /// when symbols are missing.
        /// </summary>
        public static void Throw()
        {
            // [0] = this method
            // [1] = the assertion method that called this method (IsTrue, IsNull, IsEqual, etc)
            // [2] = the method using the assert
            // [...]
            var stackTrace = new StackTrace(true).GetFrames();

            // GetFrames can return null, so fall back to a message that has no location.
            if (stackTrace == null)
            {
                throw new InvalidOperationException("Assertion failed");
            }
            // First get rid of all the assertion calls above the caller of this method
            var topFrame = stackTrace.SkipWhile(
                f => f.GetMethod().ReflectedType.Name == "Assert").Select(
                    f => string.Format("{0}: {1}", f.GetFileName(), f.GetFileLineNumber())).First();

            // The skip matches the simple type name, so frames from any class called Assert, in
            // any namespace, are dropped too. The first remaining frame is the code that made the
            // assertion.
            throw new InvalidOperationException(string.Format("Assertion failed at ${0}", topFrame));
        }

        /// <summary>
        /// Same check as IsTrue, kept as a readable alias.
        /// </summary>
        public static void That(bool condition)
        {
            IsTrue(condition);
        }

        public static void IsTrue(bool condition)
        {
            if (!condition)
                Throw();
        }

        /// <summary>
        /// Reads prop.Value once; later changes to the property are not checked.
        /// </summary>
        public static void IsTrue(IReadOnlyReactiveProperty<bool> prop)
        {
            IsTrue(prop.Value);
        }

        public static void IsFalse(bool condition)
        {
            if (condition)
                Throw();
        }

        public static void IsFalse(IReadOnlyReactiveProperty<bool> prop)
        {
            IsFalse(prop.Value);
        }

        /// <summary>
        /// Takes object, so a value-type argument is boxed and is never equal to null.
        /// </summary>
        public static void IsNull(object obj)
        {
            if (obj != null)
                Throw();
        }

        public static void IsNull<T>(IReadOnlyReactiveProperty<T> prop)
        {
            IsNull(prop.Value);
        }

        /// <summary>
        /// The class constraint keeps value types out of this overload.
        /// </summary>
        public static void IsNotNull<T>(T obj)
            where T : class
        {
            if (obj == null)
                Throw();
        }

        public static void IsNotNull<T>(IReadOnlyReactiveProperty<T> prop)
        {
            // The cast to object lets an unconstrained T meet the class constraint of the overload
            // above. A value-type T boxes to a non-null object and always passes.
            IsNotNull((object)prop.Value);
        }

        /// <summary>
        /// Only the exact empty string passes; null is not equal to "" and so fails.
        /// </summary>
        public static void IsEmpty(string s)
        {
            if (s != "")
                Throw();
        }

        public static void IsEmpty(IReadOnlyReactiveProperty<string> prop)
        {
            IsEmpty(prop.Value);
        }

        /// <summary>
        /// Fails on null as well as on the empty string.
        /// </summary>
        public static void IsNotNullOrEmpty(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Throw();
            }
        }

        public static void IsNotNullOrEmpty(IReadOnlyReactiveProperty<string> text)
        {
            IsNotNullOrEmpty(text.Value);
        }

        /// <summary>
        /// Uses EqualityComparer&lt;T&gt;.Default, so IEquatable&lt;T&gt; is used when T implements
        /// it, and two nulls count as equal. Example: IsEqual(2, 2) passes, while IsEqual("a",
        /// null) throws.
        /// </summary>
        public static void IsEqual<T>(T a, T b)
        {
            if (!EqualityComparer<T>.Default.Equals(a, b))
            {
                Throw();
            }
        }

        public static void IsNotEqual<T>(T a, T b)
        {
            if (EqualityComparer<T>.Default.Equals(a, b))
            {
                Throw();
            }
        }
    }
}
