/*
 * Serves square crops of one remote image at several sizes. The source is downloaded at most once
 * while in use, and each size's crop is shared through a ReplaySubject. Every subscription raises
 * a counter. When the last subscription ends, a five-minute timer starts, and a new subscription
 * cancels it. When the timer fires, Cleanup tears everything down, so the next request downloads
 * again.
 */
using System;
using System.Collections.Generic;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;

namespace Connect.GUISupport {
	public class CroppedTextureCache {
		IDisposable _unloadTimer;
		IDisposable _srcDisposable;

		/// <summary>
		/// Counts live subscriptions across all sizes, and Cleanup is scheduled when it drops back
		/// to zero.
		/// </summary>
		int _nSubscribers;

		ReplaySubject<Texture2D> _srcTexture = new ReplaySubject<Texture2D>();

		readonly Dictionary<int, ReplaySubject<Texture2D>> _cache
			= new Dictionary<int, ReplaySubject<Texture2D>>();

		readonly List<Texture2D> _texturesToCleanUp
			= new List<Texture2D>();

		readonly URL _srcUrl;

		public CroppedTextureCache(URL srcUrl) {
			_srcUrl = srcUrl;
		}

		/// <summary>The source texture cropped to a square of the given size; one shared copy per size while anyone
		/// subscribes, unloaded a while after the last one leaves.</summary>
		public IObservable<Texture2D> LoadCroppedAndScaled(int res)
		{
			return Observable.Create<Texture2D>(observer =>
			{
				RegisterSubscription();
				ReplaySubject<Texture2D> cropped;
				// The first request for a size starts the crop pipeline, and later requests only
				// replay its result.
				if (!_cache.TryGetValue(res, out cropped)) {
					cropped = new ReplaySubject<Texture2D>();
					_cache[res] = cropped;
					SrcTexture()
						.Select(tex => tex.CropToSquare(res))
						.Do(_texturesToCleanUp.Add)
						.Subscribe(cropped);
				}
				// Ending a subscription detaches the observer and decrements the counter.
				return StableCompositeDisposable.Create(
					cropped.Subscribe(observer),
					Disposable.Create(UnregisterSubscription));
			});
		}

		IObservable<Texture2D> SrcTexture()
		{
			if (_srcDisposable == null) {
				_srcDisposable = TextureUtils.LoadFromURL(_srcUrl)
					.Subscribe(_srcTexture);
			}
			return _srcTexture;
		}

		void RegisterSubscription() 
		{
			++_nSubscribers;
			_unloadTimer?.Dispose();
		}

		void UnregisterSubscription() 
		{
			if (--_nSubscribers == 0) {
				_unloadTimer = Observable.Timer(TimeSpan.FromMinutes(5))
					.Subscribe(_ => Cleanup());
			}
		}

		void Cleanup()
		{
			// Crops are destroyed along with their subjects, and the source subject is replaced so
			// that the next SrcTexture call starts a fresh download.
			_cache.ForEach(kv => kv.Value.Dispose());
			_cache.Clear();
			_texturesToCleanUp.ForEach(UnityEngine.Object.Destroy);
			_texturesToCleanUp.Clear();
			_srcDisposable.Dispose();
			_srcDisposable = null;
			_srcTexture.Dispose();
			_srcTexture = new ReplaySubject<Texture2D>();
			_unloadTimer = null;
		}
	}
}
