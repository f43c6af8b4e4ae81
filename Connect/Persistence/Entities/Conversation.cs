/*
 * Keeps per-conversation state for one chat partner, indexed by ChatPartnerID: a status, message
 * counters and nullable IDs of the latest messages in several roles, such as sent by me, by the
 * partner, received or seen by the partner.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class Conversation : Entity
	{
		[Key] public Guid ConversationID { get; set; }
		[Index] public Guid ChatPartnerID { get; set; }
		public ConversationStatusType StatusType { get; set; }
		public long NumMessagesTotal { get; set; }
		public int NumMessagesUnread { get; set; }
		public int NumMessagesSinceMyLastResponse { get; set; }
		public Guid? LastMessageID { get; set; }
		public Guid? LastMessageIDByMe { get; set; }
		public Guid? LastMessageIDByChatPartner { get; set; }
		public Guid? LastMessageIDReceivedByChatPartner { get; set; }
		public Guid? LastMessageIDSeenByChatPartner { get; set; }
		public Guid? LastMessageIDByChatPartnerWithQuestion { get; set; }
	}
}
