/*
 * Supplies user records by combining a local database with two web services. GetUserInfo emits the
 * stored record if there is one, then adds the result of a download that passes along the stored
 * LastModified value. Downloaded and searched records are saved back to the database. Downloads go
 * through a per-user cache built with a one-minute time span. Cleanup runs at injection time and
 * rewrites stored empty photo IDs as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Utilities.Assertions;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;
using Database = Connect.Persistence.Types.Database;

namespace Connect.User.Internal
{
    public class UserInfoRepository
    {
        private readonly ReactiveCache<Guid, UserInfo> _downloadUserInfoCache =
            new ReactiveCache<Guid, UserInfo>(TimeSpan.FromMinutes(1));

        [Inject]
        private UserInfoWebService UserInfoWebService;
        [Inject]
        private UserSearchWebService UserSearchWebService;

        [Inject]
        private void Cleanup()
        {
            Database.Write(db =>
            {
                // Replaces Guid.Empty photo IDs with null, because ConnectUserInfo treats only a
                // null photo ID (no value) as having no photo.
                db.UserInfos.Where(x=> x.PhotoFileID == Guid.Empty).ForEach(x => x.PhotoFileID = null);
            });
        }

        public IObservable<UserInfo[]> SearchUsers(Dictionary<string, string> labelValues)
        {
            // The mapped array is saved through Database.Save before it reaches subscribers, so
            // records found here can be read back later through GetCachedUserInfo.
            return UserSearchWebService.SearchUsers(0, labelValues).Split().Select(dto => new UserInfo
            {
                UserID = dto.UserID,
                Name = dto.Name,
                LastModified = dto.LastModified,
                PhotoFileID = dto.PhotoFileID
            }).ToArray().Do(Database.Save);
        }

        public IObservable<UserInfo> GetUserInfo(Guid userID)
        {
            // If no record is stored, WhereNotNull drops the null and the download gets a null
            // lastModified. Otherwise the stored record is emitted on subscription, and any
            // non-null download result follows it.
            return GetCachedUserInfo(userID).ContinueWith(cachedInfo =>
                Observable.Merge(Observable.Return(cachedInfo).WhereNotNull(),
                    DownloadUserInfo(userID, cachedInfo?.LastModified)));
        }

        private IObservable<UserInfo> GetCachedUserInfo(Guid userID)
        {
            return Database.Get<UserInfo>(userID);
        }

        private IObservable<UserInfo> DownloadUserInfo(Guid userID, DateTime? lastModified)
        {
            return _downloadUserInfoCache.Lookup(userID, () =>
                UserInfoWebService.GetUserInfo(userID, lastModified).WhereNotNull().Do(dto =>
                    {
                        // A downloaded record that has no photo must carry null rather than
                        // Guid.Empty, matching what Cleanup enforces on stored records.
                        Assert.That(dto.PhotoFileID != Guid.Empty);
                    })
                    .Select(dto => new UserInfo
                    {
                        UserID = userID,
                        Name = dto.Name,
                        LastModified = dto.LastModified,
                        PhotoFileID = dto.PhotoFileID
                    }).Do(Database.Save));
        }
    }
}
