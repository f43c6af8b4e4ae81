/*
 * Counters describing a conversation's state. DisplayCount picks which counter the badge shows for
 * the current status type.
 */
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
                case Common.ConversationStatusType.Responded:
                    return 0;
                case Common.ConversationStatusType.NotAnswered:
                case Common.ConversationStatusType.NotResponded:
                    return NumMessageSinceMyLastResponse;
                case Common.ConversationStatusType.NotRead:
                    return NumMessagesUnread;
                default:
                    // Any status type not listed here throws, which also breaks the badge stream
                    // that calls this method.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
