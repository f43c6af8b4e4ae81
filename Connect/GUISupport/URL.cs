/*
 * URL wrapper that requires a non-empty string, plus extension helpers for file paths and file
 * URLs and for finding a view model in a composite.
 */
using System;
using System.Linq;
using Connect.Utilities.Assertions;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace Connect.GUISupport {
	public class URL {
		URL() { }

		public URL(string url)
		{
			Assert.IsNotNullOrEmpty(url);
			Url = url;
		}

		public string Url { get; }
	}

	public static class ExtensionMethods
	{
		public static URL ToURL(this string filePath) {
			return filePath.StartsWith("http") ? new URL(filePath) : new URL($"file:///{filePath}");
		}

		[CanBeNull]
		public static string ToFilePath([CanBeNull] this URL fileURL) {
			if (fileURL == null) {
				return null;
			}
			Assert.That(fileURL.Url.StartsWith("file:///"));
			return fileURL.Url.Substring(8);
		}

		[CanBeNull]
		public static TViewModel As<TViewModel>([CanBeNull] this ViewModel viewModel) where TViewModel: ViewModel
		{
			var tViewModel = viewModel as TViewModel;
			if (tViewModel != null) {
				return tViewModel;
			}
			// Otherwise searches a composite's members, and SingleOrDefault throws if more than
			// one member matches.
			return (viewModel as CompositeViewModel)?.ViewModels.SingleOrDefault(x => x is TViewModel) as TViewModel;
		}

		public static void DisposeWith(this IDisposable @this, ViewModel model) {
			model.AddSubscriptions(@this);
		}

		public static IObservable<T> OfType<T>(this IObservable<ViewModel> @this)
		{
			return @this.OfType<ViewModel, T>();
		}
	}
}
