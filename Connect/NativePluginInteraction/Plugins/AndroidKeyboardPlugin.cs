/*
 * Drives the native Android keyboard and relays its events. Open and close requests from the
 * mobile keyboard provider become native calls. Settings and time-setting messages from the native
 * side are cached in fields, and OpenAndroidKeyboard sends those cached values back, together with
 * SMSMode, when it opens the keyboard. Shortcut presses arrive as strings and are parsed into
 * SpecialButton values.
 */
using System;
using System.Collections.Generic;
using Connect.DependencyInjection;
using Connect.Logging;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UnityEngine;
using UniRx;
using Zenject;

namespace Connect.NativePluginInteraction.Plugins
{
     
    [AndroidClass]
    public class AndroidKeyboardPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.keyboardplugin.KeyboardPlugin";

        private KeyboardSettings _nonPersistentSettingsForTesting = new KeyboardSettings();
        private int _nonPersistentTimeSettingForTesting;
        private bool _subscriptionsInitializedForTesting = false;

        [Inject]
        private void BindToProvider(IMobileKeyboardProvider provider)
        {
            // Open requests forward only the text and the emoji flag; the remaining options come
            // from the cached fields.
            provider.OnKeyboardOpenRequest.Subscribe(ctx => OpenAndroidKeyboard(ctx.InputText, ctx.HideEmojis));
            provider.OnKeyboardCloseRequest.Subscribe(_ => CloseAndroidKeyboard());
        }

        [Inject]
        private void SubscribeToKeyboardSettings()
        {
            // This subscription only logs the resolved time. The raw key is stored by the selector
            // inside KeyboardTime.
            KeyboardTime.Subscribe(x =>
            {
                Log.Debug($"Received KeyboardTime: {x.Days}d{x.Hours}h{x.Minutes}m{x.Seconds}s");
            });
            
            // Copies only ExpandText and ShowShortcuts into the cache that OpenAndroidKeyboard
            // reads. Until a settings message arrives, the cache holds a default KeyboardSettings.
            KeyboardSettings.Subscribe(x =>
            {
                Log.Debug($"Received Keyboard Settings");
                _nonPersistentSettingsForTesting.ExpandText = x.ExpandText;
                _nonPersistentSettingsForTesting.ShowShortcuts = x.ShowShortcuts;
            });
        }
       
        /// <summary>
        /// Maps the integer time key carried by native messages to the TimeSpan that KeyboardTime
        /// emits.
        /// </summary>
        Dictionary<int, TimeSpan> _keyboardTimeSpanMap;

        public IReadOnlyReactiveProperty<TimeSpan> KeyboardTime =>
            Listen().Select(x => x.KeyboardTime)
                .WhereNotNull()
                .Select(t =>
                {
                    // An unknown key logs an error and yields TimeSpan.MaxValue, and the cached
                    // time key is left unchanged.
                    if (!_keyboardTimeSpanMap.ContainsKey(t.Time))
                    {
                        Log.Error("AndroidKeyboardPlugin: Error retrieving keyboard timespan from map. Key not found");
                        return TimeSpan.MaxValue;
                    }

                    // The raw integer key is cached rather than the TimeSpan, because
                    // OpenAndroidKeyboard sends it back as timeSetting.
                    _nonPersistentTimeSettingForTesting = t.Time;
                    return _keyboardTimeSpanMap[t.Time];
                })
                .ToReactiveProperty();

        /// <summary>
        /// The last four members are aliases that share values with earlier ones: AlbumButton
        /// equals gallery, PictureButton equals camera, StickerButton equals sticker, and
        /// EmojiButton equals sticker3d.
        /// </summary>
        public enum SpecialButton
        {
            sticker,
            sticker3d,
            mic,
            camera,
            gallery,
            video,
            videoGallery,
            gif,

            AlbumButton = gallery,
            PictureButton = camera,
            StickerButton = sticker,
            EmojiButton = sticker3d
        }

        public IObservable<SpecialButton> KeyboardShortcut =>
            Listen().Select(x => x.KeyboardShortcut)
                .WhereNotNull()
                .Select(shortcutMessage =>
                {
                    Log.Debug("Received shortcut: " + shortcutMessage.Shortcut);
                    // The shortcut string is parsed by member name. How an unknown name is handled
                    // depends on EnumUtils.Parse.
                    return EnumUtils.Parse<SpecialButton>(shortcutMessage.Shortcut);
                });

        public void OpenAndroidKeyboard(string input = "", bool hideEmojis = false)
        {
            // Cached values are read at call time, so settings that arrive later only affect the
            // next open.
            var showShortcuts = _nonPersistentSettingsForTesting.ShowShortcuts;
            var expandText = _nonPersistentSettingsForTesting.ExpandText;
            var timeSetting = _nonPersistentTimeSettingForTesting;
            var smsMode = this.SMSMode;

            ExecuteMethod("openKeyboard", input, hideEmojis, showShortcuts, expandText, timeSetting, smsMode);
        }

        public void CloseAndroidKeyboard()
        {
            ExecuteMethod("closeKeyboard");
        }

        /// <summary>
        /// Each access builds a new filtered view of the native message stream and emits only
        /// messages that carry settings.
        /// </summary>
        public IObservable<KeyboardSettings> KeyboardSettings
        {
            get { return Listen().Select(x => x.KeyboardSettings).WhereNotNull(); }
        }
        
        public bool SMSMode { get; set; }

    }
}
