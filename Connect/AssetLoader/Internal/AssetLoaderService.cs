/*
 * Derives the relevant load levels from two app settings and reports whether their bundles are
 * present. LoadAssetBundle waits until the relevant bundles count as downloaded, or with
 * loadImmediately just the requested one. It then downloads that bundle and loads it through
 * AssetBundleDownloader. LoadSingleAsset loads one asset from a bundle and releases the bundle
 * handle afterwards.
 */
namespace Connect.AssetLoader.Internal
{
	using AssetLoader;
	using Files;
	using static Networking.FileDownload;
	using Persistence.Entities;
	using Settings;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
	using UnityBridge.Provider;
	using Utilities.Collections;
	using Utilities.ExtensionMethods;
	using Utilities.ExtensionMethods.Reactive;
	using Zenject;

	internal partial class AssetLoaderService : IAssetLoaderService
	{
		/// <summary>
		/// Holds only MainMenu until Init replaces it from the settings.
		/// </summary>
		readonly ReactiveList<LoadLevel> _relevantLoadLevels = new ReactiveList<LoadLevel>(LoadLevel.MainMenu);

		[Inject] AssetBundleDownloader AssetBundleDownloader;
		[Inject] AssetBundleDownloader2 AssetBundleDownloader2;
		[Inject] ILoadLevelAssetBundleProvider LoadLevelAssetBundleProvider;
		[Inject] AppSettings AppSettings;

		[Inject]
		void Init()
		{
			// Example: the media setting is not LoadNew and the home setting is LoadNew, which
			// gives [MainMenu, Content]. MainMenu is always included.
			AppSettings.LoadLevelMedia.IsNot(LoadLevelLoadType.LoadNew)
				.CombineLatest(AppSettings.LoadLevelHome.IsNot(LoadLevelLoadType.LoadNew), (hasMedia, hasHome) =>
				{
					var loadLevels = new List<LoadLevel>() {LoadLevel.MainMenu};
					if (hasMedia) loadLevels.Add(LoadLevel.Content);
					if (hasHome) loadLevels.Add(LoadLevel.Home);
					return loadLevels;
				})
				.Subscribe(loadLevels => _relevantLoadLevels.Value = loadLevels);
		}

		public IObservable<bool> HasDownloadedRelevantAssets()
		{
			return _relevantLoadLevels.Then(loadLevels =>
			{
				// An empty list counts as not downloaded.
				return !loadLevels.Any() ? false.YieldObservable() : HasDownloadedAssets(loadLevels);
			});
		}

		public IObservable<DownloadProgress> DownloadRelevantAssets(bool forceDownload) => DownloadAssetBundles(_relevantLoadLevels.Value, forceDownload);

		IObservable<bool> HasDownloadedAssets(IEnumerable<string> relPaths)
		{
			// A path counts as present if it is in the latest downloaded list or in
			// ExistingPrefabs. The check re-runs whenever DownloadedPrefabs emits.
			var prefabSets = AssetBundleDownloader2.DownloadedPrefabs.Select(list => list.Concat(AssetBundleDownloader2.ExistingPrefabs).ToHashSet());
			return prefabSets.Select(set => relPaths.All(set.Contains));
		}

		public IObservable<IAssetBundle> LoadAssetBundle(string relativePath, bool loadAllAssets, bool loadImmediately)
		{
			// FirstTrue holds everything back until the check first reports true.
			return (loadImmediately ? HasDownloadedAssets(relativePath.Yield()) : HasDownloadedRelevantAssets())
				.FirstTrue().ContinueWith(() =>
				{
					var downloading = AssetBundleDownloader.DownloadAssetBundles(new[] {relativePath});
					var load = AssetBundleDownloader.LoadAssetBundle(relativePath, loadAllAssets);
					// The load observable is created right away but is continued only after the
					// download completes.
					return downloading.ContinueWith(() => load);
				});
		}

		public IObservable<T> LoadSingleAsset<T>(string assetBundleRelativePath, string assetPath = null) where T : UnityEngine.Object
		{
			return LoadAssetBundle(assetBundleRelativePath, false, false).Then(ab =>
			{
				// The handle is disposed after the asset arrives or on error, so the lock is not
				// held.
				return ab.LoadSingle<T>(assetPath).Do(a => ab.Dispose()).DoOnError(_ => ab.Dispose());
			});
		}
	}
}
