/*
 * A network user's ID and reactive name. The photo loader, online status and key-value properties
 * may each be null.
 */
using System.Collections.Generic;
using Connect.GUISupport;
using Connect.Shared.ProtoMessages.Contacts;
using JetBrains.Annotations;
using UniRx;

namespace Connect.MessengerNetwork.Interfaces
{
    public interface IUserInfo
    {
        string NetworkUserID { get; }
        IReadOnlyReactiveProperty<string> UserName { get; }
        [CanBeNull] ScaledTextureLoader Photo { get; }
        [CanBeNull] IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus { get; }
        [CanBeNull] IList<KeyValuePair<string, string>> Properties { get; }
    }
}
