/*
 * Loads the Facebook contact list through the plugin, turns each entry into user info, indexes it
 * by network user id and publishes it on a replaying contacts stream. Lookups by user id only
 * succeed after this index has been filled.
 */
using System;
using System.Collections.Generic;
using Connect.MessengerNetwork.Facebook.Models;
using Connect.MessengerNetwork.Interfaces;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.MultiMessenger.Protobuf;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Facebook.Internal
{
	class FacebookUserRepository
	{
		public IObservable<IUserInfo> Contacts => _contacts;
		public static readonly IUserInfo LocalUser = FacebookUserInfo.Builder.BuildLocalUser();

		private readonly ReplaySubject<IUserInfo> _contacts = new ReplaySubject<IUserInfo>();
		private readonly Dictionary<string, IUserInfo> _userInfoByNetworkUserID = new Dictionary<string, IUserInfo>();

		[Inject] private FacebookUserInfo.Builder FacebookUserInfoBuilder;

		public IUserInfo GetUserInfo (string networkUserID)
		{
			// A "fbid:" prefix is stripped first, so "fbid:42" looks up "42"; unknown ids give
			// null.
			return _userInfoByNetworkUserID.GetValueOr (networkUserID.Replace ("fbid:", ""), null);
		}

		public IObservable<Unit> Synchronize (FacebookPlugin plugin)
		{
			return plugin.GetUsers ()
				.SelectMany (res => res.User)
				.Select (FacebookUserInfoBuilder.Build)
				.Do (IndexUserInfo)
				.Do (_contacts.OnNext)
				.CompleteAsUnit ();
		}

		private void IndexUserInfo (FacebookUserInfo userInfo)
		{
			// A later entry with the same id replaces the earlier one.
			_userInfoByNetworkUserID [userInfo.NetworkUserID] = userInfo;
		}
	}
}
