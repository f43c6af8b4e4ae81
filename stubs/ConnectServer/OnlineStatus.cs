// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): online status, pushed
// to the OnlineTrackingSystem of the users who have the other as a contact.
using System;
using System.Linq;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;

namespace ConnectServer
{
    partial class User
    {
        public DateTime? LastOnline;
    }

    partial class ActorHub
    {
        /// <summary>After a user's socket opens or closes: the users who have that user as a contact learn its status, and a
        /// user who has just come online learns the status of each of its contacts.</summary>
        void OnlineStatusChanged(User user)
        {
            lock (_state)
            {
                if (!_online.ContainsKey(user.ID)) user.LastOnline = DateTime.UtcNow;
                foreach (var other in _state.Users.Where(u => u.Contacts.ContainsKey(user.ID)))
                    PushOnlineStatus(user.ID, other);
                if (_online.ContainsKey(user.ID))
                    foreach (var contact in user.Contacts.Keys)
                        PushOnlineStatus(contact, user);
            }
        }

        /// <summary>Tells a user, if online, whether the other user is online and when it was last.</summary>
        void PushOnlineStatus(Guid about, User to)
        {
            var user = _state.Users.FirstOrDefault(u => u.ID == about);
            if (user == null || !_online.ContainsKey(to.ID)) return;
            var status = new OnlineStatus { IsOnline = _online.ContainsKey(about), LastOnline = user.LastOnline };
            Push(user, to.ID, "OnlineTrackingSystem", new OnlineStatusUpdate { UserId = about.ToUUID(), OnlineStatus = status });
        }
    }
}
