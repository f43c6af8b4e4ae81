/*
 * Two contracts for the asset loader. The first checks and downloads bundles grouped by load
 * level, and loads bundles or single assets from them as observables. The second drops the
 * load-level queries and offers one call that updates every bundle instead.
 */
namespace Connect.AssetLoader
{
	using System.Collections.Generic;
	using Files;
	using UniRx;
	using UnityBridge.Provider;

	public interface IAssetLoaderService
	{
		IObservable<bool> HasDownloadedRelevantAssets();
		IObservable<DownloadProgress> DownloadRelevantAssets(bool forceDownload);

		IObservable<bool> HasDownloadedAssets(IEnumerable<LoadLevel> loadLevels);
		IObservable<DownloadProgress> DownloadAssetBundles(IEnumerable<LoadLevel> loadLevels, bool forceDownload);

		IObservable<IAssetBundle> LoadAssetBundle(string relativePath, bool loadAllAssets = true, bool loadImmediately = false);

		/// <summary>
		/// If assetPath is left null, the wrapper shown loads the bundle's only asset of type T,
		/// and it errors if there is not exactly one.
		/// </summary>
		IObservable<T> LoadSingleAsset<T>(string assetBundleRelativePath, string assetPath = null) where T : UnityEngine.Object;
	}

	public interface IAssetLoaderService2
	{
		IObservable<DownloadProgress> TryUpdateAllAssetBundles();

		IObservable<T> LoadSingleAsset<T>(string assetBundleRelativePath, string assetPath = null) where T : UnityEngine.Object;

		IObservable<IAssetBundle> LoadAssetBundle(string relativePath, bool loadAllAssets = true, bool loadImmediately = false);
	}
}
