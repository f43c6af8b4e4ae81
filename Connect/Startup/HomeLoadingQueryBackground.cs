/*
 * Keeps the home loading query background as a shared reactive texture. On first use it loads the
 * persisted copy if one exists, else the bundled default; UpdateFromFile overwrites that copy and
 * pushes the new image to subscribers.
 */
using System.IO;
using Connect.GUISupport;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.Startup
{
	public static class HomeLoadingQueryBackground
	{
		public static string FilePath => Storage.PersistentFilePath("Resources/xyz.png");


		public static ReactiveProperty<UnityEngine.Texture2D> Texture { get; }


		static HomeLoadingQueryBackground()
		{
			if (File.Exists(FilePath))
			{
				Texture = TextureUtils.LoadFromURL(FilePath.ToURL()).ToReactiveProperty();
			}
			else
			{
				Texture = TextureUtils.LoadFromAsset("DefaultTextures/connect_Home_screen").ToReactiveProperty();
			}
		}


		public static void UpdateFromFile(URL fileURL)
		{
			File.Copy(fileURL.ToFilePath(), FilePath, true);
			TextureUtils.LoadFromURL(fileURL).Subscribe(Texture);
		}
	}
}
