/*
 * Defines the user operations: the local user's ID, reactive profile view models, search by
 * label/value pairs, live online status and a bot check.
 */
using System;
using System.Collections.Generic;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.User.ViewModels;
using UniRx;

namespace Connect.User.Service
{
    public interface IUserService
    {
        Guid LocalUserID { get; }
        ConnectUserInfo GetUserInfo(Guid userID);
        IObservable<ConnectUserInfo[]> SearchUsers(Dictionary<string, string> labelValues);
        UniRx.IReadOnlyReactiveProperty<OnlineStatus> GetOnlineStatus(Guid userID);
        bool IsBot(Guid connectUserID);
    }
}
