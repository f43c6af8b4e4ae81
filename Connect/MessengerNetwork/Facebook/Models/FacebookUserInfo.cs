/*
 * Holds a Facebook contact's ID, name, photo loader and key/value properties, and its Builder maps
 * protobuf User records into that shape. OnlineStatus always returns null. A separate factory
 * creates a placeholder for the local user with no photo or properties.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.MultiMessenger.Protobuf;
using UniRx;
using User = Connect.MultiMessenger.Protobuf.User;

namespace Connect.MessengerNetwork.Facebook.Models
{
	internal class FacebookUserInfo : IUserInfo
	{
		public string NetworkUserID { get; }
		public IReadOnlyReactiveProperty<string> UserName { get; }

		public ScaledTextureLoader Photo { get; }
		public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus => null;
		public IList<KeyValuePair<string, string>> Properties { get; }


		public FacebookUserInfo(string networkUserID, IReadOnlyReactiveProperty<string> userName, ScaledTextureLoader photo,
			IList<KeyValuePair<string, string>> properties)
		{
			NetworkUserID = networkUserID;
			UserName = userName;
			Photo = photo;
			Properties = properties;
		}


		internal class Builder
		{
			public FacebookUserInfo Build(MultiMessenger.Protobuf.User u)
			{
				// Two caches are kept, one for the full image and one for the thumbnail URL.
				var imageCacheLarge = new CroppedTextureCache(u.ImageSrc.ToURL());
				var imageCacheSmall = new CroppedTextureCache(u.ImageThumbSrc.ToURL());

				return new FacebookUserInfo(u.UserId, new ReactiveProperty<string>(u.UserName),
					new ScaledTextureLoader(res => res <= 128 ? imageCacheSmall.LoadCroppedAndScaled(res) : imageCacheLarge.LoadCroppedAndScaled(res)),
					u.Properties.Select(p => new KeyValuePair<string, string>(p.Name, p.Value)).ToList());
			}

			/// <summary>
			/// The placeholder has an empty ID and null photo and properties, so consumers of
			/// LocalUser must handle those nulls.
			/// </summary>
			public static FacebookUserInfo BuildLocalUser()
			{
				return new FacebookUserInfo("", new ReactiveProperty<string>("[Local]"),
					null, null);
			}
		}
	}
}
