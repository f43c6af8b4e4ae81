using System;
using Connect.UnityBridge.Provider;

namespace Connect.Common
{
	/// <summary>
	/// Determines the status of a conversation, depending on who wrote the last message.
	/// Also determines the color of the counter over the "touch" icon on the contact list
	/// (both the numerical value and the color plate).
	/// </summary>
	public enum ConversationStatusType
	{
		Responded = 0,
		NotResponded = 1,
		NotAnswered = 2,
		NotRead = 3,

		/// <summary>
		/// Aliases share the underlying values, so Off equals Responded and a switch cannot list
		/// both.
		/// </summary>
		Off = Responded,
		Answered = NotResponded,
		Unanswered = NotAnswered,
		Unread = NotRead,

		NoResponseNeeded = Responded,
		ResponseNeeded = NotResponded,
		ResponseNeededPing = NotAnswered
	}

	public static class Extensions
	{
		public static NotificationCountColor GetNotificationCountColor (this ConversationStatusType statusType)
		{
			switch (statusType)
			{
				// Responded has no counter colour and throws, as do its aliases Off and
				// NoResponseNeeded.
				case ConversationStatusType.Responded:
					throw new InvalidOperationException();
				case ConversationStatusType.NotResponded:
					return NotificationCountColor.Green;
				case ConversationStatusType.NotAnswered:
					return NotificationCountColor.Red;
				case ConversationStatusType.NotRead:
					return NotificationCountColor.White;
				default:
					throw new ArgumentOutOfRangeException(nameof(statusType), statusType, null);
			}
		}
	}
}
