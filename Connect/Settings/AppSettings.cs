/*
 * Exposes the app's settings as UniRx reactive properties backed by two stores: graphics and
 * language values are bound to GlobalConfiguration properties, while the rest are key/value rows
 * in the database's Settings table. The constructor first derives hardware-based load-level
 * defaults and then creates each property through one of the two Init overloads. A keyed property
 * starts at its default, takes the stored value when the asynchronous read returns a row, and from
 * then on saves each later change back through Update. SettingsAreLoaded is fed by a final
 * database read that the constructor issues after all the keyed reads.
 */
using System;
using System.Linq;
using UniRx;
using Connect.Configuration;
using Connect.Logging;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UnityEngine;


#pragma warning disable 1591


namespace Connect.Settings
{
    public class AppSettings
    {
        #region Public Properties
        public ReactiveProperty<bool> DownloadOnlyWithWIFI { get; }
        public ReactiveProperty<bool> NewsletterRegistration { get; }
        /// <summary>
        /// Unlike its neighbours, this is the configuration property itself rather than a reactive
        /// copy, so reads and writes go straight to GlobalConfiguration.
        /// </summary>
        public GlobalConfiguration.Property<bool> UseReflections { get; }
        public ReactiveProperty<bool> UsePlanarReflections { get; }
        public ReactiveProperty<int> PlanarReflectionsUpdateNthFrame { get; }
        public ReactiveProperty<int> TextureQuality { get; }
        public ReactiveProperty<bool> RecommendedUseReflections { get; }
        public ReactiveProperty<bool> RecommendedUsePlanarReflections { get; }
        public ReactiveProperty<int> RecommendedTextureQuality { get; }
        public ReactiveProperty<int> RecommendedPlanarReflectionsUpdateNthFrame { get; }
        public ReactiveProperty<string> SelectedLanguage { get; }
        public ReactiveProperty<bool> IsLanguageAutoSelect { get; }
        public ReactiveProperty<LoadLevelLoadType> LoadLevelHome { get; }
        public ReactiveProperty<LoadLevelLoadType> LoadLevelMedia { get; }
        public ReactiveProperty<LoadLevelLoadType> RecommendedEnableLoadLevelHome { get; }
        public ReactiveProperty<LoadLevelLoadType> RecommendedEnableLoadLevelMedia { get; }
        public ReactiveProperty<float> TimeScale { get; }
        public ReactiveProperty<bool> WeatherDeviceAutoMode { get; }
        public ReactiveProperty<float> WeatherDeviceManualTimeOverride { get; }
        public ReactiveProperty<string> WeatherDeviceEnabledLightsStringManualMode { get; }
        public ReactiveProperty<string> WeatherDeviceEnabledLightsStringMorning { get; }
        public ReactiveProperty<string> WeatherDeviceEnabledLightsStringAfternoon { get; }
        public ReactiveProperty<string> WeatherDeviceEnabledLightsStringSunset { get; }
        public ReactiveProperty<string> WeatherDeviceEnabledLightsStringNight { get; }
        public ReactiveProperty<string> ActiveQuestName { get; }
        public ReactiveProperty<string> CompletedQuests { get; }
        public ReactiveProperty<string> TextureSettings { get; }
        public ReactiveProperty<string> MaterialSettings { get; }
        public ReactiveProperty<string> MeshSettings { get; }
        public ReactiveProperty<string> GameObjectSettings { get; }
        public ReactiveProperty<string> FoundKeys { get; }
        public ReactiveProperty<string> PictureSettings { get; }
        public ReactiveProperty<string> FurnitureSettings { get; }
        public ReactiveProperty<string> SkyboxSettings { get; }
        public ReactiveProperty<string> ChosenSkybox { get; }
        public ReactiveProperty<string> SkyboxInfoPanel { get; }
        public ReactiveProperty<string> DucklingFoodInfoPanel { get; }
        public ReactiveProperty<string> MaterialSwitchingInfoPanel { get; }
        public ReactiveProperty<string> MaterialSwitchingCounter { get; }
        public ReactiveProperty<bool> IsFirstStart { get; }
        /// <summary>
        /// Starts false and is set only by the read issued at the end of the constructor.
        /// </summary>
        public ReactiveProperty<bool> SettingsAreLoaded { get; } = new ReactiveProperty<bool>(false);
        #endregion

        #region Constructor
        public AppSettings()
        {
            RecommendedValues recommendedValues;
            DetectRecommendedValues(out recommendedValues);

            DownloadOnlyWithWIFI = Init<bool>("PatchOnlyWithWiFi", true);
            NewsletterRegistration = Init<bool>("NewsletterRegistration", false);
            UseReflections = GlobalConfiguration.Instance.Graphics.RealtimeReflections;
            UsePlanarReflections = Init(GlobalConfiguration.Instance.Graphics.PlanarReflections);
            PlanarReflectionsUpdateNthFrame = Init<int>(GlobalConfiguration.Instance.Graphics.PlanarReflectionsUpdateNthFrame);
            TextureQuality = Init<int>(GlobalConfiguration.Instance.Graphics.MasterTextureLimit);
            RecommendedUseReflections = Init(GlobalConfiguration.Instance.Graphics.RecommendedRealtimeReflections);
            RecommendedUsePlanarReflections = Init(GlobalConfiguration.Instance.Graphics.RecommendedPlanarReflections);
            RecommendedTextureQuality = Init<int>(GlobalConfiguration.Instance.Graphics.RecommendedMasterTextureLimit);
            RecommendedPlanarReflectionsUpdateNthFrame = Init<int>(GlobalConfiguration.Instance.Graphics.RecommendedPlanarReflectionsUpdateNthFrame);
            // The hardware recommendation is only the fallback. Once a row with this key exists,
            // the stored value replaces it.
            RecommendedEnableLoadLevelMedia = Init<LoadLevelLoadType>("RecommendedEnableLoadLevelMedia", recommendedValues.enableLoadLevelMedia);
            RecommendedEnableLoadLevelHome = Init<LoadLevelLoadType>("RecommendedEnableLoadLevelHome", recommendedValues.enableLoadLevelHome);
            SelectedLanguage = Init(GlobalConfiguration.Instance.SelectedLanguage);

            Log.Debug("AppSettings.IsLanguageAutoSelect.Value [BEFORE]: " + IsLanguageAutoSelect);
            IsLanguageAutoSelect = Init<bool>("IsLanguageAutoSelect", true);
            Log.Debug("AppSettings.IsLanguageAutoSelect.Value [AFTER]: " + IsLanguageAutoSelect);
            // ReactiveProperty emits its current value on subscribe, so this logs once
            // immediately. It logs again if the stored value differs and on each later change.
            IsLanguageAutoSelect
                .Subscribe(newValue =>
                {
                    Log.Debug("AppSettings.IsLanguageAutoSelect.Value [NOW CHANGED]: " + newValue);
                });

            LoadLevelHome = Init<LoadLevelLoadType>("LoadLevelHome", LoadLevelLoadType.DontLoad);
            LoadLevelMedia = Init<LoadLevelLoadType>("LoadLevelMedia", LoadLevelLoadType.DontLoad);
            TimeScale = Init<float>("TimeScale", 1f);
            WeatherDeviceAutoMode = Init<bool>("WeatherDeviceAutoMode", true);
            WeatherDeviceManualTimeOverride = Init<float>("WeatherDeviceManualTimeOverride", 15.4f);
            WeatherDeviceEnabledLightsStringManualMode = Init<string>("WeatherDeviceEnabledLightsStringManualMode", "");
            WeatherDeviceEnabledLightsStringMorning = Init<string>("WeatherDeviceEnabledLightsStringMorning", "");
            WeatherDeviceEnabledLightsStringAfternoon = Init<string>("WeatherDeviceEnabledLightsStringAfternoon", "");
            WeatherDeviceEnabledLightsStringSunset = Init<string>("WeatherDeviceEnabledLightsStringSunset", "");
            WeatherDeviceEnabledLightsStringNight = Init<string>("WeatherDeviceEnabledLightsStringNight", "");
            ActiveQuestName = Init<string>("ActiveQuestName", "");
            CompletedQuests = Init<string>("CompletedQuests", "");
            TextureSettings = Init<string>("TextureSettings", "");
            MaterialSettings = Init<string>("MaterialSettings", "");
            MeshSettings = Init<string>("MeshSettings", "");
            GameObjectSettings = Init<string>("GameObjectSettings", "");
            FoundKeys = Init<string>("FoundKeys", "");
            PictureSettings = Init<string>("PictureSettings", "");
            FurnitureSettings = Init<string>("FurnitureSettings", "");
            SkyboxSettings = Init<string>("SkyboxSettings", "");
            ChosenSkybox = Init<string>("ChosenSkybox", "newyork");
            SkyboxInfoPanel = Init<string>("SkyboxInfoPanel", "0");
            DucklingFoodInfoPanel = Init<string>("DucklingFoodInfoPanel", "0");
            MaterialSwitchingInfoPanel = Init<string>("MaterialSwitchingInfoPanel", "0");
            MaterialSwitchingCounter = Init<string>("MaterialSwitchingCounter", "0");
            IsFirstStart = Init<bool>("IsFirstStart", true);

            // Issued after every keyed read in the constructor. The read's result, the constant
            // true, is what SettingsAreLoaded receives.
            Database.Read(db => true).Subscribe(SettingsAreLoaded);
        }

        /// <summary>
        /// Recommends asynchronous load-and-activate for both levels only when graphics memory
        /// meets the platform threshold and system memory is at least 2000 MB. Otherwise both stay
        /// DontLoad. Example: 768 MB graphics and 3000 MB system memory gives DontLoad on mobile
        /// (768 &lt; 1024) but AsynchronousAndActivate on desktop (768 &gt;= 512 and 3000 &gt;=
        /// 2000).
        /// </summary>
        protected void DetectRecommendedValues(out RecommendedValues recommendedValues)
        {
            recommendedValues = new RecommendedValues();
            recommendedValues.enableLoadLevelMedia = LoadLevelLoadType.DontLoad;
            recommendedValues.enableLoadLevelHome = LoadLevelLoadType.DontLoad;
            

            bool isMobilePlatform = Application.isMobilePlatform;
            int graphicsMemorySize = SystemInfo.graphicsMemorySize;

            // Mobile devices need twice the graphics memory that other platforms need before the
            // heavier loading is recommended.
            int requiredGraphicsMemorySize = isMobilePlatform ? 1024 : 512;

            int systemMemorySize = SystemInfo.systemMemorySize;

            if (graphicsMemorySize >= requiredGraphicsMemorySize
                && systemMemorySize >= 2000)
            {
                recommendedValues.enableLoadLevelMedia = LoadLevelLoadType.AsynchronousAndActivate;
                recommendedValues.enableLoadLevelHome = LoadLevelLoadType.AsynchronousAndActivate;
            }
        }

        /// <summary>
        /// A plain holder used to pass the two detected defaults out of DetectRecommendedValues.
        /// </summary>
        protected class RecommendedValues
        {
            public LoadLevelLoadType enableLoadLevelMedia;
            public LoadLevelLoadType enableLoadLevelHome;
        }
        #endregion

        #region Private functionality
        /// <summary>
        /// Seeds the reactive copy with the configuration's current value. Skip(1) drops the
        /// emission that happens on subscribe, so that value is not written straight back. Every
        /// later assignment is forwarded to property.Set.
        /// </summary>
        ReactiveProperty<T> Init<T>(GlobalConfiguration.Property<T> property)
        {
            var result = new ReactiveProperty<T>(property.Get());
            result.Skip(1).Subscribe(property.Set);
            return result;
        }

        /// <summary>
        /// Returns at once with the default, before the database has answered. SingleOrDefault
        /// expects at most one row per key; a second row with the same key makes it throw inside
        /// the read.
        /// </summary>
        ReactiveProperty<T> Init<T>(string key, T initialValue)
        {
            var rp = new ReactiveProperty<T>(initialValue);
            Database.Read(db => db.Settings.SingleOrDefault(e => e.Key == key))
                .Subscribe(entity =>
                {
                    // A missing row keeps the default. Nothing is written until the value changes,
                    // so an unchanged default never creates a row.
                    if (entity != null)
                    {
                        // Stored values are strings written by Update, and they are converted back
                        // to T here.
                        rp.Value = entity.Value.ConvertTo<T>();
                        Log.Debug("Settings value " + key + "set to " + rp.Value);
                    }
                    rp.Skip(1).Subscribe(newValue => Update(key, newValue));
                });
            return rp;
        }

        /// <summary>
        /// Inserts or updates the row for the key. The value is stored as an invariant-culture
        /// string, so a float such as 15.4 is saved as "15.4" even on a device whose locale would
        /// format it as "15,4".
        /// </summary>
        void Update<T>(string key, T value)
        {
            Database.Alter(db =>
            {
                var entity = db.Settings.SingleOrDefault(e => e.Key == key);
                if (entity == null)
                {
                    // The new row carries only its key here. Its Value is assigned below, the same
                    // way as for an existing row.
                    entity = new Setting { Key = key };
                    db.Add(entity);
                }
                entity.Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            });
        }
        #endregion
    }
}
