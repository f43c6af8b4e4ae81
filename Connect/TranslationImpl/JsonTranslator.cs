/*
 * Serves translated strings from JSON translation assets. Each asset is flattened into a
 * dictionary whose keys are dotted paths. A lookup tries the selected language first, then
 * English, then returns the key itself. The constructor loads the en_US fallback once and
 * subscribes to SelectedLanguage, so every language change reloads the active dictionary and sets
 * the current thread's culture. Initialize builds the instance, installs it as the global
 * provider, and links it to the app settings: the phone locale can set the language, and each
 * chosen language reaches the translator and the server.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Connect.Actors;
using Connect.DependencyInjection;
using Connect.Logging;
using Connect.Settings;
using Connect.UnityBridge;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Newtonsoft.Json.Linq;
using UniRx;
using JObject = Newtonsoft.Json.Linq.JObject;
using JProperty = Newtonsoft.Json.Linq.JProperty;
using JToken = Newtonsoft.Json.Linq.JToken;
using JValue = Newtonsoft.Json.Linq.JValue;

#endregion

namespace Connect.TranslationImpl
{
    public class JsonTranslator: Translation.ITranslationProvider
    {
        /// <summary>
        /// Maps display names, the values SelectedLanguage holds, to asset folder names; its keys
        /// are also the supported languages and the filter for phone values.
        /// </summary>
        private static readonly Dictionary<string, string> Locales = new Dictionary<string, string>()
                                                    {
                                                        { "English", "en_US" },
                                                        { "Deutsch", "de_DE" },
                                                        { "Indonesia", "in_ID" }
                                                    };

        /// <summary>
        /// Culture names for the same display names; a name missing here falls back to "en".
        /// </summary>
        private static readonly Dictionary<string, string> Cultures = new Dictionary<string, string>
                                                                      {
                                                                          { "English", "en" },
                                                                          { "Deutsch", "de" },
                                                                          { "Indonesia", "id" }
                                                                      };

        /// <summary>
        /// Always the en_US dictionary, loaded once in the constructor.
        /// </summary>
        private Dictionary<string, string> _fallbackTranslations;
        /// <summary>
        /// Replaced as a whole on each language change, never edited in place.
        /// </summary>
        private Dictionary<string, string> _translations;

        public string[] SupportedLanguages => Locales.Keys.ToArray();

        public string Translate(string resource)
        {
            // Keys use underscores, so "Main Menu" is looked up as "Main_Menu".
            resource = resource.Replace(" ", "_");
            var translation = _translations.GetValueOr(resource, null);
            if (translation == null)
            {
                Log.Warning("Untranslated resource in {0}: {1}", SelectedLanguage.Value, resource);
                translation = _fallbackTranslations.GetValueOr(resource, null);
            }

            // Last resort: the underscored key is returned, so callers never receive null.
            if (translation == null)
            {
                Log.Warning("Missing resource in Translation files: {0}", resource);
                translation = resource;
            }

            return translation;
        }

        public ReactiveProperty<string> SelectedLanguage { get; } = new ReactiveProperty<string>("English");

        public JsonTranslator()
        {
            _fallbackTranslations = LoadLocale("en_US");
            // A UniRx ReactiveProperty emits its current value on subscribe, so this runs at once
            // with "English" and _translations is set before the constructor returns. A name not
            // in Locales loads en_US.
            SelectedLanguage.Subscribe(lang =>
                                       {
                                           var locale = Locales.GetValueOr(lang, "en_US");
                                           _translations = LoadLocale(locale);
                                           try
                                           {
                                               var culture = Cultures.GetValueOr(lang, "en");
                                               // For "de" this yields a specific culture such as
                                               // de-DE; if creation throws, the invariant culture
                                               // is used and the error is logged. Only the thread
                                               // running this handler is affected.
                                               Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
                                           }
                                           catch (Exception ex)
                                           {
                                               Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                                               Log.Error(ex);
                                           }
                                       });
        }

        private static Dictionary<string, string> LoadLocale(string locale)
        {
            Log.Verbose("Loading Translations for {locale}", locale);
            // Parse or read failures are not caught here and propagate to the caller.
            var jObj = JObject.Parse(Assets.ReadAssetText($"Locales/{locale}/translations"));
            var translations = new Dictionary<string, string>();
            TraverseNode(jObj, null, ref translations);

            return translations;
        }

        /// <summary>
        /// Flattens recursively: objects pass the prefix on, properties append their name after a
        /// dot, and values are stored under the built key. For {"menu":{"start":"Go"}} this gives
        /// "menu.start" = "Go". A repeated path overwrites the earlier value. Arrays match no case,
        /// so their contents are skipped.
        /// </summary>
        private static void TraverseNode(JToken token, string key, ref Dictionary<string, string> translations)
        {
            switch (token)
            {
                case JObject obj:
                    foreach (var child in obj.Children()) TraverseNode(child, key, ref translations);
                    break;

                case JProperty prop:
                    key = (key == null ? "" : key + ".") + prop.Name;
                    foreach (var child in prop.Children()) TraverseNode(child, key, ref translations);
                    break;

                case JValue value:
                    // The value is cast to string, so leaves are expected to be JSON strings or
                    // null.
                    translations[key] = (string)value.Value;
                    break;
            }
        }

        public static void Initialize()
        {
            var jsonTranslator = new JsonTranslator();
            Translation.Translator.Provider = jsonTranslator;

            var appSettings = Injector.Resolve<AppSettings>();

            // Throttle waits until the setting has been quiet for two seconds before passing on
            // its latest value. The handler then asks the phone for its locale.
            appSettings.IsLanguageAutoSelect.Throttle(TimeSpan.FromSeconds(2)).FirstTrue().Subscribe(_ =>
                                                                                                     {
                                                                                                       var phone = Injector.TryResolve<NativePluginInteraction.Plugins.AndroidPhonePlugin>();
                                                                                                       // Without a registered Android phone plugin, the
                                                                                                       // language is left unchanged.
                                                                                                       if (phone == null) return;

                                                                                                       // Phone values that are not keys of Locales are
                                                                                                       // dropped. Matching values are pushed into the
                                                                                                       // settings' SelectedLanguage, which triggers the
                                                                                                       // subscription below.
                                                                                                       phone.GetLocale()
                                                                                                            .Where(Locales.ContainsKey)
                                                                                                            .Subscribe(appSettings.SelectedLanguage);
                                                                                                       Log.Debug("Setting the languate from phone default.");
                                                                                                   });

            // Each chosen language updates the translator and sends the server the locale code,
            // which defaults to en_US for unknown names.
            appSettings.SelectedLanguage.Subscribe(lang =>
                                                   {
                                                       jsonTranslator.SelectedLanguage.Value = lang;

                                                       Connect.Shared.ProtoMessages.PID.Server("SessionSystem")
                                                             .Tell(new Connect.Shared.ProtoMessages.Profile.SetLocale
                                                                   {
                                                                       Locale = Locales.GetValueOr(lang, "en_US")
                                                                   });
                                                   });
        }
    }
}
