/*
 * Loads the device contact list once after injection, turns each contact into an AndroidUserInfo,
 * indexes it by each of its phone numbers and by its network user ID, and replays every user to
 * subscribers of Users. A phone number that is not in the contacts gets a placeholder user. That
 * placeholder is cached by number only, so GetUserInfo never finds it.
 */
using System.Collections.Generic;
using Connect.MessengerNetwork.SMS.Types;
using Connect.NativePluginInteraction.Messages;
using Connect.NativePluginInteraction.Plugins;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.SMS.Internal
{
    internal class AndroidUserRepository
    {
        [Inject] private AndroidContactPlugin AndroidContactPlugin;
        [Inject] private AndroidUserInfo.Builder AndroidUserInfoBuilder;

        public ReplaySubject<AndroidUserInfo> Users { get; } = new ReplaySubject<AndroidUserInfo>();

        /// <summary>
        /// Created once per repository. The message builders use it as the sender of outgoing
        /// messages, and conversation properties are built from it.
        /// </summary>
        public AndroidUserInfo LocalUser { get; } = AndroidUserInfo.Builder.BuildLocalUser();

        private readonly Dictionary<string, AndroidUserInfo> _userByPhoneNumber
            = new Dictionary<string, AndroidUserInfo>();

        private readonly Dictionary<string, AndroidUserInfo> _userByNetworkUserID =
            new Dictionary<string, AndroidUserInfo>();

        [CanBeNull]
        public AndroidUserInfo GetUserInfo(string networkUserID)
            => _userByNetworkUserID.GetValueOr(networkUserID, null);

        [CanBeNull]
        public AndroidUserInfo GetOrCreateUserWithPhoneNumber(string phoneNumber)
        {
            // An unknown number gets a placeholder whose ID and name are the number itself. Later
            // calls with the same string return that object until the contact list maps the number
            // to a contact.
            if (_userByPhoneNumber.TryGetValue(phoneNumber, out var user))
                return user;

            var userInfo = AndroidUserInfoBuilder.Build(phoneNumber);
            _userByPhoneNumber[phoneNumber] = userInfo;
            return userInfo;
        }

        [Inject]
        private void Init()
        {
            AndroidContactPlugin.GetContactList()
                .SelectEach<AndroidContact, AndroidUserInfo>(AndroidUserInfoBuilder.Build)
                .Subscribe(userInfos =>
                    {
                        foreach (var userInfo in userInfos)
                        {
                            // When two contacts share a number, the contact emitted later keeps
                            // the number.
                            userInfo.PhoneNumbers.ForEach(phoneNumber => _userByPhoneNumber[phoneNumber] = userInfo);

                            // Contact IDs are expected to be unique. A duplicate trips this
                            // assertion before the map entry is replaced.
                            Assert.That(!_userByNetworkUserID.ContainsKey(userInfo.NetworkUserID));
                            _userByNetworkUserID[userInfo.NetworkUserID] = userInfo;

                            Users.OnNext(userInfo);
                        }
                    }
                );
        }
    }
}
