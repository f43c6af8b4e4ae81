/*
 * Returns the caller's source file path from stack-trace debug info.
 */
using System.Diagnostics;

namespace Connect.Utilities {
    public static class PathUtils
    {
        public static string SourceFilePath()
            => new StackTrace(true).GetFrame(1).GetFileName();
    }
}
