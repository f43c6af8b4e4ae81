namespace Connect.Logging.Extensions
{
    /// <summary>
    /// Extension form of the Log calls, so a template string can log itself.
    /// </summary>
    public static class LogStringExtensions
    {
        /// <summary>Logs this message template verbosely, as Log.Verbose(template, args) does.</summary>
        public static void Verbose(this string @this, params object[] args)
        {
            Log.Verbose(@this, args);
        }
    }
}

namespace Connect.Utilities.Extensions
{
}
