/*
 * Texture loading, resizing and cropping helpers. Loaders return observables that start work on
 * subscription. Downloaded textures are destroyed when their subscription ends, so callers keep
 * the subscription for as long as they show the texture. Resizing and cropping draw into a
 * temporary RenderTexture and read the pixels back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Connect.Logging;
using Connect.UnityBridge;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using Utilities = Connect.Utilities.ExtensionMethods.Extensions;

namespace Connect.GUISupport {
	public static class TextureUtils
	{
		public static ScaledTextureLoader Wrap(
			[NotNull] Func<Texture2D, /*tex*/ int /*res*/, IObservable<Texture2D>> textureDataCreator)
		{
			// Each subscription borrows a square texture of side res from the pool and lets the
			// creator fill it. The texture goes back to the pool on dispose. Only values and
			// errors are forwarded, not completion.
			return new ScaledTextureLoader(res => {
				return Observable.Create<Texture2D>(observer =>
				{
					var tex = GetFromCache(res);
					return StableCompositeDisposable.Create(
						textureDataCreator(tex, res).Subscribe(observer.OnNext, observer.OnError),
						Disposable.Create(() => ReturnToCache(tex)));
				});
			});
		}

		public struct IntSize2 { 
			public int w, h;
			public IntSize2(int w, int h) { this.w = w; this.h = h; }
		}

		[NotNull]
		public static IObservable<Texture2D> LoadFromAsset(string assetPath)
		{
			// Yields null if the asset at the path is not a Texture2D.
			return Resources
				.LoadAsync(assetPath)
				.AsAsyncOperationObservable()
				.Select(op => op.asset as Texture2D);
		}

		[NotNull]
		public static IObservable<Texture2D> LoadFromURL([CanBeNull] URL url)
		{
			// A null URL gives an observable that never emits or completes.
			if (url == null) {
				return Observable.Never<Texture2D>();
			}
			return Observable.Create<Texture2D>(observer => {
				Texture2D loadedTexture = null;
				// Download errors are logged and end the sequence without an error. The texture
				// belongs to the subscription.
				return StableCompositeDisposable.Create(
					ObservableWWW.GetWWW(url.Url)
						.Select(x => {
							var tex = x.textureNonReadable;
							tex.name = url.Url;
							return tex;
						})
						.CatchIgnore((Exception ex) => Log.Error("Error loading texture from {url}: {ex}", url, ex))
						.Subscribe(tex => {
							observer.OnNext(tex);
							loadedTexture = tex;
						}),
					Disposable.Create(() => {
						// Destroys the downloaded texture when the subscription is disposed.
						if (loadedTexture != null) {
							UnityEngine.Object.Destroy(loadedTexture);
						}
					}));
			});
		}

		public static IObservable<URL> GetRescaledImageURL(URL url, int resolution)
		{
			var filePath = url.ToFilePath();
			var scaledPath = Storage.PersistentFilePath($@"ScaledTextures/{resolution}/{filePath.Replace(":", "")}");
			scaledPath = Path.ChangeExtension(scaledPath, ".png");
			// On a miss, the image is fetched, scaled in place, saved and destroyed. Later calls
			// find the file and return at once.
			if (!File.Exists(scaledPath)) {
				return ObservableWWW.GetWWW(url.Url).Select(www => {
					var tex = www.texture;
					tex.RescaleWithAspectRatio(resolution);
					File.WriteAllBytes(scaledPath, tex.EncodeToPNG());
					UnityEngine.Object.Destroy(tex);
					return scaledPath.ToURL();
				});
			}
			return Observable.Return(scaledPath.ToURL());
		}

		[NotNull]
		public static ScaledTextureLoader LoadScaledFromURL([NotNull] IObservable<URL> url)
		{
			return new ScaledTextureLoader((res) => {
				// Each URL the source emits is loaded at the requested resolution through the
				// single-URL overload.
				return url
					.Select(LoadScaledFromURL)
					.Then(loader => loader(res));
			});
		}

		[NotNull]
		public static ScaledTextureLoader LoadScaledFromURL([CanBeNull] URL url)
		{
			return new ScaledTextureLoader((res) => {
				// A null URL gives an empty sequence. Otherwise, the cached rescaled file is
				// opened through LoadFromURL.
				return url == null
					? Observable.Empty<Texture2D>()
					: GetRescaledImageURL(url, res).Then(LoadFromURL);
			});
		}

		/// <summary>
		/// Pool of square textures keyed by side length, filled by ReturnToCache and drained by
		/// GetFromCache.
		/// </summary>
		static readonly Dictionary<int, Stack<Texture2D>> _textureCache = new Dictionary<int, Stack<Texture2D>>();

		public static Texture2D FromBytes(int width, int height, TextureFormat format, byte[] bytes)
		{
			// Rows are reversed before upload to match Unity's bottom-up raw layout. Apply then
			// drops the CPU copy, so the result is not readable.
			var tex = new Texture2D(width, height, format, false);
			tex.LoadRawTextureData(FlippedPixels(bytes, width, height, BytesPerPixel(format)));
			tex.Apply(false, true);
			return tex;
		}

		static byte[] FlippedPixels(byte[] pixels, int width, int height, int bytesPerPixel)
		{
			// Holds the bytes per row; width 2 at 4 bytes per pixel gives 8. Row l lands at row
			// height-1-l.
			var lineN = width * bytesPerPixel;
			var ret = new byte[width * height * bytesPerPixel];
			for (var l = 0; l < height; ++l) {
				Array.Copy(pixels, l*lineN, ret, (height-1-l)*lineN, lineN);
			}
			return ret;
		}

		static int BytesPerPixel(TextureFormat format)
		{
			switch (format) {
				case TextureFormat.RGBA32:
				case TextureFormat.ARGB32: return 4;
				default: throw new NotImplementedException();
			}
		}

		public static Texture2D LoadFromJPG(byte[] jpegBytes)
		{
			var texture = new Texture2D(0, 0);
			texture.LoadImage(jpegBytes);
			return texture;
		}

		// https://answers.unity.com/questions/1047144/how-to-resize-a-texture2d-while-keeping-its-aspect.html
		public static Texture2D RescaleWithAspectRatio(this Texture2D tex, int maxSize, FilterMode filterMode = FilterMode.Trilinear)
		{
			// The longer side becomes maxSize and the other scales in proportion with integer
			// division, so 1000x500 at 256 gives 256x128. Textures already within the limit are
			// returned untouched.
			int w = maxSize, h = maxSize;
			if (tex.width <= w && tex.height <= h) {
				return tex;
			}

			if (tex.width > tex.height) {
				h = (h * tex.height)/tex.width;
			} else {
				w = (w * tex.width)/tex.height;
			}

			tex.filterMode = filterMode;
			tex.Apply(false);
			var rt = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);
			RenderTexture.active = rt;
			GL.LoadPixelMatrix(0, 1, 1, 0);
			GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
			Graphics.DrawTexture(new Rect(0, 0, 1, 1), tex);
	
			// The input texture itself is resized and overwritten, so callers get the same
			// instance back.
			tex.Resize(w, h);
			tex.ReadPixels(new Rect(0, 0, w, h), 0, 0, false);
			tex.Apply(false);
			RenderTexture.active = null;
			rt.Release();
			return tex;
		}

		public static Texture2D Crop(this Texture2D src, Rect normalizedSrcRect)
		{
			return src.Crop(normalizedSrcRect, new IntSize2((int)Math.Round(src.width * normalizedSrcRect.width), (int)Math.Round(src.height * normalizedSrcRect.height)));
		}

		public static Texture2D Crop(this Texture2D src, Rect normalizedSrcRect, IntSize2 targetSize)
		{
			// normalizedSrcRect uses 0..1 texture coordinates. That region is stretched to
			// targetSize and read into a new ARGB32 texture, and src is not changed.
			var rt = new RenderTexture(targetSize.w, targetSize.h, 0);
			RenderTexture.active = rt;
			GL.LoadPixelMatrix(0, 1, 1, 0);
			GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
			Graphics.DrawTexture(new Rect(0, 0, 1, 1), src, normalizedSrcRect, 0, 0, 0, 0);
			var tex = new Texture2D(targetSize.w, targetSize.h, TextureFormat.ARGB32, false);
			tex.ReadPixels(new Rect(0, 0, targetSize.w, targetSize.h), 0, 0, false);
			tex.Apply();
			RenderTexture.active = null;
			rt.Release();
			return tex;
		}

		public static Texture2D CropToSquare(this Texture2D tex, int size)
		{
			var w = tex.width;
			var h = tex.height;
			// A square no larger than size is returned as is, not copied.
			if (w == h && w <= size) {
				return tex;
			}
			// Keeps the centred square of the shorter side and scales it to size; a 400x600 image
			// keeps y from 1/6 to 5/6. Larger squares take the else branch and use the full rect.
			if (w < h) {
				return tex.Crop(new Rect(0, (h - w) / 2f / h, 1f, 1f*w/h), new IntSize2(size, size));
			} else {
				return tex.Crop(new Rect((w - h) / 2f / w, 0, 1f*h/w, 1f), new IntSize2(size, size));
			}
		}


		static void ReturnToCache([CanBeNull] Texture2D texture)
		{
			// Ignores null and destroys non-square textures, because the pool holds only squares.
			if (texture == null) {
				return;
			}
			var l = texture.width;
			if (l != texture.height) {
				UnityEngine.Object.Destroy(texture);
				return;
			}
			texture.name = $"Texture Cache ({texture.width}x{texture.height})";
			Stack<Texture2D> stack;
			if (_textureCache.TryGetValue(l, out stack)) {
				stack.Push(texture);
			} else {
				_textureCache[l] = new Stack<Texture2D>(texture.Yield());
			}
		}

		static Texture2D GetFromCache(int textureSize)
		{
			Stack<Texture2D> stack;
			if (_textureCache.TryGetValue(textureSize, out stack) && stack.Count > 0) {
				return stack.Pop();
			} else {
				return new Texture2D(textureSize, textureSize, TextureFormat.RGBA32, false);
			}
		}
	}
}
