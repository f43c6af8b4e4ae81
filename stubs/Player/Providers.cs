// Plain stand-ins of the scene's provider objects (Unity components in the real player): no art, no sound; native
// plugin messages come from the phone stand-in (stubs/Device); what the user does on the desk comes in through the
// console view (back button, focus requests).
using System;
using Connect.GUISupport.FormElements;
using Connect.UnityBridge.Provider;
using Firebase.Messaging;
using UniRx;
using UnityEngine;

namespace Connect.Player
{
    class AudioClipProvider : IAudioClipProvider
    {
        public IObservable<AudioClip> GetDefaultNotificationSound() => Observable.Return(new AudioClip());
    }

    class ContactColorsProvider : IContactColorsProvider
    {
        public Color GetPrivateColor() => new Color(0.8f, 0.2f, 0.2f);
        public Color GetFriendsColor() => new Color(0.2f, 0.6f, 0.2f);
        public Color GetColleaguesColor() => new Color(0.2f, 0.3f, 0.8f);
        public Color GetPublicColor() => new Color(0.5f, 0.5f, 0.5f);
    }

    class SpritesProvider : IContactSpritesProvider, IGameSpritesProvider, INetworkSpriteProvider, INotificationCountSpriteProvider
    {
        static IObservable<Sprite> Blank() => Observable.Return(new Sprite());
        public IObservable<Sprite> GetAddContactSprite() => Blank();
        public IObservable<Sprite> GetRemoveContactSprite() => Blank();
        public IObservable<Sprite> GetRequestContactSprite() => Blank();
        public IObservable<Sprite> GetHappyFaceSprite() => Blank();
        public IObservable<Sprite> GetHappyFace() => Blank();
        public IObservable<Sprite> GetSadFace() => Blank();
        public IObservable<Sprite> GetNormalNetworkSprite(string networkID) => Blank();
        public IObservable<Sprite> GetGrayNetworkSprite(string networkID) => Blank();
        public IObservable<Sprite> GetTransparentNetworkSprite(string networkID) => Blank();
        public IObservable<Sprite> GetSmallNetworkSprite(string networkID) => Blank();
        public IObservable<Sprite> GetNotificationCountSprite(NotificationCountShape shape, NotificationCountColor color) => Blank();
    }

    class ProfilePlaceholderProvider : IProfilePlaceholderProvider
    {
        public IObservable<Texture2D> getProfilePlaceholder_Human() => Observable.Return(new Texture2D(1, 1));
        public IObservable<Texture2D> getProfilePlaceholder_SelfProfile() => Observable.Return(new Texture2D(1, 1));
    }

    /// <summary>A desktop has no push messages; the token is this data folder's device id.</summary>
    class FirebaseProvider : IFirebaseProvider
    {
        public IObservable<string> OnTokenReceived { get; } = Observable.Return("desktop-" + SystemInfo.deviceUniqueIdentifier);
        public IObservable<FirebaseMessage> OnMessageReceived { get; } = new Subject<FirebaseMessage>();
    }

    class FocusObjectProvider : IFocusObjectProvider
    {
        readonly ReactiveProperty<FocusObject> current = new ReactiveProperty<FocusObject>(FocusObject.None);
        readonly ReactiveProperty<bool> zoomedIn = new ReactiveProperty<bool>(false);
        public void RequestFocus(FocusObject focusObject) => current.Value = focusObject;
        public void RequestLeaveZoomInMode() => zoomedIn.Value = false;
        public IReadOnlyReactiveProperty<FocusObject> CurrentFocusObject => current;
        public IReadOnlyReactiveProperty<bool> IsInZoomInMode => zoomedIn;
    }

    class HardwareButtonProvider : IHardwareButtonProvider
    {
        public readonly Subject<Unit> BackButton = new Subject<Unit>();
        public IObservable<Unit> OnBackButtonPressed => BackButton;
    }

    /// <summary>The scene's asset bundles of each load level; their content is not loaded (there is no renderer).</summary>
    class LoadLevelAssetBundleProvider : ILoadLevelAssetBundleProvider
    {
        readonly ReactiveProperty<bool> paused = new ReactiveProperty<bool>(false);
        public IDisposable PauseAssetLoading()
        {
            paused.Value = true;
            return Disposable.Create(() => paused.Value = false);
        }
        public IObservable<bool> IsAssetLoadingPaused => paused;
        public IObservable<PrefabLoadingProgress> LoadingProgress { get; } = new Subject<PrefabLoadingProgress>();
        public string[] GetAssetBundles(LoadLevel loadLevel)
        {
            switch (loadLevel)
            {
                case LoadLevel.Basic: return new[] { "basic" };
                case LoadLevel.Media: return new[] { "media" };
                case LoadLevel.Home: return new[] { "home" };
                default: return new string[0];
            }
        }
    }

    /// <summary>On a phone, typing into a text field opens the keyboard with the field's text and closes it after.</summary>
    class MobileKeyboardProvider : IMobileKeyboardProvider
    {
        readonly Subject<MobileKeyboardOpenContext> open = new Subject<MobileKeyboardOpenContext>();
        readonly Subject<Unit> close = new Subject<Unit>();
        public IObservable<MobileKeyboardOpenContext> OnKeyboardOpenRequest => open;
        public IObservable<Unit> OnKeyboardCloseRequest => close;

        public void Type(object field, Action type)
        {
            var text = field is FormElementInput input ? input.Text : field as IReactiveProperty<string>;
            if (text != null && Application.isMobilePlatform) open.OnNext(new MobileKeyboardOpenContext { InputText = text.Value ?? "" });
            type();
            if (text != null && Application.isMobilePlatform) close.OnNext(Unit.Default);
        }
    }

    /// <summary>What the Java plugins of the phone stand-in (stubs/Device) send to Unity.</summary>
    class NativePluginMessageProvider : INativePluginMessageProvider
    {
        readonly Subject<string> messages = new Subject<string>();
        public NativePluginMessageProvider() { AndroidDevice.Phone.MessageToUnity += messages.OnNext; }
        public IObservable<string> OnNativePluginMessageReceived => messages;
    }
}
