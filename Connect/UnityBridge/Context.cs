/*
 * Holds process-wide state: an assignable build configuration and an editor flag cached once.
 */
using UnityEngine;

namespace Connect.UnityBridge
{
    public static class Context
    {
        /// <summary>
        /// Null until something assigns it.
        /// </summary>
        public static BuildConfiguration BuildConfiguration;

        public static readonly bool IsEditor;

        static Context()
        {
            IsEditor = Application.isEditor;
        }
    }
}
