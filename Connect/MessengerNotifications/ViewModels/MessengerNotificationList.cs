/*
 * Builds a live, newest-first list of conversation notifications with a positive count, together
 * with the sum of those counts. Each conversation info from the messenger service becomes a
 * notification in an unfiltered list. A change to its count or last message date fires a trigger.
 * At most every 250 ms, the filtered and sorted list and the total are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.GUISupport;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Utilities.Collections;
using Connect.Utilities.Types;
using UniRx;
using Zenject;

namespace Connect.MessengerNotifications.ViewModels
{
	/// <summary>
	/// The conversations of all messenger networks that have a notification count (unread or unanswered messages), newest first.
	/// </summary>
	public class MessengerNotificationList : ViewModel
	{
		public IReadOnlyReactiveList<MessengerNotification> Notifications { get; }
		public IReadOnlyReactiveProperty<int> TotalCount { get; }

		public MessengerNotificationList(IReadOnlyReactiveList<MessengerNotification> notifications, IReadOnlyReactiveProperty<int> totalCount)
		{
			Notifications = notifications;
			TotalCount = totalCount;
		}

		internal class Builder
		{
			[Inject] private IMessengerNetworkService MessengerNetworkService;
			[Inject] private MessengerNotification.Builder MessengerNotificationBuilder;

			public MessengerNotificationList Build()
			{
				var all = new List<MessengerNotification>();
				var notifications = new ReactiveList<MessengerNotification>();
				var totalCount = new ReactiveProperty<int>(0);
				var updateTrigger = new Trigger(immediate: true);

				updateTrigger
					.Sample(TimeSpan.FromMilliseconds(250))
					.Subscribe(_ =>
					{
						// An entry without a last message date sorts as the oldest. Two entries
						// with counts 2 and 3 give a total of 5.
						notifications.Value = all
							.Where(n => n.Count.Value > 0)
							.OrderByDescending(n => n.LastMessageDate.Value ?? DateTime.MinValue)
							.ToArray();
						totalCount.Value = notifications.Value.Sum(n => n.Count.Value);
					});

				MessengerNetworkService.ConversationInfos.Subscribe(conversationInfo =>
				{
					var notification = MessengerNotificationBuilder.Build(conversationInfo);
					// The unfiltered list keeps every notification, so one whose count drops to
					// zero comes back once its count rises again.
					all.Add(notification);
					notification.Count.Select(_ => Unit.Default)
						.Merge(notification.LastMessageDate.Select(_ => Unit.Default))
						.Subscribe(_ => updateTrigger.Execute());
				});

				return new MessengerNotificationList(notifications, totalCount);
			}
		}
	}
}
