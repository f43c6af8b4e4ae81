/*
 * Checks for and downloads the asset bundles that a set of load levels needs, by first turning the
 * levels into one array of bundle names.
 */
namespace Connect.AssetLoader.Internal
{
	using Files;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityBridge.Provider;

	internal partial class AssetLoaderService
	{
		public IObservable<bool> HasDownloadedAssets(IEnumerable<LoadLevel> loadLevels)
		{
			return HasDownloadedAssets(AssetBundlesOf(loadLevels));
		}

		public IObservable<DownloadProgress> DownloadAssetBundles(IEnumerable<LoadLevel> loadLevels, bool forceDownload)
		{
			return AssetBundleDownloader2.DownloadAssetBundles(AssetBundlesOf(loadLevels), forceDownload);
		}

		string[] AssetBundlesOf(IEnumerable<LoadLevel> loadLevels)
		{
			// Distinct keeps a bundle shared by several levels from being handled twice.
			return loadLevels.SelectMany(LoadLevelAssetBundleProvider.GetAssetBundles).Distinct().ToArray();
		}
	}
}
