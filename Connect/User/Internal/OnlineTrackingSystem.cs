/*
 * Keeps the latest online status for each user from incoming OnlineStatusUpdate messages and
 * exposes each user's status as a reactive property. SetupContext registers the handler with the
 * actor context, and the handler writes each status into a shared reactive dictionary.
 * GetOnlineStatus narrows that dictionary's key/value stream to one user ID.
 */
using System;
using Connect.Actors;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.User.Internal
{
    internal class OnlineTrackingSystem : IAutoSpawnActor
    {
        private readonly ReactiveDictionary<Guid, OnlineStatus> _contactsOnlineStatus =
            new ReactiveDictionary<Guid, OnlineStatus>();

        public string ActorName => "OnlineTrackingSystem";
        public void SetupContext(IActorContext ctx)
        {
            ctx.Handle<OnlineStatusUpdate>(HandleOnlineStatusUpdate);
        }

        private void HandleOnlineStatusUpdate(OnlineStatusUpdate osu)
        {
            _contactsOnlineStatus[osu.UserId.ToGuid()] = osu.OnlineStatus;
        }

        public IReadOnlyReactiveProperty<OnlineStatus> GetOnlineStatus(Guid contactUserID)
        {
            // Each call builds a separate property, so callers do not share one instance.
            return _contactsOnlineStatus.CurrentAndFutureValues()
                .Where(x => x.Key == contactUserID)
                .Select(x => x.Value)
                .ToReactiveProperty();
        }
    }
}
