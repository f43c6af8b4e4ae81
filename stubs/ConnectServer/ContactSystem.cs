// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the ContactSystem
// server actor, which keeps who has whom as a contact and tells the other side how it is filed.
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Google.Protobuf;

namespace ConnectServer
{
    partial class User
    {
        /// <summary>This user's contacts, by the contact's user id, with the categories this user put them in.</summary>
        public readonly Dictionary<Guid, ContactUpdate> Contacts = new Dictionary<Guid, ContactUpdate>();
    }

    partial class ActorHub
    {
        /// <summary>ContactUpdate and ContactRemoved change the sender's contact and push the other user a
        /// ReverseContactUpdate (all categories off for a removal); ContactRestoreRequest answers both views.</summary>
        IMessage ContactSystem(User from, IMessage message)
        {
            switch (message)
            {
                case ContactUpdate update:
                    from.Contacts[update.ContactUserId.ToGuid()] = update.Clone();
                    PushReverseContact(from, update.ContactUserId.ToGuid(), update);
                    PushOnlineStatus(update.ContactUserId.ToGuid(), from);
                    return null;
                case ContactRemoved removed:
                    from.Contacts.Remove(removed.ContactUserId.ToGuid());
                    PushReverseContact(from, removed.ContactUserId.ToGuid(), new ContactUpdate());
                    return null;
                case ContactRestoreRequest _:
                    var response = new ContactRestoreResponse();
                    response.Contacts.Add(from.Contacts.Values.Select(c => c.Clone()));
                    response.ReverseContacts.Add(_state.Users.Where(u => u.Contacts.ContainsKey(from.ID))
                        .Select(u => ReverseOf(u, u.Contacts[from.ID])));
                    return response;
                default:
                    _state.Console.WriteLine("No server actor answers {0} to ContactSystem", message.Descriptor.FullName);
                    return null;
            }
        }

        void PushReverseContact(User from, Guid to, ContactUpdate categories)
        {
            _state.Console.WriteLine("ContactSystem: user {0} files user {1} as {2}", from.ID, to, categories);
            Push(from, to, "ContactSystem", new ReverseContactUpdate { ContactUpdate = ReverseOf(from, categories) });
        }

        static ContactUpdate ReverseOf(User owner, ContactUpdate categories)
        {
            var reverse = categories.Clone();
            reverse.ContactUserId = owner.ID.ToUUID();
            return reverse;
        }

        /// <summary>A message of the server's actor to an actor of a user, relayed as the users' frames are.</summary>
        void Push(User from, Guid to, string actor, IMessage message)
        {
            var receiver = new PID { Address = "user:" + to, Id = actor };
            var frame = new RemotingMessage { Sender = PID.Server(actor), Receiver = receiver, Message = Any.Pack(message) };
            Relay(from, receiver, message.Descriptor.FullName, frame.ToByteArray());
        }
    }
}
