/*
 * Reference-counts one asset bundle file. Lock raises the count and locks every dependency first.
 * It then waits for DownloadStatus to reach Finished, loads the file into memory when the count
 * left zero, and emits once the bundle is set. Unlock lowers the count. At zero it starts a
 * one-minute timer that unloads the bundle if nobody has locked it again. Dispose unlocks this
 * bundle and disposes each dependency, so it undoes exactly one Lock. Local and server paths are
 * built from the build's branch name and the platform.
 */
namespace Connect.AssetLoader.Internal
{
	using System;
	using System.Linq;
	using UniRx;
	using Files;
	using Logging;
	using UnityBridge;
	using UnityEngine;
	using Utilities.ExtensionMethods.Reactive;
	using Zenject;
	using Assert = Utilities.Assertions.Assert;

	internal class AssetBundleWrapper : IAssetBundle, IDisposable
	{
		public enum DownloadStatusType
		{
			NotStarted,
			InProgress,
			Finished
		}

		/// <summary>
		/// Passed to Unload when the timer fires, so true also destroys objects already loaded from
		/// the bundle.
		/// </summary>
		public bool DestroyAssetsOnDispose { get; set; } = false;
		/// <summary>
		/// Starts as Finished, so Lock goes straight on to loading unless something sets another
		/// status.
		/// </summary>
		public ReactiveProperty<DownloadStatusType> DownloadStatus { get; } = new ReactiveProperty<DownloadStatusType>(DownloadStatusType.Finished);

		readonly ReactiveProperty<AssetBundle> _assetBundle;
		readonly string _relPath;
		int _lockCount;
		bool _loadAllAssetsOnce;
		/// <summary>
		/// Set after the first full preload and never cleared, so a reload after the timer unloads
		/// the bundle skips the preload.
		/// </summary>
		bool _loadedAllAssetsOnce;
		/// <summary>
		/// Stops a second LoadFromFileAsync while one is still pending.
		/// </summary>
		bool _currentlyLoading;
		IDisposable _unloadTimer;

		public AssetBundleWrapper(string relPath, AssetBundleWrapper[] dependencies)
		{
			_assetBundle = new ReactiveProperty<AssetBundle>();
			_relPath = relPath;
			Dependencies = dependencies;
		}

		public void Dispose()
		{
			Unlock();
			foreach (var dependency in Dependencies) dependency.Dispose();
		}

		public IObservable<T> LoadSingle<T>(string path = null) where T : UnityEngine.Object
		{
			// Reads _assetBundle.Value directly, so call this only after Lock has emitted and
			// before the unload timer fires.
			return path == null ? LoadAll<T>().Select(arr => arr.Single())
				: _assetBundle.Value.LoadAssetAsync<T>(path).AsAsyncOperationObservable().Select(op => (T)op.asset).LogError($"Error when loading Asset from {_relPath}: {{0}}");
		}

		public IObservable<T[]> LoadAll<T>() where T : UnityEngine.Object
		{
			return _assetBundle.Value.LoadAllAssetsAsync<T>().AsAsyncOperationObservable().Select(op => op.allAssets.Cast<T>().ToArray())
				.LogError($"Error when loading Assets from {_relPath}: {{0}}");
		}

		public AssetBundleWrapper[] Dependencies { get; }

		public IObservable<IAssetBundle> Lock(bool loadAllAssets)
		{
			_loadAllAssetsOnce |= loadAllAssets;
			// Decided before the increment, so only the call that takes the count from 0 to 1
			// starts a load. A second Lock sees 1 and just waits for the bundle.
			var shouldLoad = _lockCount == 0;
			_lockCount++;
			// Dependencies are locked with true, so their assets are fully preloaded, and all of
			// them must be ready before this bundle loads.
			return Dependencies.Select(d => d.Lock(true)).WhenAll().Then(_ => DownloadStatus.First(ds => ds == DownloadStatusType.Finished)).Then(ds =>
			{
				if (shouldLoad) LoadIntoMemory();
				return _assetBundle.First(ab => ab != null).Select(ab => (IAssetBundle) this);
			}).DoOnCancel(Unlock);
		}

		public void Unlock()
		{
			Assert.That(_lockCount > 0);
			_lockCount--;
			if (_lockCount > 0) return;
			_unloadTimer?.Dispose();
			// The Where re-check keeps the bundle in memory if it was locked again within the
			// minute.
			_unloadTimer = Observable.Timer(TimeSpan.FromMinutes(1)).Where(_ => _lockCount == 0).Subscribe(_ =>
			{
				_assetBundle.Value?.Unload(DestroyAssetsOnDispose);
				_assetBundle.Value = null;
			});
		}

		void LoadIntoMemory()
		{
			// The bundle is still resident or already loading, so only the pending unload is
			// cancelled. Waiting Lock calls pick it up through _assetBundle.
			if (_assetBundle.Value != null || _currentlyLoading)
			{
				_unloadTimer?.Dispose();
				return;
			}

			try
			{
				_currentlyLoading = true;
				UnityEngine.AssetBundle.LoadFromFileAsync(LocalFilePath)
						.AsAsyncOperationObservable()
						.Select(op => op.assetBundle)
						.ContinueWith(ab => LoadAllOnce(ab))
						.LogError($"Error when loading AssetBundle {_relPath}: {{0}}")
						.Subscribe(assetBundle => _assetBundle.Value = assetBundle, () => _currentlyLoading = false);
			}
			catch
			{
				// If building the load chain throws, the flag is cleared and the load is retried
				// on the next frame.
				_currentlyLoading = false;
				Observable.NextFrame().Subscribe(LoadIntoMemory);
			}
		}

		IObservable<AssetBundle> LoadAllOnce(AssetBundle ab)
		{
			// Preloads all assets only on the first load where some caller asked for it. Otherwise
			// the bundle is passed through unchanged.
			if (!_loadAllAssetsOnce || _loadedAllAssetsOnce) return ab.YieldObservable();
			_loadedAllAssetsOnce = true;
			return ab.LoadAllAssetsAsync().AsAsyncOperationObservable().Select(a => ab);
		}

		static string Platform => Device.IsMobile ? "Android" : "Standalone";
		static string GitBranch => Context.BuildConfiguration.GitBranch;

		/// <summary>
		/// For example, relPath "ui/menu" on mobile gives
		/// AssetBundles/&lt;branch&gt;/Android/ui/menu under persistent storage.
		/// </summary>
		static string Local(string relPath) => Storage.PersistentFilePath($"AssetBundles/{GitBranch}/{Platform}/{relPath}");

		static string Cloud(string relPath)
			=> $"{Utilities.Singleton<Configuration.GlobalConfiguration>.Instance.ConnectServer.Protocol}" +
				$"://{Utilities.Singleton<Configuration.GlobalConfiguration>.Instance.ConnectServer.URL}" +
				$":{Utilities.Singleton<Configuration.GlobalConfiguration>.Instance.ConnectServer.Port}" +
				$"/static/AssetBundles/{GitBranch}/{Platform}/{relPath}";

		static string Manifest(string path) => path + ".manifest";

		public string LocalFilePath => Local(_relPath);
		public string LocalManifestPath => Manifest(LocalFilePath);
		public string CloudFilePath => Cloud(_relPath);
		public string CloudManifestPath => Manifest(CloudFilePath);
	}
}
