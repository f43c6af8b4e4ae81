using System;
using System.Globalization;

namespace Connect.Utilities.ExtensionMethods
{
    public static class SettingsExtensions
    {
        /// <summary>Reads a value that was stored as text: enums by name, everything else through Convert.</summary>
        public static T ConvertTo<T>(this string @this)
        {
            // Enum names are matched case-sensitively. Invariant culture reads "1.5" as 1.5 under
            // any locale.
            if (typeof(T).IsEnum)
                return (T) Enum.Parse(typeof(T), @this);
            return (T) Convert.ChangeType(@this, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
