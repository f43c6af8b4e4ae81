/*
 * Provides the notebook background as a reactive texture that views can subscribe to.
 */
using System.IO;
using Connect.GUISupport;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.Startup
{
	public static class NotebookBackground
	{
		public static string FilePath => Storage.PersistentFilePath("Resources/notebook_background.png");


		public static ReactiveProperty<UnityEngine.Texture2D> Texture { get; }


		/// <summary>
		/// Runs once before first use: a previously saved file wins over the bundled default, so a
		/// copy made by UpdateFromFile survives restarts.
		/// </summary>
		static NotebookBackground()
		{
			if (File.Exists(FilePath))
			{
				Texture = TextureUtils.LoadFromURL(FilePath.ToURL()).ToReactiveProperty();
			}
			else
			{
				Texture = TextureUtils.LoadFromAsset("DefaultTextures/notebook_default_background").ToReactiveProperty();
			}
		}


		public static void UpdateFromFile(URL fileURL)
		{
			File.Copy(fileURL.ToFilePath(), FilePath, true);
			TextureUtils.LoadFromURL(fileURL).Subscribe(Texture);
		}
	}
}
