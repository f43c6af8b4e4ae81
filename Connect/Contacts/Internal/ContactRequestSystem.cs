/*
 * Keeps the incoming contact requests, stored in the local database and published as a reactive
 * array. Each incoming request is stored once per requester and category, then wrapped with accept
 * and reject commands. Firing either command removes the request from both the list and the
 * database, and accepting also adds the requester as a contact. Outgoing requests are only sent as
 * messages to the target user's actor. Stored requests are loaded once injection completes.
 */
using System.Linq;
using Zenject;
using UniRx;
using Connect.MessengerNetwork;
using Connect.Common;
using Connect.Persistence.Types;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages;
using Connect.Contacts.Types;
using Connect.User.Service;
using Connect.Actors;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities;

namespace Connect.Contacts.Internal
{
    public class ContactRequestSystem
    {
        /// <summary>
        /// Replaced with a new array on every change rather than mutated, so subscribers see each
        /// change; starts empty.
        /// </summary>
        public ReactiveProperty<ContactRequestInfo[]> Requests { get; } = new ReactiveProperty<ContactRequestInfo[]>(new ContactRequestInfo[0]);

        public void AddRequest(ContactRequest r)
        {
            var userID = r.RequesterUserId.ToGuid();

            Database.Write(
                db => {
                    // A repeat request from the same requester for the same category is dropped:
                    // returning null makes WhereNotNull skip the list update.
                    if(db.ClientContactRequests.Any(ccr => ccr.RequesterUserID == userID && ccr.ContactCategoryType == r.CategoryType))
                    {
                        return null;
                    }
                    else
                    {
                        var entity = new ClientContactRequest
                        {
                            ClientContactRequestID = System.Guid.NewGuid(),
                            RequesterUserID = userID,
                            ContactCategoryType = r.CategoryType
                        };

                        db.Add(entity);

                        return entity;
                    }
                })
                .WhereNotNull()
                .Subscribe(entity => 
                {
                    this.Requests.Value = this.Requests.Value.Concat(this.BuildRequestInfo(entity)).ToArray();
                });
        }

        /// <summary>
        /// Only sends the message to the target user's ContactSystem actor; nothing is stored
        /// locally for outgoing requests.
        /// </summary>
        public void CreateRequest(System.Guid userID, ContactCategoryType type) => PID.User(userID, "ContactSystem").Tell(new ContactRequest()
        {
            RequesterUserId = this.UserService.LocalUserID.ToUUID(),
            CategoryType = type
        });

        [Inject]
        private IMessengerNetworkService MessengerNetworkService;
        [Inject]
        private IUserService UserService;
        [Inject]
        private IContactService ContactService;

        private ContactRequestInfo BuildRequestInfo(ClientContactRequest entity)
        {
            // Requesters are always treated as users of the CONNECT network, keyed by the string
            // form of their ID.
            var networkUser = new NetworkUser("CONNECT", entity.RequesterUserID.ToString());
            var networkUserInfo = this.MessengerNetworkService.GetUserInfo(networkUser);

            var requestInfo = new ContactRequestInfo(entity.ClientContactRequestID, networkUserInfo, entity.ContactCategoryType, 
                acceptCommand: Command.Create(() => this.AcceptRequest(entity)),
                rejectCommand: Command.Create());

            // First() lets only the first command to fire trigger removal, so the request is
            // removed once even if both commands execute.
            requestInfo.AcceptCommand
                .Merge(requestInfo.RejectCommand)
                .First()
                .Subscribe(_ => this.RemoveRequest(requestInfo.ClientContactRequestID));

            return requestInfo;
        }

        private void RemoveRequest(System.Guid clientContactRequestID)
        {
            this.Requests.Value = this.Requests.Value.Where(r => r.ClientContactRequestID != clientContactRequestID).ToArray();
            Database.Remove<ClientContactRequest>(clientContactRequestID);
        }

        private void AcceptRequest(ClientContactRequest entity) => this.ContactService.AddContact(NetworkUser.FromConnectUserID(entity.RequesterUserID), new ContactCategoryType[] { entity.ContactCategoryType });

        /// <summary>
        /// As a Zenject inject method this runs after the injected fields are set, which
        /// BuildRequestInfo needs; it replaces Requests with every stored row.
        /// </summary>
        [Inject]
        private void LoadRequests()
        {
            Database.Read(db => db.ClientContactRequests.ToArray())
                .SelectEach(this.BuildRequestInfo)
                .Subscribe(requests => this.Requests.Value = requests);
        }
    }
}
