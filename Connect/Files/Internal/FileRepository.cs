/*
 * Stores file records and their content locally and syncs them with the server. Added files are
 * copied into persistent storage under a new Guid and recorded as File entries. Files queued for
 * upload also get a FileToUpload entry. The uploader drains those entries one at a time whenever
 * the server is reachable, guarded by _uploading. Lookups try the cache, then the database, then a
 * server download that writes the content to disk and saves the record.
 */
using System;
using System.IO;
using System.Linq;
using Connect.GUISupport;
using Connect.Networking;
using Connect.Persistence;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated;
using Connect.ServerProxy._Generated.DTOs;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ThreadSupport;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;
using Connect.UnityBridge;
using Connect.Logging;
using File = Connect.Persistence.Entities.File;

namespace Connect.Files.Internal
{
	internal class FileRepository
	{
		[Inject]
		private void Init ()
		{
			// Each time the server becomes reachable, the upload queue is drained again, which
			// resumes uploads that stopped on an error.
			NetworkStatus.IsServerReachable.WhereTrue ().Subscribe (_ => UploadNextFile ());
		}


		/// <summary>
		/// Results are shared through _fileCache per id. The inner source combines a database read
		/// with DownloadFile through Or.
		/// </summary>
		public IObservable<File> GetFile (Guid fileID)
		{
			return _fileCache.Lookup(fileID, () =>
				Database.Read<File>(db => db.Files.SingleOrDefault(x => x.ID == fileID))
					.Or(() => this.DownloadFile(fileID))
			);
		}

		/// <summary>
		/// The file is copied under its new id with the original extension. For example,
		/// "photo.jpg" becomes "Files/&lt;id&gt;.jpg", while FileName keeps "photo.jpg". The queue
		/// entry and the File record share that id and the new URL.
		/// </summary>
		public Guid AddFileToUpload (URL fileURL)
		{
			var fileID = Guid.NewGuid();
			
			string filePath = fileURL.ToFilePath();
			string newFilePath = Storage.PersistentFilePath($"Files/{fileID}{Path.GetExtension(filePath)}");
			System.IO.File.Copy(filePath, newFilePath);
			fileURL = newFilePath.ToURL();
			
			Log.Verbose("Adding file to upload {url}", fileURL);

			Database.Save(new FileToUpload() {
				ID = fileID,
				URL = fileURL
			});

			Database.Save(new File() {
				ID = fileID,
				FileName = Path.GetFileName(filePath),
				URL = fileURL
			});

			UploadNextFile();

			return fileID;
		}
		
		public Guid AddFileWithoutUpload (URL fileURL)
		{
			var fileID = Guid.NewGuid();
			
			string filePath = fileURL.ToFilePath();
			string newFilePath = Storage.PersistentFilePath($"Files/{fileID}{Path.GetExtension(filePath)}");
			System.IO.File.Copy(filePath, newFilePath);
			fileURL = newFilePath.ToURL();
			
			Log.Verbose("Adding file without upload {url}", fileURL);
			
			Database.Save(new File() {
				ID = fileID,
				FileName = Path.GetFileName(filePath),
				URL = fileURL
			});

			return fileID;
		}

		#region Upload

		bool _uploading;

		/// <summary>
		/// The flag stops concurrent runs. Reading the first pending entry sets the flag back to
		/// false when none is left, an error clears it and stops draining, and each success clears
		/// it and recurses to take the next entry.
		/// </summary>
		private void UploadNextFile ()
		{
			if (!NetworkStatus.IsServerReachable.Value || _uploading)
				return;

			_uploading = true;
			Database.Read<FileToUpload>(db => db.FilesToUpload.FirstOrDefault())
				.Do(entity => _uploading = entity != null)
				.WhereNotNull()
				.Then(UploadSingleFile)
				.DoOnError(_ => _uploading = false)
				.Subscribe(_ =>
				{
					_uploading = false;
					UploadNextFile();
				});
		}

		private IObservable<Unit> UploadSingleFile (FileToUpload entity)
		{
			var filePath = entity.URL.ToFilePath();

			var dto = new FileDTOU {
				FileID = entity.ID,
				Content = System.IO.File.ReadAllBytes(filePath),
				FileName = Path.GetFileName(filePath)
			};

			// The queue entry is removed only after the upload emits, so a failed upload stays
			// pending for the next attempt.
			return FileWebService
				.UploadFile(dto)
				.Do(_ => Database.Remove<FileToUpload>(entity.ID));
		}

		#endregion


		#region Download

		[Inject]
		private FileWebService FileWebService;

		/// <summary>
		/// The DTO and the saved path are paired, so Item1 supplies the original file name and
		/// Item2 the local path that becomes the record's URL.
		/// </summary>
		private IObservable<File> DownloadFile (Guid fileID)
		{
			return FileWebService
				.DownloadFile(fileID)
				.SelectTuple(dto => SaveFileToDisk(fileID, dto))
				.Select(x => new File() {
					ID = fileID,
					FileName = x.Item1.FileName,
					URL = x.Item2.ToURL()
				})
				.Do(file => Database.Save(file));
		}

		/// <summary>
		/// Uses the same Files/&lt;id&gt;&lt;extension&gt; naming as locally added files and
		/// overwrites any existing content.
		/// </summary>
		private IObservable<string> SaveFileToDisk (Guid fileID, FileDTOD dto)
		{
			return BackgroundWorkerThread
				.Enqueue(() => {
					var extension = Path.GetExtension(dto.FileName);
					var filePath = Storage.PersistentFilePath($"Files/{fileID}{extension}");

					System.IO.File.WriteAllBytes(filePath, dto.Content);

					return filePath;
				});
		}

		ReactiveCache<Guid, File> _fileCache = new ReactiveCache<Guid, File>(TimeSpan.Zero);

		#endregion
	}
}
