/*
 * Builds the conversation overview: a translated title, a subheader with the number of listed
 * conversations, conversations ordered by their last-message date, and a command that asks the
 * injected messenger service to load more. The nested Builder wires these sources together, and
 * the view model only exposes them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UniRx;

using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using DynamicTextManager;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.MessengerNetwork.Interfaces;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities;
using Connect.Utilities.Types;
using Connect.Utilities.Collections;

namespace Connect.Letter.ViewModels
{
	public class LetterChatOverview : ViewModel
	{
		public IReadOnlyReactiveProperty<string>  Header    { get; }
		public IReadOnlyReactiveProperty<string>  SubHeader { get; }
		public IReadOnlyReactiveList<ConversationInfo> Conversations { get; }
		public ReactiveCommand LoadMoreConversationsCommand { get; }

		public LetterChatOverview(
			IReadOnlyReactiveProperty<string> header,
			IReadOnlyReactiveProperty<string> subHeader,
			IReadOnlyReactiveList<ConversationInfo> conversations,
			ReactiveCommand loadMoreConversationsCommand)
		{
			Header                    = header;
			SubHeader                 = subHeader;
			Conversations             = conversations;
			LoadMoreConversationsCommand = loadMoreConversationsCommand;
		}

		internal class Builder
		{
			[Inject]
			IMessengerNetworkService MessengerNetworkService;

			public LetterChatOverview Build()
			{
				// One ordered list feeds both the conversations property and the subheader, so the
				// shown count follows the list's contents.
				var conversations = CreateOrderedConversations();
				return new LetterChatOverview(
					header: Translation.Translator.tr2(Translation.R.ConversationsTitle),
					subHeader: conversations.Select(list => list.Count.ToString()).ToReactiveProperty(),
					conversations: conversations,
					loadMoreConversationsCommand: Command.Create(() => MessengerNetworkService.LoadMoreConversations()));
			}

			/// <summary>
			/// Collects conversations whose MyLastMessageDate has a value into a plain list, then
			/// publishes a sorted copy into a reactive list, oldest date first. The DoOnFirst step
			/// adds a conversation when its first non-null date arrives, and each later non-null
			/// date only requests a re-sort.
			/// </summary>
			IReadOnlyReactiveList<ConversationInfo> CreateOrderedConversations()
			{
				List<ConversationInfo>     list         = new List<ConversationInfo>();
				ReactiveList<ConversationInfo>  orderedList  = new ReactiveList<ConversationInfo>();
				Trigger updateTrigger = new Trigger(true);
				// Sample with 250 ms emits at most once per interval, and only if a request
				// arrived. For example, three dates arriving within 100 ms give one sort and one
				// list replacement at the next tick.
				updateTrigger
					.Sample(TimeSpan.FromMilliseconds(250))
					.Subscribe(() => orderedList.Value = list.OrderBy(ci => ci.MyLastMessageDate.Value.Value).ToArray());

				// The Where filter drops null dates before the add step, so a conversation without
				// a date is never listed. This also means the sort's .Value.Value reads a date
				// that was present when the conversation was added.
				MessengerNetworkService.ConversationInfos.Subscribe(ci => ci
					.MyLastMessageDate
					.Where(last => last.HasValue)
					.DoOnFirst(_ => list.Add(ci))
					.Subscribe(_ => updateTrigger.Execute()));

				return orderedList;
			}
		}
	}
}
