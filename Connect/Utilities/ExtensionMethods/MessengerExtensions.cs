using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Translation;
using UniRx;

namespace Connect.Utilities.ExtensionMethods
{
    public static class MessengerExtensions
    {
        /// <summary>
        /// "n seconds ago", "n minutes ago", the time of day for today, "yesterday", else the date; in local time.
        /// Times without a kind are taken as UTC, as the app stores them.
        /// </summary>
        public static string ToSmartTimeString(this DateTime @this)
        {
            var utc = @this.Kind == DateTimeKind.Local ? @this.ToUniversalTime() : DateTime.SpecifyKind(@this, DateTimeKind.Utc);
            var age = DateTime.UtcNow - utc;

            if (age < TimeSpan.FromMinutes(1))
                return Translator.tr("R.SecondsAgo", Math.Max(0, (int) age.TotalSeconds));
            if (age < TimeSpan.FromHours(1))
                return Translator.tr("R.MinutesAgo", (int) age.TotalMinutes);

            var local = utc.ToLocalTime();
            // Older times are compared by calendar day in local time against today's local date.
            if (local.Date == DateTime.Today)
                return local.ToString("t");
            if (local.Date == DateTime.Today.AddDays(-1))
                return Translator.tr("R.Yesterday");
            return local.ToString("d");
        }

        public static bool IsNullOrEmpty(this string @this)
        {
            return string.IsNullOrEmpty(@this);
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> @this) where T : class
        {
            return @this.Where(x => x != null);
        }
    }
}

namespace Connect.Utilities
{
    public static class MessengerCollectionExtensions
    {
        /// <summary>The items from the last to the first.</summary>
        public static IEnumerable<T> Reversed<T>(this Collections.Interfaces.IReadOnlyList<T> @this)
        {
            // Count is read once when iteration starts. Items are yielded lazily.
            for (var i = @this.Count - 1; i >= 0; i--)
                yield return @this[i];
        }
    }
}

namespace Connect.Utilities.ExtensionMethods.Reactive
{
    public static class MessengerReactiveExtensions
    {
        /// <summary>The seed, then the greatest value so far.</summary>
        public static IObservable<T> Max<T>(this IObservable<T> @this, T seed)
        {
            // The seed takes part in the running maximum, so no smaller value is emitted. Seed 5
            // and source 3, 7 give 5, 5, 7.
            return Observable.Return(seed).Concat(@this).Max();
        }
    }
}
