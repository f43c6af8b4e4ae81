/*
 * Holds one SMS-side user, made by the nested Builder from a device contact, from a bare phone
 * number, or as the local device owner. The phone numbers are kept internally, so the repositories
 * can index users by number and pick a number to start a conversation. Properties lists each
 * number as a key/value pair.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.NativePluginInteraction.Messages;
using Connect.NativePluginInteraction.Plugins;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities.ExtensionMethods;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.SMS.Types
{
    internal class AndroidUserInfo : IUserInfo
    {
        public string NetworkUserID { get; }
        public IReadOnlyReactiveProperty<string> UserName { get; }
        public ScaledTextureLoader Photo { get; }
        /// <summary>
        /// Always null; these users carry no online status.
        /// </summary>
        public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus => null;
        public IList<KeyValuePair<string, string>> Properties { get; }

        /// <summary>
        /// Used as lookup keys by AndroidUserRepository and, first entry first, to open
        /// conversations in SMSRepository.
        /// </summary>
        internal string[] PhoneNumbers { get; }


        public AndroidUserInfo(
            string networkUserID,
            IReadOnlyReactiveProperty<string> userName,
            ScaledTextureLoader photo,
            IList<KeyValuePair<string, string>> properties,
            string[] phoneNumbers
        )
        {
            NetworkUserID = networkUserID;
            UserName = userName;
            Photo = photo;
            Properties = properties;
            PhoneNumbers = phoneNumbers;
        }


        internal class Builder
        {
            [Inject] private AndroidContactPlugin AndroidContactPlugin;

            public AndroidUserInfo Build(AndroidContact ac)
            {
                // The contact ID as a string becomes the network user ID, the local name becomes
                // the user name, and every phone number is kept in its original order.
                return new AndroidUserInfo(
                    ac.AndroidContactId.ToString(),
                    new ReactiveProperty<string>(ac.LocalName),
                    AndroidContactPlugin.GetContactPhoto(ac.AndroidContactId),
                    GetProperties(ac.PhoneNumber),
                    ac.PhoneNumber.ToArray()
                );
            }

            public AndroidUserInfo Build(string phoneNumber)
            {
                // A placeholder: the number serves as both ID and name, and the photo loader
                // yields no texture.
                return new AndroidUserInfo(
                    phoneNumber,
                    new ReactiveProperty<string>(phoneNumber),
                    new ScaledTextureLoader(res => UniRx.Observable.Empty<UnityEngine.Texture2D>()),
                    GetProperties(phoneNumber.Yield()),
                    new[] {phoneNumber}
                );
            }

            public static AndroidUserInfo BuildLocalUser()
            {
                // The local user has ID "0" and no name, photo, properties or numbers.
                return new AndroidUserInfo("0", null, null, null, null);
            }
            
            /// <summary>
            /// Each number gets its own entry under the same key, so a contact with two numbers
            /// yields two pairs.
            /// </summary>
            private List<KeyValuePair<string, string>> GetProperties(IEnumerable<string> phoneNumbers)
                => phoneNumbers.Select(nr => new KeyValuePair<string, string>("SMS0001", nr)).ToList();
        }
    }
}
