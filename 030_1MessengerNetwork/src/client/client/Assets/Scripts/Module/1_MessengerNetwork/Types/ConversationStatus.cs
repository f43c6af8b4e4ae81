using System;
using Connect.Common;
using JetBrains.Annotations;

namespace Connect.MessengerNetwork.Types
{
    public class ConversationStatus
    {
        public ConversationStatusType StatusType;
        public int NumMessagesUnread;
        public int NumMessageSinceMyLastResponse;
        public bool ReceivedQuestionSinceMyLastResponse;

        [Pure]
        public int DisplayCount()
        {
            switch (StatusType)
            {
                case Common.ConversationStatusType.Off:
                    return 0;
                case Common.ConversationStatusType.Unanswered:
                case Common.ConversationStatusType.Answered:
                    return NumMessageSinceMyLastResponse;
                case Common.ConversationStatusType.Unread:
                    return NumMessagesUnread;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
