/*
 * Resolves resource keys to text through one static provider and optionally fills format
 * placeholders. Every entry point ends in Translate, which asks Provider for the raw text and
 * passes it to FormatArgs. The reactive variants map the provider's SelectedLanguage, so text is
 * looked up again whenever the language changes.
 */
using System;
using Connect.Logging;
using UniRx;

namespace Connect.Translation
{
    public static class Translator
    {
        /// <summary>
        /// Every method dereferences this without a null check, so it must be assigned before the
        /// first call.
        /// </summary>
        public static ITranslationProvider Provider;

        // typesafe accessors. pass format-args if your translated text contains format chars
        // (or alternatively stringformat outside)
        public static string Translate(string resource, params object[] args)
        {
            return FormatArgs(Provider.Translate(resource), args);
        }

        public static string tr(this string resource, params object[] args)
        {
            return Translate(resource, args);
        }

        public static string tr(R resource, params object[] args)
        {
            // The key is the value's text with an "R." prefix, so the provider must store keys in
            // that form.
            return Translate($"R.{resource}", args);
        }

        public static IReadOnlyReactiveProperty<string> tr2(R resource, params object[] args)
        {
            // Since SelectedLanguage is a ReactiveProperty, subscribing yields the current
            // translation at once and another after each language change.
            return rtr($"R.{resource}", args).ToReactiveProperty();
        }

        public static IObservable<string> rtr(string resource, params object[] args)
        {
            return TranslateOnLanguageChange(resource, args);
        }

        public static IObservable<string> TranslateOnLanguageChange(string resource, params object[] args)
        {
            return Provider.SelectedLanguage.Select(_ => Translate(resource, args));
        }

        static string FormatArgs(string formatString, params object[] args)
        {
            if (args == null || args.Length == 0) return formatString; // skip anytime where no args are there
            try
            {
                // For example, "Hello {0}" with args [3] gives "Hello 3"; a placeholder beyond the
                // supplied args throws and lands in the catch.
                return string.Format(formatString, args);
            }
            catch (Exception e)
            {
                Log.Error(e.ToString(), formatString, args);
                return formatString;
            }
        }

        [Obsolete("deprecated, use Translate instead")]
        public static IReadOnlyReactiveProperty<string> TranslateToReactiveProperty(R resource, params object[] args)
        {
            // Evaluated once, so unlike tr2 this value does not follow later language changes.
            return new ReactiveProperty<string>(Translate($"R.{resource}", args));
        }
    }
}
