/*
 * Disposable handle to a loaded asset bundle that returns one asset, or every asset of a type, as
 * an observable.
 */
namespace Connect.AssetLoader
{
	using System;
	using UniRx;

	public interface IAssetBundle : IDisposable
	{
		bool DestroyAssetsOnDispose { get; set; }

		IObservable<T> LoadSingle<T>(string path = null) where T : UnityEngine.Object;
		IObservable<T[]> LoadAll<T>() where T : UnityEngine.Object;
	}
}
