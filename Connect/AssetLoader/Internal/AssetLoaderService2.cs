/*
 * Class that implements IAssetLoaderService2's update-all, single-asset and bundle-loading
 * members. Each of them throws NotImplementedException when called rather than returning an
 * observable.
 */
using System;
using Connect.Files;
using UniRx;

namespace Connect.AssetLoader.Internal
{
	internal class AssetLoaderService2 : IAssetLoaderService2
	{
		public IObservable<DownloadProgress> TryUpdateAllAssetBundles()
		{
			throw new NotImplementedException();
		}

		public IObservable<T> LoadSingleAsset<T>(string assetBundleRelativePath, string assetPath = null) where T : UnityEngine.Object
		{
			throw new NotImplementedException();
		}

		public IObservable<IAssetBundle> LoadAssetBundle(string relativePath, bool loadAllAssets = true, bool loadImmediately = false)
		{
			throw new NotImplementedException();
		}
	}
}
