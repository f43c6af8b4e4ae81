/*
 * Provides the background for the notice shown when optional modules will not be downloaded, as a
 * reactive texture loaded from a saved file or, failing that, a bundled default.
 */
using System.IO;
using Connect.GUISupport;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.Startup
{
	public static class OptionalModuleNotLoadingInfoBackground
	{
		public static string FilePath => Storage.PersistentFilePath("Resources/optional_module_not_loading_info_background.png");


		public static ReactiveProperty<UnityEngine.Texture2D> Texture { get; }


		static OptionalModuleNotLoadingInfoBackground()
		{
			if (File.Exists(FilePath))
			{
				Texture = TextureUtils.LoadFromURL(FilePath.ToURL()).ToReactiveProperty();
			}
			else
			{
				Texture = TextureUtils.LoadFromAsset("DefaultTextures/Optional_Module_Not_Loaded").ToReactiveProperty();
			}
		}


		public static void UpdateFromFile(URL fileURL)
		{
			// File.Copy throws if the source is missing, in which case the next line is not
			// reached and Texture keeps its current image.
			File.Copy(fileURL.ToFilePath(), FilePath, true);
			TextureUtils.LoadFromURL(fileURL).Subscribe(Texture);
		}
	}
}
