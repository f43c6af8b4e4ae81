/*
 * Holds the splash screen background, loaded once at type initialization from the file
 * StartupScript downloads to, or from the bundled default asset when that file is absent.
 */
using System.IO;
using Connect.GUISupport;
using Connect.UnityBridge;
using UniRx;

namespace Connect.Startup.ViewModels
{
	public static class SplashScreen
	{
		public static readonly string BackgroundTexturePath = Storage.PersistentFilePath("Resources/splashscreen.png");

		public static ReactiveProperty<UnityEngine.Texture2D> BackgroundTexture { get; } = GetSplashScreenTexture();

		private static ReactiveProperty<UnityEngine.Texture2D> GetSplashScreenTexture()
		{
			if (File.Exists(BackgroundTexturePath))
				return TextureUtils.LoadFromURL(BackgroundTexturePath.ToURL()).ToReactiveProperty();

			// The asset is cast with as, so a missing or non-texture asset yields a null value.
			return UnityEngine.Resources.LoadAsync("DefaultTextures/default_splashscreen").AsAsyncOperationObservable().Select(op => op.asset as UnityEngine.Texture2D).ToReactiveProperty();
		}
	}
}
