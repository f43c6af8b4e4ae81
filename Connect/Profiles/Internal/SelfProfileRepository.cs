/*
 * Applies the local user's own profile edits, both to the database row found by
 * UserService.LocalUserID and to the server through ProfileWebService.
 */
using System;
using System.IO;
using System.Linq;
using UniRx;
using Connect.User.Service;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Persistence.Contexts;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy._Generated.DTOs;
using Zenject;

namespace Connect.Profiles.Internal
{
	internal class SelfProfileRepository
	{
		[Inject]
		private IUserService UserService;

		[Inject]
		private IFileService FileService;

		[Inject]
		private ProfileWebService ProfileWebService;

		public void UpdateProfilePhoto(URL photoURL)
		{
			// Registering the file first yields the ID that is stored on the user row and reused
			// as FileID in the upload, so both sides refer to the same file.
			var photoFileID = this.FileService.AddFileWithoutUpload(photoURL);

			Database.Alter((ClientContext db) =>
				{
					// Single throws unless exactly one row matches the local user.
					var userInfo = db.UserInfos.Single(x => x.UserID == this.UserService.LocalUserID);
					userInfo.PhotoFileID = photoFileID;
				});

			var photoFilePath = photoURL.ToFilePath();

			var fileDTO = new FileDTOU
			{
				FileID = photoFileID,
				FileName = Path.GetFileName(photoFilePath),
				Content = System.IO.File.ReadAllBytes(photoFilePath),
			};

			// Subscribing starts the request; the response is not used.
			this.ProfileWebService.UpdateProfilePhoto( fileDTO).Subscribe();
		}

		public void ChangeNickname(string newNickname)
		{
			this.ProfileWebService.UpdateNickname(newNickname).Subscribe();

			Database.Write(db =>
			{
				var userInfo = db.UserInfos.Find(this.UserService.LocalUserID);

				userInfo.Nickname = newNickname;
				// Also update always the name, so we are sure, that this is always up2date on ourself.
				userInfo.Name = newNickname;

				// UtcNow keeps the timestamp independent of the device's time zone.
				userInfo.LastModified = DateTime.UtcNow;
			}).Subscribe();
		}
	}
}
