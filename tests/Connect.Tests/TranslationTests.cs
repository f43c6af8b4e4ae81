/*
 * Tests of Translator backed by JsonTranslator. Each test instance saves the global
 * Translator.Provider and the thread culture when it is built, and Dispose restores them, so a
 * test may install its own provider. The first test goes through AppSettings and
 * JsonTranslator.Initialize. The others install a new JsonTranslator directly and drive its
 * SelectedLanguage. The last test compares the key sets of the locale JSON files.
 */
using System.Globalization;
using Connect.DependencyInjection;
using Connect.Settings;
using Connect.Translation;
using Connect.TranslationImpl;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Connect.Tests
{
    /// <summary>
    /// Tests tagged [Collection("Translation")] share this definition and never run in parallel
    /// with other collections.
    /// </summary>
    [CollectionDefinition("Translation", DisableParallelization = true)]
    public class TranslationCollection
    {
    }

    /// <summary>The JSON translations and the language the user selects (J13). The language is global: these run alone.</summary>
    [Collection("Translation")]
    public class TranslationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these fields hold the state from before
        /// that test, which Dispose puts back.
        /// </summary>
        readonly ITranslationProvider previousProvider = Translator.Provider;
        readonly CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;

        public void Dispose()
        {
            Translator.Provider = previousProvider;
            Thread.CurrentThread.CurrentCulture = previousCulture;
        }

        [Fact]
        public void TranslationsFollowTheLanguageSelectedInAppSettings()
        {
            // Setting SelectedLanguage on these settings switches the translations. The finally
            // block returns it to "English" so later tests start in English.
            var settings = Frames.Loaded(Injector.Resolve<AppSettings>());
            JsonTranslator.Initialize();
            try
            {
                Assert.Equal("Items", Translator.tr("R.Items"));

                settings.SelectedLanguage.Value = "Deutsch";

                Assert.Equal("Gegenstände", Translator.tr("R.Items"));
            }
            finally
            {
                settings.SelectedLanguage.Value = "English";
            }
        }

        [Fact]
        public void ALanguageChangeIsPushedToReactiveTexts()
        {
            var translator = new JsonTranslator();
            Translator.Provider = translator;
            var texts = new List<string>();

            // The subscription gets the current text at once and then one text per language
            // change, which gives the three entries asserted below.
            using (Translator.rtr("R.Yesterday").Subscribe(texts.Add))
            {
                translator.SelectedLanguage.Value = "Deutsch";
                translator.SelectedLanguage.Value = "Indonesia";
            }

            Assert.Equal(new[] { "Yesterday", "Gestern", "Kemarin" }, texts);
            Assert.Equal("Kemarin", Translator.tr2(R.Yesterday).Value);
        }

        [Fact]
        public void AnUnknownLanguageFallsBackToEnglish()
        {
            var translator = new JsonTranslator();
            Translator.Provider = translator;

            // A language name with no translations falls back to the English texts.
            translator.SelectedLanguage.Value = "Klingon";

            Assert.Equal("Yesterday", Translator.tr("R.Yesterday"));
        }

        [Fact]
        public void KeysAreFormattedWithTheirArgumentsAndSpacesBecomeUnderscores()
        {
            Translator.Provider = new JsonTranslator();

            Assert.Equal("5 minutes ago", Translator.tr("R.MinutesAgo", 5));
            Assert.Equal("Epic rare", "Rarities.Epic rare".tr());
            // A key with no entry comes back unchanged, as the key itself.
            Assert.Equal("ItemName.NoSuchItem", Translator.tr("ItemName.NoSuchItem"));
        }

        [Fact]
        public void EveryLanguageHoldsEveryEnglishKeyAndEveryResourceHasOne()
        {
            var english = Keys("en_US");
            foreach (var language in new[] { "de_DE", "in_ID" })
                Assert.Equal(english, Keys(language));

            Translator.Provider = new JsonTranslator();
            // An untranslated key returns "R." + name unchanged, so any equal pair marks an enum
            // member without a translation.
            Assert.DoesNotContain(Enum.GetNames(typeof(R)), name => Translator.tr("R." + name) == "R." + name);
        }

        static SortedSet<string> Keys(string locale)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Locales", locale, "translations.json");
            // Each leaf value's JSON path, such as "R.Items" for {"R":{"Items":...}}, becomes one
            // key. The sorted set ignores order and duplicates, so the comparison checks only
            // which paths exist.
            return new SortedSet<string>(JObject.Parse(File.ReadAllText(file)).Descendants().OfType<JValue>().Select(v => v.Path));
        }
    }
}
