/*
 * Builds the start-up options screen. Builder.Build makes one checkbox or dropdown per setting and
 * wraps each in a module with its description, recommendation text, warning icon id and icon
 * visibility. It then hands the ordered module list to a LoadingOptions view model. The form
 * elements are bound to AppSettings properties, and subscriptions on those settings keep each
 * module's recommendation text and icon in step with the chosen value. Picking a language stores
 * it and loads a freshly built screen onto the ScreenSpace view stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using UniRx;
using Connect.Logging;
using Connect.Persistence.Entities;
using Connect.Translation;
using Connect.UnityBridge;
using Zenject;
using UnityEngine;
using Connect.Settings;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using System.Collections;

namespace Connect.ScreenSpace.ViewModels
{
    /// <summary>
    /// Holds the header texts and the module list, whose items are the OptionsScreenCheckboxModule
    /// and OptionsScreenDropdownModule objects made by Builder.
    /// </summary>
    public class LoadingOptions : StackedViewModel
    {
        /// <summary>
        /// Each label comes from Translator.tr2 as a read-only reactive property, created once per
        /// instance.
        /// </summary>
        public IReadOnlyReactiveProperty<string> LanguageText { get; } = Translator.tr2(R.Startup_SettingsMenu_Language); 
        public IReadOnlyReactiveProperty<string> PatchOnlyWithWifiText { get; } = Translator.tr2(R.Startup_SettingsMenu_PatchOnlyWithWiFi);
        public IReadOnlyReactiveProperty<string> ReflectionsText { get; } = Translator.tr2(R.Startup_SettingsMenu_Reflections); 
        public IReadOnlyReactiveProperty<string> TextureQualityText { get; } = Translator.tr2(R.Startup_SettingsMenu_TextureQuality);
        public IReadOnlyReactiveProperty<string> LogLevelText { get; } = Translator.tr2(R.Startup_SettingsMenu_LogLevel);
        public IReadOnlyReactiveProperty<string> OptionsHeaderText { get; } = Translator.tr2(R.Startup_SettingsMenu_Header);
        
        public FormElementCheckbox PatchOnlyWithWiFi { get; }
        public FormElementCheckbox NewsletterRegistration { get; }
        public FormElementCheckbox Reflections { get; }
        public FormElementDropdown TextureQuality { get; }
        public FormElementDropdown LogLevel { get; }
        public FormElementDropdown Language { get; }
        public FormElementDropdown ConnectHomeDropdown { get; }
        public FormElementDropdown ConnectMediaDropdown { get; }
        public IObservable<string> HeaderLocalizedText { get; }
        public IObservable<string> RecommendationsHeaderLocalizedText { get; }
        /// <summary>
        /// Typed as object so checkbox and dropdown modules share one list; Build sets the order.
        /// </summary>
        public IList<object> OptionModules { get; }

        public LoadingOptions(IObservable<string> headerLocalizedText, IObservable<string> recommendationsHeaderLocalizedText, IList<object> optionModules)
        {
            HeaderLocalizedText = headerLocalizedText;
            RecommendationsHeaderLocalizedText = recommendationsHeaderLocalizedText;
            OptionModules = optionModules;
        }

        /// <summary>
        /// Bundles one checkbox with its description, recommendation text, icon id and icon
        /// visibility.
        /// </summary>
        public class OptionsScreenCheckboxModule
        {
            string iconImageID;
            object isIconVisible;
            object recommendationLocalizedText;

            public OptionsScreenCheckboxModule(IObservable<string> descriptionLocalizedText, FormElementCheckbox checkbox, IObservable<string> recommendationLocalizedText, IObservable<string> iconImageID, IObservable<bool> isIconVisible)
            {
                DescriptionLocalizedText = descriptionLocalizedText;
                Checkbox = checkbox;
                RecommendationLocalizedText = recommendationLocalizedText;
                IconImageID = iconImageID;
                IsIconVisible = isIconVisible;
            }

            /// <summary>
            /// Build passes a ReactiveProperty&lt;string&gt; as the third argument, which is not a
            /// string, so its calls resolve to the first constructor. This one keeps icon id, icon
            /// visibility and recommendation only in the private fields and leaves those properties
            /// unset.
            /// </summary>
            public OptionsScreenCheckboxModule(ReactiveProperty<string> descriptionLocalizedText, FormElementCheckbox checkbox, string iconImageID, object isIconVisible, object recommendationLocalizedText)
            {
                DescriptionLocalizedText = descriptionLocalizedText;
                Checkbox = checkbox;
                this.iconImageID = iconImageID;
                this.isIconVisible = isIconVisible;
                this.recommendationLocalizedText = recommendationLocalizedText;
            }
            
            public IObservable<string> DescriptionLocalizedText { get; }
            public FormElementCheckbox                  Checkbox { get; }
            public IObservable<string> RecommendationLocalizedText { get; }
            public IObservable<string>                    IconImageID { get; }
            public IObservable<bool>                  IsIconVisible { get; }
        }

        /// <summary>
        /// Same bundle as the checkbox module, around a dropdown.
        /// </summary>
        public class OptionsScreenDropdownModule
        {
            public OptionsScreenDropdownModule(IObservable<string> descriptionLocalizedText, FormElementDropdown dropdown, IObservable<string> recommendationLocalizedText, IObservable<string> iconImageID, IObservable<bool> isIconVisible)
            {
                DescriptionLocalizedText = descriptionLocalizedText;
                Dropdown = dropdown;
                RecommendationLocalizedText = recommendationLocalizedText;
                IconImageID = iconImageID;
                IsIconVisible = isIconVisible;
            }
            
            public IObservable<string> DescriptionLocalizedText { get; }
            public FormElementDropdown                  Dropdown { get; }
            public IObservable<string> RecommendationLocalizedText { get; }
            public IObservable<string>                    IconImageID { get; }
            public IObservable<bool>                  IsIconVisible { get; }
        }

        
        /// <summary>
        /// Created through Zenject; AppSettings and the view stack must be injected before Build is
        /// called.
        /// </summary>
        internal class Builder
        {
            [Inject]
            AppSettings AppSettings;

            [Inject]
            ScreenSpaceViewStack ScreenSpaceViewStack;

            /// <summary>
            /// Each call makes new reactive properties and form elements, so a rebuilt screen
            /// shares state with an earlier one only through the AppSettings properties both bind
            /// to.
            /// </summary>
            public LoadingOptions Build()
            {
                // Collects the texture-quality and load-level setting subscriptions made below and
                // passes them to the view model at the end.
                var settingSubscriptions = new CompositeDisposable();
                // Header strings are translated once here as plain values, so they change only
                // when the whole screen is rebuilt, as the language dropdown does.
                var header = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.Header"));
                var recommendationsHeader = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.RecommendationHeader"));

                var patchOnlyWifiDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.PatchOnlyWithWiFiDescription"));
                var patchOnlyWifiCheckbox = createPatchOnlyWifiCheckbox();
                var patchOnlyWifiModule = new OptionsScreenCheckboxModule(patchOnlyWifiDescription, patchOnlyWifiCheckbox,
                new ReactiveProperty<string>(string.Empty),
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                new ReactiveProperty<bool>(false)); 

                var newsletterRegiDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.NewsletterRegistrationDescription"));
                var newsletterRegiCheckbox = createNewsletterRegistrationCheckbox();
                var newsletterRegiModule = new OptionsScreenCheckboxModule(newsletterRegiDescription, newsletterRegiCheckbox,
                new ReactiveProperty<string>(string.Empty),
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                new ReactiveProperty<bool>(false)); 

                // Declared before createReflectionsCheckbox is called because that local function
                // writes to them. Its subscription fires at once with the current value, so the
                // initial recommendation is set during construction.
                var reflectionsRecommendation = new ReactiveProperty<string>();
                var isReflectionIconVisible = new ReactiveProperty<bool>();

                var reflectionsDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.ReflectionsDescription"));
                var reflectionsCheckbox = createReflectionsCheckbox();
                var reflectionsModule = new OptionsScreenCheckboxModule(reflectionsDescription, reflectionsCheckbox, 
                reflectionsRecommendation,
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                isReflectionIconVisible);  

                // Written by createTextureQualityDropdown's subscription on
                // AppSettings.TextureQuality, which fires immediately with the current value.
                var textureQualityRecommendationText = new ReactiveProperty<string>();
                var isTextureQualityIconVisible = new ReactiveProperty<bool>();
                var textureQualityDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.TextureQualityDescription"));
                var textureQualityDropdown = createTextureQualityDropdown();
                var textureQualityDropdownModule = new OptionsScreenDropdownModule(textureQualityDescription, textureQualityDropdown, 
                textureQualityRecommendationText,
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                isTextureQualityIconVisible);

                var logLevelDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.LogLevelDescription"));
                var logLevelDropdown = createLogLevelDropdown();
                var logLevelDropdownModule = new OptionsScreenDropdownModule(logLevelDescription, logLevelDropdown,
                new ReactiveProperty<string>(string.Empty),
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                new ReactiveProperty<bool>(false));

                var languageDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.LanguageDescription"));
                var languageDropdown =  createLanguageDropdown();

                var languageDropdownModule = new OptionsScreenDropdownModule(languageDescription, languageDropdown,
                new ReactiveProperty<string>(string.Empty),
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                new ReactiveProperty<bool>(false));

                // Written by createDropdownEnum, so they must be declared before it runs.
                var isLoadLevelHomeIconVisible = new ReactiveProperty<bool>();
                var isLoadLevelMediaIconVisible = new ReactiveProperty<bool>();

                // Initial texts only: the subscriptions in createDropdownEnum overwrite them at
                // once, and set them to empty when a setting already matches its recommendation.
                var loadLevelHomeRecommendationText = new ReactiveProperty<string>(Translator.tr($"FormElementDropdownEnum.{AppSettings.RecommendedEnableLoadLevelHome.Value}"));
                var loadLevelMediaRecommendationText = new ReactiveProperty<string>(Translator.tr($"FormElementDropdownEnum.{AppSettings.RecommendedEnableLoadLevelHome.Value}"));

                var loadLevelHomeDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.LoadLevelHomeDescription"));
                var loadLevelHomeDropdown = createDropdownEnum(AppSettings.LoadLevelHome);
                var loadLevelHomeDropdownModule = new OptionsScreenDropdownModule(loadLevelHomeDescription, loadLevelHomeDropdown,
                loadLevelHomeRecommendationText,
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                isLoadLevelHomeIconVisible);

                var loadLevelMediaDescription = new ReactiveProperty<string>(Translator.tr("Startup.SettingsMenu.LoadLevelMediaDescription"));
                var loadLevelMediaDropdown = createDropdownEnum(AppSettings.LoadLevelMedia);
                var loadLevelMediaDropdownModule = new OptionsScreenDropdownModule(loadLevelMediaDescription, loadLevelMediaDropdown, 
                loadLevelMediaRecommendationText,
                new ReactiveProperty<string>("Sprites.OptionsScreenIcons.Warning"),
                isLoadLevelMediaIconVisible); 

                // The list order is the module order the view model receives.
                var optionModules = new List<object>
                {
                    languageDropdownModule,
                    patchOnlyWifiModule,
                    newsletterRegiModule,
                    textureQualityDropdownModule,
                    reflectionsModule,
                    loadLevelHomeDropdownModule,
                    loadLevelMediaDropdownModule
                };
                
                // logLevelDropdownModule is built in every build but listed only when the build is
                // not a release build, and then it comes last.
                if (!Context.BuildConfiguration.IsReleaseBuild)
                    optionModules.Add(logLevelDropdownModule);

                var loadingOptions = new LoadingOptions(header, recommendationsHeader, optionModules);
                // The view model takes the collected setting subscriptions through
                // AddSubscriptions.
                loadingOptions.AddSubscriptions(settingSubscriptions);
                return loadingOptions;

            // The create functions below are local to Build and capture its recommendation and
            // icon properties.
            FormElementCheckbox createPatchOnlyWifiCheckbox()
            {
                return new FormElementCheckbox(AppSettings.DownloadOnlyWithWIFI);
            }
            FormElementCheckbox createNewsletterRegistrationCheckbox()
            {
                return new FormElementCheckbox(AppSettings.NewsletterRegistration);
            }
            
            FormElementCheckbox createReflectionsCheckbox()
            {
                // A separate property starts from the setting's current value, and every change to
                // it is written back to the setting.
                var useReflections = new ReactiveProperty<bool>(AppSettings.UseReflections.Get());
                // Registered before the recommendation subscription, so the Get calls there read
                // the value just written.
                useReflections.Subscribe(AppSettings.UseReflections.Set);
                useReflections.Subscribe(_ =>
                {
                    // The text names the recommended value only when the choice differs from it.
                    // Recommended true and chosen false gives the Yes text and no icon.
                    // Recommended false and chosen true gives the No text and shows the icon, so
                    // the icon warns only when the recommendation is off.
                    reflectionsRecommendation.Value = AppSettings.UseReflections.Get() != AppSettings.RecommendedUseReflections.Value ? Translator.tr(AppSettings.RecommendedUseReflections.Value ? R.Global_Yes : R.Global_No) : string.Empty;
                    isReflectionIconVisible.Value = AppSettings.UseReflections.Get() != AppSettings.RecommendedUseReflections.Value && !AppSettings.RecommendedUseReflections.Value;
                });
                
                return new FormElementCheckbox(useReflections);
            }

            FormElementDropdown createTextureQualityDropdown()
            {
                // RecommendedTextureQuality is used as an index into this array, so it must be 0
                // (Low) to 3 (Ultra).
                var enumOptions = new[] { R.Settings_TextureQuality_Low, R.Settings_TextureQuality_Medium, R.Settings_TextureQuality_High, R.Settings_TextureQuality_Ultra };

                // The four translated labels are zipped into one array-valued property, which
                // becomes the dropdown's option list.
                var textureQualityOptions = enumOptions.Select(r => Translator.tr2(r)).Zip().Select(list => list.ToArray()).ToReactiveProperty();
                AppSettings.TextureQuality.Subscribe(value =>
                {
                    // When the choice differs from the recommendation, the key passed to
                    // Translator.tr is "R." plus the recommended option's name; otherwise it is an
                    // empty string.
                    textureQualityRecommendationText.Value = Translator.tr(AppSettings.TextureQuality.Value != AppSettings.RecommendedTextureQuality.Value ? $"R.{enumOptions[AppSettings.RecommendedTextureQuality.Value].ToString()}" : string.Empty);
                    // Shows the icon only for a choice below the recommendation. With recommended
                    // 2 (High), choosing 1 shows the icon, while choosing 3 shows the text but no
                    // icon.
                    isTextureQualityIconVisible.Value = AppSettings.TextureQuality.Value < AppSettings.RecommendedTextureQuality.Value;
                }).AddTo(settingSubscriptions);

                return new FormElementDropdown(textureQualityOptions, AppSettings.TextureQuality);
            }

            FormElementDropdown createLogLevelDropdown()
            {

                // Enum order; each dropdown index maps back through this array.
                var logLevels = EnumUtils.AsArray<LogLevel>().ToArray();
                // The dropdown starts on the current minimum log level.
                var minimumLogLevelIndex = logLevels.FindIndex(ll => ll == Log.MinimumLogLevel);
                var dropdown = new FormElementDropdown(logLevels.Select(ll => ll.ToString()).ToArray(), minimumLogLevelIndex);
                // Each selection updates both the stored global configuration and the live Log
                // minimum.
                dropdown.SelectedOption.Select(i => logLevels[i]).Subscribe(ll =>
                {
                    Singleton<Configuration.GlobalConfiguration>.Instance.LogLevel.Set(ll);
                    Log.MinimumLogLevel = ll;
                });
                
                return dropdown;
            }

            FormElementDropdown createLanguageDropdown()
            {
                // The initial selection is the saved language's index in the provider's supported
                // list.
                var dropdown = new FormElementDropdown(Translator.Provider.SupportedLanguages, Translator.Provider.SupportedLanguages.FindIndex(AppSettings.SelectedLanguage.Value));

                // The first value Content emits is skipped. Later ones store the language, turn
                // off automatic selection and load a newly built screen, whose strings are
                // translated in the new language.
                dropdown.Content.Skip(1).Subscribe((lang) =>
                {
                    AppSettings.SelectedLanguage.Value = lang;
                    AppSettings.IsLanguageAutoSelect.Value = false;
                    
                    ScreenSpaceViewStack.Load(Build());
                });
        
                return dropdown;
            }
            
            // Picks the branch by comparing references against the AppSettings properties; any
            // other property gets a plain enum dropdown with no recommendation updates.
            FormElementDropdown createDropdownEnum(ReactiveProperty<LoadLevelLoadType> setting)
            {
                if (setting == AppSettings.LoadLevelHome)
                {
                    setting.Subscribe(value => {
                        // The icon shows when the chosen load type is greater than the recommended
                        // one in enum order; the text names the recommended type only when the two
                        // differ.
                        isLoadLevelHomeIconVisible.Value = AppSettings.LoadLevelHome.Value > AppSettings.RecommendedEnableLoadLevelHome.Value;
                        loadLevelHomeRecommendationText.Value = AppSettings.LoadLevelHome.Value != AppSettings.RecommendedEnableLoadLevelHome.Value ? Translator.tr($"FormElementDropdownEnum.{AppSettings.RecommendedEnableLoadLevelHome.Value}") : string.Empty;
                    }).AddTo(settingSubscriptions);
                
                }

                else if (setting == AppSettings.LoadLevelMedia)
                {
                    // Same rule for media, compared against the media recommendation.
                    setting.Subscribe(value => {
                        isLoadLevelMediaIconVisible.Value = AppSettings.LoadLevelMedia.Value > AppSettings.RecommendedEnableLoadLevelMedia.Value;
                        loadLevelMediaRecommendationText.Value = AppSettings.LoadLevelMedia.Value != AppSettings.RecommendedEnableLoadLevelMedia.Value ? Translator.tr($"FormElementDropdownEnum.{AppSettings.RecommendedEnableLoadLevelMedia.Value}") : string.Empty;
                    }).AddTo(settingSubscriptions);
                }
                
                // FromEnum builds the options and binding over the same setting property the
                // subscription above watches.
                return FormElementDropdown.FromEnum(setting);
            }
            }
        }
    }
}
