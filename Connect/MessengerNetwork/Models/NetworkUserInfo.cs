/*
 * A view model describes one user on one messenger network: display name, photo loader, online
 * status, local-user flag, optional Connect user GUID, network identity and extra key-value
 * properties. Builder fills it from a gateway's IUserInfo on every call, without caching. For the
 * "CONNECT" network the user ID is parsed as a GUID. The photo loader always includes the human
 * profile placeholder and merges in the network's own photo source when the user has one.
 */
using System;
using System.Collections.Generic;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.UnityBridge.Provider;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Models
{
    public class NetworkUserInfo : ViewModel
    {
        public NetworkUserInfo(
            [NotNull] IReadOnlyReactiveProperty<string> name,
            [NotNull] ScaledTextureLoader photo,
            [NotNull] IReadOnlyReactiveProperty<OnlineStatus> onlineStatus,
            bool isLocalUser, Guid? connectUserID, Common.NetworkUser networkUser, [CanBeNull] IList<KeyValuePair<string, string>> properties)
        {
            Name = name;
            Photo = photo;
            OnlineStatus = onlineStatus;
            IsLocalUser = isLocalUser;
            ConnectUserID = connectUserID;
            NetworkUser = networkUser;
            Properties = properties;
        }

        [NotNull] public IReadOnlyReactiveProperty<string> Name { get; }
        [NotNull] public ScaledTextureLoader Photo { get; }
        [NotNull] public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus { get; }
        public bool IsLocalUser { get; }
        public Guid? ConnectUserID { get; }
        public Common.NetworkUser NetworkUser { get; }
        [CanBeNull] public IList<KeyValuePair<string, string>> Properties { get; }

        internal class Builder
        {
            [Inject] private IProfilePlaceholderProvider ProfilePlaceholderProvider;
            public NetworkUserInfo Build(IUserInfo userInfo, IMessengerNetworkGateway gateway)
            {
                // This uses ==, so the result depends on how IUserInfo equality is defined for the
                // gateway's user objects.
                var isLocalUser = userInfo == gateway.LocalUser;
                Guid? connectUserID = null;
                if (gateway.NetworkID == "CONNECT") {
                    // Only the "CONNECT" network gets a GUID; an ID that is not in GUID format
                    // makes the Guid constructor throw FormatException. Other networks leave the
                    // value null.
                    connectUserID = new Guid(userInfo.NetworkUserID);
                }
                var name = userInfo.UserName;

                // The loader gets the requested resolution and returns the placeholder source,
                // merged with the user's photo source for that resolution when the user supplies
                // one, so both sources' emissions pass through.
                var photo = new ScaledTextureLoader(res =>
                {
                    var sources = ProfilePlaceholderProvider.getProfilePlaceholder_Human();
                    if (userInfo.Photo != null) sources = Observable.Merge(sources, userInfo.Photo(res));
                    return sources;
                });
                return new NetworkUserInfo(
                    name,
                    photo,
                    userInfo.OnlineStatus ?? new ReactiveProperty<OnlineStatus>(),
                    isLocalUser,
                    connectUserID,
                    new Common.NetworkUser(gateway.NetworkID, userInfo.NetworkUserID),
                    userInfo.Properties
                );
            }
        }
    }
}
