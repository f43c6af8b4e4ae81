/*
 * Controls the simulated clock by writing the static scale and offset that TimeOfDay.Scaled reads,
 * and stores the chosen hour and scale in app settings. Once settings have loaded, a saved manual
 * time is restored when auto mode is off, and TimeOfDay's initialization flag is set. After that,
 * whenever the weather device item reports no activation, the clock goes back to auto mode at
 * real-time speed with no offset.
 */
using System;
using UniRx;
using Zenject;
using Connect.Settings;
using Connect.Items;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Clock
{
    public class TimeState
    {
        protected static readonly Guid WEATHERDEVICE_ITEM_ID = new Guid("91f91258-7141-11e7-8cf7-a6006ad3dba0");

        protected AppSettings _AppSettings;
        protected IItemService _ItemService;

        readonly ReactiveProperty<float> _scale = new ReactiveProperty<float>(1.0f);

        public IReadOnlyReactiveProperty<float> TimeScale { get { return _scale; } }

        public void SetAbsoluteTime(float hour)
        {
            // The offset is the gap between the requested hour and the current scaled hour without
            // an offset, so Scaled shows the requested hour on the next update.
            var current_h = TimeOfDay.Current.Value.Hour * TimeOfDay._scale;
            TimeOfDay._offset = ClampTo24HValue(hour - current_h);
            _AppSettings.WeatherDeviceManualTimeOverride.Value = hour;
        }

        public void SetTimeScale(float scale)
        {
            var current_h = TimeOfDay.Current.Value.Hour;
            var h_scaled = TimeOfDay.Scaled.Value.Hour;

            // The offset keeps the scaled hour continuous across the change: with real hour 10,
            // scaled hour 15 and new scale 2, the offset is 15-20=-5, clamped to 19, and
            // (10*2+19)%24 gives 15.
            TimeOfDay._offset = ClampTo24HValue(h_scaled - (current_h * scale));
            TimeOfDay._scale = scale;
            _scale.Value = scale;
            _AppSettings.TimeScale.Value = scale;
        }

        public static float ClampTo24HValue(float hourValue)
        {
            var r = hourValue % 24.0f;
            // C# % keeps the sign of the dividend, so negative remainders are shifted up; -5
            // becomes 19.
            return r < 0.0f ? r + 24.0f : r;
        }

        [Inject]
        void Init(AppSettings appSettings, IItemService itemService)
        {
            _AppSettings = appSettings;
            _ItemService = itemService;
            Guid[] weatherdeviceGuidInArray = { WEATHERDEVICE_ITEM_ID };


            appSettings.SettingsAreLoaded.FirstTrue().Subscribe(o =>
            {
                LoadSavedTime();
                _ItemService.GetActivatedItems(weatherdeviceGuidInArray)
                    .Skip(1).Subscribe(items =>
                    {
                        var isWeatherDeviceActive = items.Length > 0;
                        OverrideLocalTimeBasedOnWeatherDevice(isWeatherDeviceActive);
                    });
            });
        }

        private void OverrideLocalTimeBasedOnWeatherDevice(bool isWeatherDeviceActive)
        {
            if (!isWeatherDeviceActive)
            {
                _AppSettings.WeatherDeviceAutoMode.Value = true;
                SetTimeScale(1.0f);
                TimeOfDay._offset = 0.0f;
            }
        }

        private void LoadSavedTime()
        {
            if (!_AppSettings.WeatherDeviceAutoMode.Value)
            {
                SetTimeScale(_AppSettings.TimeScale.Value);
                SetAbsoluteTime(_AppSettings.WeatherDeviceManualTimeOverride.Value);
            }
            TimeOfDay.IsTimeCompletelyInitialized.Value = true;
        }
    }
}
