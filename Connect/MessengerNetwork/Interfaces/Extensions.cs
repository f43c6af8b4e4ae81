/*
 * Reports a message as unread only when it has a seen-time property that holds no timestamp; a
 * message with no seen-time property counts as read.
 */
using UnityEngine;
using UniRx;

namespace Connect.MessengerNetwork.Interfaces
{
    public static class Extensions {
        public static bool IsUnread(this IMessage @this) {
            return @this.TimeSeenByReceiver?.Value.HasValue == false;
        }
    }
}
