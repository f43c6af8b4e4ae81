/*
 * Message content that gives a side-effect-free text description.
 */
using JetBrains.Annotations;

namespace Connect.MessengerNetwork.Interfaces
{
    public interface IMessageContent
    {
        [Pure]
        string GetDescription();
    }
}
