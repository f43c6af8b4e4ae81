/*
 * Builds the view model for one contact-list row: fixed fields are copied from the ContactInfo,
 * while the online-status lines, last message and messenger icons update as their observables
 * emit. MessengerIDs holds one network ID per network user, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Connect.Contacts.Types;
using Connect.MessengerNetwork.Models;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using ReactiveExtensions = Connect.Utilities.ExtensionMethods.Reactive.Extensions;

namespace Connect.Organizer.ViewModels.Contacts {
	public partial class ContactListEntry
	{
		internal partial class Builder
		{
			/// <summary>
			/// Takes the whole list plus an index, not one ContactInfo, because OpenProfileCommand
			/// hands both on to ClientContactProfileBuilder.Build; an index outside the list throws
			/// here.
			/// </summary>
			public ContactListEntry Build(IList<ContactInfo> infos, int index)
			{
				var info = infos[index];
				var messengerIDs = info.NetworkUserInfos.Select(nui => nui.NetworkUser.NetworkID).ToArray();

				return new ContactListEntry
				{
					ClientContactID = info.ClientContactID,
					Name = info.Name,
					Photo = info.Photo,
					AssignedCategories = info.AssignedCategories,
					LastOnlineTextLine1 = info.OnlineStatus.Select(os =>
					{
						// A null status leaves both lines empty.
						if (os == null) return "";
						return os.IsOnline ? Translator.tr("R.OnlineStatusOnline") : Translator.tr("R.OnlineStatusLastOnline");
					}).ToReactiveProperty(),
					LastOnlineTextLine2 = info.OnlineStatus.Select(os =>
					{
						if (os == null || os.IsOnline || os.LastOnline == null) return "";
						return ((DateTime) os.LastOnline).ToSmartTimeString();
					}).ToReactiveProperty(),
					LastMessageContent = GetLastMessageContent(info),
					MessengerIcons = GetMessengerIcons(messengerIDs),
					MessengerIDs = messengerIDs,
					OpenProfileCommand = OrganizerViewStack.CreateLoadCommand(() => ClientContactProfileBuilder.Build(infos, index)),
				};
			}

			// the newest message (mine or theirs) of the conversations with this contact, over all its networks
			IReadOnlyReactiveProperty<string> GetLastMessageContent(ContactInfo info)
			{
				// Scan keeps the running newest; with >= a later-arriving message of equal time
				// wins, and one without a send time counts as DateTime.MinValue, so it loses to
				// any message that has one. DistinctUntilChanged stops repeats while the newest
				// stays the same.
				return MessengerNetworkService.Conversations
					.Where(conversation => info.NetworkUserInfos.Any(nui => nui.NetworkUser == conversation.ChatPartner.NetworkUser))
					.SelectMany(conversation => conversation.MyLastMessage.Merge(conversation.TheirLastMessage))
					.WhereNotNull()
					.Scan((newest, message) => SentAt(message) >= SentAt(newest) ? message : newest)
					.DistinctUntilChanged()
					.Select(message => message.Content?.GetDescription() ?? "")
					.ToReactiveProperty("");
			}

			static DateTime SentAt(Message message)
			{
				return message.TimeSent.Value ?? DateTime.MinValue;
			}

			IObservable<Sprite[]> GetMessengerIcons(string[] messengerIDs)
			{
				if (messengerIDs.Length == 0)
					return ReactiveExtensions.YieldObservable(new Sprite[0]);

				return Observable
					.CombineLatest(messengerIDs.Select(id => NetworkSpriteProvider.GetNormalNetworkSprite(id)).ToArray())
					.Select(sprites => sprites.ToArray());
			}
		}
	}
}
