/*
 * Public entry point for file handling, injected by Zenject. Lookups, adding local files and
 * upload queuing go to FileRepository. Download requests and the download permission flag go to
 * FileDownloader. FileService itself holds no state.
 */
using System;
using Connect.GUISupport;
using Connect.Persistence;
using Connect.Utilities.Assertions;
using UniRx;
using Zenject;
using UnityEngine.Networking;
using Connect.Files.Internal;

namespace Connect.Files
{
	public interface IFileService
	{
		IObservable<URL> GetURL (Guid id);
		Guid AddFileToUpload (URL fileURL);
		Guid AddFileWithoutUpload (URL fileURL);
		IObservable<DownloadProgress> DownloadFiles (Paths[] paths, bool forceDownload);
		IReadOnlyReactiveProperty<bool> IsDownloadingAllowed { get; }
	}

	internal class FileService : IFileService
	{
		[Inject]
		private FileRepository FileRepository;

		[Inject]
		private FileDownloader FileDownloader;

		/// <summary>
		/// The assertion rejects an empty id before any repository lookup. The URL is then
		/// projected from the File record that GetFile emits.
		/// </summary>
		public IObservable<URL> GetURL (Guid id)
		{
			Assert.That(id != Guid.Empty);

			return FileRepository
				.GetFile(id)
				.Select(x => x.URL);
		}

		public Guid AddFileToUpload (URL fileURL)
		{
			return FileRepository.AddFileToUpload(fileURL);
		}
		
		public Guid AddFileWithoutUpload (URL fileURL)
		{
			return FileRepository.AddFileWithoutUpload(fileURL);
		}

		public IObservable<DownloadProgress> DownloadFiles(Paths[] paths, bool forceDownload)
		{
			return this.FileDownloader.DownloadFiles(paths, forceDownload);
		}

		public IReadOnlyReactiveProperty<bool> IsDownloadingAllowed => this.FileDownloader.IsDownloadingAllowed;
	}
}
