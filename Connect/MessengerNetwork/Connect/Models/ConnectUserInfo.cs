/*
 * Builds a chat partner's user info from the user service. The network ID is the user ID's string
 * form, name and online status are taken from the service's reactive properties, and the photo is
 * loaded scaled from the user's photo URL. The builder derives from a cached builder keyed by user
 * ID, which supplies the entries BuildInternal creates.
 */
using System;
using System.Collections.Generic;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.User.Service;
using ModestTree;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Connect.Models
{
	public class ConnectUserInfo : IUserInfo
	{
		public string NetworkUserID { get; private set; }
		public IReadOnlyReactiveProperty<string> UserName { get; private set; }
		public ScaledTextureLoader Photo { get; private set; }
		public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus { get; private set; }

		/// <summary>
		/// Always returns null; this model exposes no extra properties.
		/// </summary>
		public IList<KeyValuePair<string, string>> Properties { get { return null; } }


		internal class Builder : CachedBuilder<Guid, IUserInfo>
		{
			[Inject] private IUserService UserService = null;


			protected override IUserInfo BuildInternal(Guid userID)
			{
				var user = UserService.GetUserInfo(userID);

				return new ConnectUserInfo
				       {
					       NetworkUserID = userID.ToString(),
					       UserName = user.Name,
					       Photo = TextureUtils.LoadScaledFromURL(user.PhotoURL),
					       OnlineStatus = user.OnlineStatus,
				       };
			}
		}
	}
}
