/*
 * Stores one chat message, indexed by ConversationID, with a per-conversation ordering number,
 * sender, payload bytes and nullable delivery and edit timestamps.
 */
using System;
using JetBrains.Annotations;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class ChatMessage : Entity
	{
		[Key] public Guid MessageID { get; set; }
		[Index] public Guid ConversationID { get; set; }
		public long ConversationIndex { get; set; }
		public Guid SenderID { get; set; }
		[Obsolete]
		public byte[] SerializedContent { get; set; }
		public byte[] PayloadBytes { get; set; }
		public DateTime TimeSent { get; set; }
		public DateTime? TimeEdited { get; set; }
		public DateTime? TimeReachedServer { get; set; }
		public DateTime? TimeReachedReceiver { get; set; }
		public DateTime? TimeSeenByReceiver { get; set; }
		public DateTime? TimeDeleted { get; set; }

		/// <summary>
		/// Orders by ConversationIndex alone: a null other counts as earlier, and equal indexes
		/// give false, e.g. 5 against 4 is true, 5 against 5 is false.
		/// </summary>
		public bool ComesAfter([CanBeNull] ChatMessage other)
		{
			return other == null || ConversationIndex > other.ConversationIndex;
		}
	}
}
