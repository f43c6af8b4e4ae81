/*
 * Implements the user service mostly by delegation. Profile view models come from the injected
 * builder. Searches go through the repository and are turned into view models by user ID. Online
 * status comes from the tracking system. The service also stores the ID passed to OnLogin, and
 * LocalUserID asserts that this has happened before anyone reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Common.Interfaces;
using Connect.User.Service;
using Connect.User.ViewModels;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods;
using UniRx;
using Zenject;

namespace Connect.User.Internal
{
    internal class UserService : IUserService, IAccountLoginListener
    {
        [Inject]
        private ConnectUserInfo.Builder UserInfoBuilder;
        [Inject]
        private UserInfoRepository UserInfoRepository;
        [Inject]
        private OnlineTrackingSystem OnlineTrackingSystem;

        private Guid _localUserID;

        public void OnLogin(Guid userID)
        {
            _localUserID = userID;
        }

        public Guid LocalUserID
        {
            get
            {
                // Guid.Empty here means OnLogin has not run yet, or that it was given an empty ID.
                Assert.That(_localUserID != Guid.Empty);
                return _localUserID;
            }
        }

        public ConnectUserInfo GetUserInfo(Guid userID)
        {
            return UserInfoBuilder.Build(userID);
        }

        public IObservable<ConnectUserInfo[]> SearchUsers(Dictionary<string, string> labelValues)
        {
            // Only the IDs from the search results are kept. Each view model then loads its record
            // again through the repository, which SearchUsers has already saved to the database.
            return UserInfoRepository.SearchUsers(labelValues).Select(list => list.Select(x => x.UserID).Select(UserInfoBuilder.Build).ToArray());
        }

        public UniRx.IReadOnlyReactiveProperty<Connect.Shared.ProtoMessages.Contacts.OnlineStatus> GetOnlineStatus(
            Guid userID)
        {
            return OnlineTrackingSystem.GetOnlineStatus(userID);
        }

        public bool IsBot(Guid userID)
        {
            // Compares the default lowercase, hyphenated string form of the GUID against a fixed
            // set of six IDs.
            var userIDString = userID.ToString();

            return userIDString == "6a1f6935-5661-4957-167b-08d472d0a9f5" ||
                   userIDString == "6765822e-e9e1-48fa-8808-95b00028c9ea" ||
                   userIDString == "483af8a1-a9d0-4f34-167c-08d472d0a9f5" ||
                   userIDString == "464c5f1e-68de-46cd-a15b-5f31cce4ef40" ||
                   userIDString == "d6055417-0267-487f-a864-da3d6ead5d25" ||
                   userIDString == "604353f9-1657-4197-b88c-57dda859f408";
        }

    }
}
