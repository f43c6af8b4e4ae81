using System;

namespace Connect.Utilities
{
    /// <summary>One lazily created instance of T, built through its (private) parameterless constructor.</summary>
    public class Singleton<T> where T : class
    {
        /// <summary>
        /// The true argument allows a private constructor, and Lazy builds the instance once even
        /// under concurrent first access.
        /// </summary>
        private static readonly Lazy<T> instance =
            new Lazy<T>(() => (T) Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return instance.Value; }
        }
    }
}
