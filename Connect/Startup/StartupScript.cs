/*
 * Boots the client: Initialize configures logging, JSON defaults and core services, registers the
 * Unity providers handed in through InitializationContext, routes Unity and unhandled errors into
 * Log, and starts a background check for a newer splash screen image. Start then resolves every
 * registered pre-login initializer and runs it.
 */
using System;
using System.IO;
using System.Linq;
using Connect.Common.Interfaces;
using Connect.Configuration;
using Connect.DependencyInjection;
using Connect.Logging;
using Connect.LoggingImpl.Loggers;
using Connect.Networking;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Settings;
using Connect.ThreadSupport;
using Connect.TranslationImpl;
using Connect.UnityBridge;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UniRx;
using UnityEngine;
using LogType = UnityEngine.LogType;
using ILogger = Connect.Logging.ILogger;

namespace Connect.Startup
{
	public class InitializationContext
	{
		public BuildConfiguration BuildConfiguration;
		public UnityBridgeProviders UnityBridgeProviders;
	}

	public class UnityBridgeProviders
	{
		public IAudioClipProvider AudioClipProvider;
		public IContactColorsProvider ContactColorsProvider;
		public IContactSpritesProvider ContactSpritesProvider;
		public IFirebaseProvider FirebaseProvider;
		public IFocusObjectProvider FocusObjectProvider;
		public IGameSpritesProvider GameSpritesProvider;
		public IHardwareButtonProvider HardwareButtonProvider;
		public ILoadLevelAssetBundleProvider LoadLevelAssetBundleProvider;
		public IMobileKeyboardProvider MobileKeyboardProvider;
		public INativePluginMessageProvider NativePluginMessageProvider;
		public INetworkSpriteProvider NetworkSpriteProvider;
		public INotificationCountSpriteProvider NotificationCountSpriteProvider;
		public IProfilePlaceholderProvider ProfilePlaceholderProvider;


		/// <summary>
		/// Each provider is registered under its interface type, so later Injector.Resolve calls,
		/// such as the one for IFirebaseProvider in Initialize, find it.
		/// </summary>
		internal void RegisterWithInjector()
		{
			Injector.RegisterInstance<IAudioClipProvider>(AudioClipProvider);
			Injector.RegisterInstance<IContactColorsProvider>(ContactColorsProvider);
			Injector.RegisterInstance<IContactSpritesProvider>(ContactSpritesProvider);
			Injector.RegisterInstance<IFirebaseProvider>(FirebaseProvider);
			Injector.RegisterInstance<IFocusObjectProvider>(FocusObjectProvider);
			Injector.RegisterInstance<IGameSpritesProvider>(GameSpritesProvider);
			Injector.RegisterInstance<IHardwareButtonProvider>(HardwareButtonProvider);
			Injector.RegisterInstance<ILoadLevelAssetBundleProvider>(LoadLevelAssetBundleProvider);
			Injector.RegisterInstance<IMobileKeyboardProvider>(MobileKeyboardProvider);
			Injector.RegisterInstance<INativePluginMessageProvider>(NativePluginMessageProvider);
			Injector.RegisterInstance<INetworkSpriteProvider>(NetworkSpriteProvider);
			Injector.RegisterInstance<INotificationCountSpriteProvider>(NotificationCountSpriteProvider);
			Injector.RegisterInstance<IProfilePlaceholderProvider>(ProfilePlaceholderProvider);
		}
	}

	public static class StartupScript
	{
		public static void Initialize(InitializationContext context)
		{
			// Build configuration and minimum log level are set before anything else in this
			// method logs.
			Context.BuildConfiguration = context.BuildConfiguration;
			Log.MinimumLogLevel = Singleton<GlobalConfiguration>.Instance.LogLevel.Get();

			// Release builds log only to file; other builds also write to the Unity console.
			if (context.BuildConfiguration.IsReleaseBuild)
			{
				Log.Loggers = new ILogger[]
				{
					Singleton<FileLogger>.Instance,
				};
			}
			else
			{
				Log.Loggers = new ILogger[]
				{
					Singleton<UnityLogger>.Instance,
					Singleton<FileLogger>.Instance
				};
			}


			// Default Json.NET settings: enums as strings, the custom resolver below, and
			// reference loops skipped instead of throwing.
			JsonConvert.DefaultSettings = (() =>
			{
				JsonSerializerSettings settings = new JsonSerializerSettings();
				settings.Converters.Add(new StringEnumConverter());
				settings.ContractResolver = new JsonContractResolver();
				settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
				return settings;
			});

			Device.Initialize();
			Storage.Initialize();
			UnityBridge.MainThread.Initialize();

			// Subscribing with no handlers starts a zero-delay timer and a single reachability
			// check; their results are discarded.
			Observable.Timer(TimeSpan.Zero).Subscribe();
			NetworkStatus.IsServerReachable.Take(1).Subscribe();

			// Providers must be registered before the firebase provider is resolved below.
			context.UnityBridgeProviders.RegisterWithInjector();

			Database.Alter(db =>
			{
			});

			JsonTranslator.Initialize();
			BackgroundWorkerThread.Start();
			TLSHelper.SetupCertificatePinning();

			var firebaseProvider = Injector.Resolve<IFirebaseProvider>();
			var sessionWebService = Injector.Resolve<SessionWebService>();
			// Each token the provider reports is passed to the session web service through
			// RefreshFirebaseToken.
			firebaseProvider.OnTokenReceived.Then(s => sessionWebService.RefreshFirebaseToken(s)).Subscribe();
			// Keeps running when unfocused only on non-mobile devices.
			Application.runInBackground = !Device.IsMobile;

			Log.Information("Client started on {model} {type} (DebugBuild = {isDebugBuild})", Device.Model, Device.Type, Context.BuildConfiguration.IsDebugBuild);

			//Log unhandled exceptions
			AppDomain.CurrentDomain.UnhandledException += (sender, args) => { Log.Error("Unhandled Exception: {ex}", args.ExceptionObject); };

			//Log unity debugs
			Log.Verbose("Registering Exception Handler");
			// Forwards Unity's own log output into Log, skipping messages outside play mode and
			// those that UnityLogger.EatLogMessage claims.
			Application.logMessageReceived += (logString, stackTrace, logType) =>
			{
				if (Application.isPlaying == false)
					return;

				if (UnityLogger.EatLogMessage(logString))
					return;

				// Errors, asserts and exceptions map to Error, warnings to Warning, plain logs to
				// Debug; any other LogType throws inside the callback.
				LogLevel level = new LogLevel();

				switch (logType)
				{
					case LogType.Error:
					case LogType.Assert:
					case LogType.Exception:
						level = LogLevel.Error;
						break;

					case LogType.Warning:
						level = LogLevel.Warning;
						break;

					case LogType.Log:
						level = LogLevel.Debug;
						break;

					default:
						throw new ArgumentOutOfRangeException("logType", logType, null);
				}

				// Writing is deferred to the next frame and carries Unity's log type and stack
				// trace as extra data.
				Observable.NextFrame().Subscribe(_ => { Log.LogInternal(level, logString, new UnityLogData() {LogType = logType, StackTrace = stackTrace}); });
			};

			Injector.ResolveAll<IInitializePreLogin>();

			string texturePath = ViewModels.SplashScreen.BackgroundTexturePath;
			// A missing local image counts as DateTime.MinValue, so any server timestamp is newer
			// and triggers a download.
			DateTime localTime = File.Exists(texturePath) ? new FileInfo(texturePath).LastWriteTimeUtc : DateTime.MinValue;

			string language = Singleton<GlobalConfiguration>.Instance.SelectedLanguage.Get();
			// Only German keeps its own image; any other selection, for example French, requests
			// English.jpg.
			if (language != "Deutsch")
				language = "English";

			string url = Singleton<GlobalConfiguration>.Instance.ConnectServer.MakeURL($"static/Resources/SplashScreen/{language}.jpg");

			// A failed last-modified lookup yields MinValue, which never beats localTime, so
			// nothing downloads; otherwise the file is fetched only when the server time is
			// strictly newer, so an equal timestamp also skips the download.
			FileDownload.GetLastModifiedTime(url)
				.Catch((Exception ex) => DateTime.MinValue.YieldObservable()) /* Catch and continue the following */
				.Where(cloudTime => cloudTime > localTime)
				.Then(_ => FileDownload.Start(url, texturePath))
				.Subscribe(progress => { });
		}


		/// <summary>
		/// Resolves every IInitializePreLogin implementation and calls Initialize on each in the
		/// order returned.
		/// </summary>
		public static void Start()
		{
			Injector.ResolveAll<IInitializePreLogin>().ForEach(pre => pre.Initialize());
		}


		/// <summary>
		/// Contract resolver for the default JSON settings: UnityEngine types serialize with no
		/// properties, and any type named FileDTO loses its Content property.
		/// </summary>
		public class JsonContractResolver : DefaultContractResolver
		{
			protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
			{
				if (type.Namespace?.StartsWith("UnityEngine") == true)
					return new System.Collections.Generic.List<JsonProperty>();

				var items = base.CreateProperties(type, memberSerialization);
				if (type.Name == "FileDTO")
				{
					items = items.Where(x => x.PropertyName != "Content").ToList();
				}

				return items;
			}
		}
	}
}
