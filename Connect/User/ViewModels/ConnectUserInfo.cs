/*
 * A view model for one user whose fields are reactive properties. The nested Builder assembles it
 * from the repository's record stream, the file service and the online tracking system. Name and
 * PhotoURL follow each record the repository emits.
 */
using System;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.User.Internal;
using UniRx;
using Zenject;

namespace Connect.User.ViewModels
{
    public class ConnectUserInfo
    {
        public class Builder
        {
            [Inject]
            private IFileService FileService;
            [Inject]
            private UserInfoRepository UserRepository;
            [Inject]
            private OnlineTrackingSystem OnlineTrackingSystem;

            public ConnectUserInfo Build(Guid userID)
            {
                var userInfo = new ConnectUserInfo {ConnectUserID = userID};

                // The repository may emit a stored record and then a downloaded one. Both pass
                // through this property, so Name and PhotoURL update as each record arrives.
                var entityProperty = UserRepository.GetUserInfo(userID).ToReactiveProperty();

                userInfo.Name = entityProperty.Select(x => x.Name).ToReactiveProperty();
                // When there is no photo ID, the placeholder is used, and SelectPhotoPlaceHolder
                // returns null. Otherwise the URL comes from the file service.
                userInfo.PhotoURL = entityProperty.SelectMany(x => !x.PhotoFileID.HasValue
                ? UniRx.Observable.Return(SelectPhotoPlaceHolder(x))
                : FileService.GetURL(x.PhotoFileID.Value)).ToReactiveProperty();

                userInfo.OnlineStatus = OnlineTrackingSystem.GetOnlineStatus(userID);

                return userInfo;
            }

            private static URL SelectPhotoPlaceHolder(UserInfo entity)
            {
                return null;
            }
        }

        public Guid ConnectUserID { get; private set; }
        public IReadOnlyReactiveProperty<string> Name { get; private set; }
        public IReadOnlyReactiveProperty<URL> PhotoURL { get; private set; }
        public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus { get; private set; }
    }
}
