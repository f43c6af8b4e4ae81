/*
 * Keeps the client's contact list, stored as ClientContact and NetworkContact rows through
 * Database.Write and cached in _clientContacts. Contacts come from the messenger network service
 * stream, from account restore responses and from public AddContact calls. Each new ClientContact
 * gets one ContactInfo in _unorderedContacts, which is sampled, sorted by name and published on
 * Contacts. Adds, removals and category edits for Connect users are sent to the server. Reverse
 * contact rows from server messages are stored and mirrored in _reverseContacts, which each
 * ContactInfo reads by connect user ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Actors;
using Connect.Common;
using Connect.Common.Interfaces;
using Connect.Contacts.Types;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using UniRx;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Google.Protobuf;
using Zenject;
using ProtoContactCategoryType = Connect.Shared.ProtoMessages.Contacts.ContactCategoryType;

namespace Connect.Contacts.Internal
{
	 internal class ContactSystem : IAutoSpawnActor, IInitializePostLogin, IAccountRestoreListener
	{
		public string ActorName => "ContactSystem";
		
		/// <summary>
		/// Requests and tells go to the server actor with the same name as this one.
		/// </summary>
		private PID Server => PID.Server(ActorName);

		[Inject] private IMessengerNetworkService MessengerNetworkService;

		[Inject] private ContactRequestSystem ContactRequestSystem;

		public ReactiveList<ContactInfo> Contacts { get; } = new ReactiveList<ContactInfo>();

		/// <summary>
		/// Keyed by ClientContactID. Each ContactInfo reads its entry through LookupReactive, so
		/// replacing an entry is how category changes reach it.
		/// </summary>
		private readonly ReactiveDictionary<Guid, ClientContact> _clientContacts = new ReactiveDictionary<Guid, ClientContact>();
		/// <summary>
		/// Keyed by connect user ID.
		/// </summary>
		private readonly ReactiveDictionary<Guid, ReverseContact> _reverseContacts = new ReactiveDictionary<Guid, ReverseContact>();

		/// <summary>
		/// Only UpdateContact appends here, and only for a ClientContactID not yet cached, so each
		/// client contact gets a single ContactInfo.
		/// </summary>
		private readonly ReactiveList<ContactInfo> _unorderedContacts = new ReactiveList<ContactInfo>();

		public void SetupContext(IActorContext ctx)
		{
			// ContactRequest messages are passed straight to ContactRequestSystem.
			ctx.Handle<ContactRequest>(ContactRequestSystem.AddRequest);
			ctx.Handle<ReverseContactUpdate>(HandleReverseContactUpdate);
		}

		public void Initialize()
		{
			// Persisted reverse contacts are loaded into the cache so ContactInfo lookups find
			// them.
			Database.Read(db => db.ReverseContacts).Subscribe(reverseContact => _reverseContacts[reverseContact.UserID] = reverseContact);
			// Every contact reported by the messenger network is added with the Public category.
			MessengerNetworkService.Contacts.Subscribe(nui => AddContact(nui, ProtoContactCategoryType.Public.Yield()));
			
			// Sample publishes at most once per second and only the latest list. For example,
			// three contacts appended within 0.3 s cause a single sort and publish.
			_unorderedContacts
				.Sample(TimeSpan.FromSeconds(1))
				.Select(unorderedList => unorderedList.OrderBy(ci => ci.Name.Value).ToArray())
				.Subscribe(orderedList => Contacts.Value = orderedList);
		}

		public void OnAccountRestored()
		{
			// The response rebuilds contacts and replaces the whole reverse contact set.
			Server
				.Request<ContactRestoreResponse>(new ContactRestoreRequest())
				.Subscribe(HandleContactRestoreResponse);
		}

		public void AddContact(NetworkUser networkUser, IEnumerable<ProtoContactCategoryType> addToCategories)
		{
			var networkUserInfo = MessengerNetworkService.GetUserInfo(networkUser);
			// The network name is not certain to have arrived in the service yet, wait for it:
			AddContact(networkUserInfo, addToCategories);
		}

		public void RemoveContact(Guid clientContactID)
		{
			// The client contact and all its network contacts are removed in one write. The write
			// yields the CONNECT network user ID, or null if there is none. SingleOrDefault throws
			// if more than one CONNECT entry matches.
			Database.Write(db =>
			{
				var cc = db.ClientContacts.Find(clientContactID);
				var ncs = db.NetworkContacts.Where(nc => nc.ClientContactID == clientContactID).ToList();
				
				db.Remove(cc);
				db.RemoveRange(ncs);

				return ncs
					.Select(nc => nc.NetworkUser)
					.Where(nu => nu.NetworkID == "CONNECT")
					.Select(nu => nu.NetworkUserID)
					.SingleOrDefault();
			})
			.Subscribe(networkUserID =>
			{
				_unorderedContacts.Value = _unorderedContacts.Value.Where(ci => ci.ClientContactID != clientContactID).ToArray();
				// Contacts is filtered as well so the entry disappears at once, rather than after
				// the next one-second sample.
				Contacts.Value = Contacts.Value.Where(ci => ci.ClientContactID != clientContactID).ToArray();

				// Only contacts on the CONNECT network are reported. The stored NetworkUserID must
				// parse as a Guid.
				if (networkUserID != null)
				{
					Server.Tell(new ContactRemoved
						{
							ContactUserId = new Guid(networkUserID).ToUUID()
						});
				}
			});
		}

		public void SetContactCategories(Guid clientContactID, KeyValuePair<ProtoContactCategoryType, bool>[] categories)
		{
			Database.Write(db =>
			{
				var cc = db.ClientContacts.Find(clientContactID);

				foreach (var category in categories)
				{
					cc.SetCategory(category.Key, category.Value);
				}

				var networkUserID = db.NetworkContacts
					.Where(nc => nc.ClientContactID == clientContactID)
					.Select(nc => nc.NetworkUser)
					.Where(nu => nu.NetworkID == "CONNECT")
					.Select(nu => nu.NetworkUserID)
					.SingleOrDefault();

				return new { clientContact = cc, connectUserID = networkUserID };
			})
			.Subscribe(t =>
			{
				// Replacing the cached entry pushes the new categories to the contact's existing
				// ContactInfo.
				_clientContacts[t.clientContact.ClientContactID] = t.clientContact;

				if (t.connectUserID != null)
				{
					// All four flags are sent, not only the ones that changed.
					Server.Tell(new ContactUpdate
					{
						ContactUserId = new Guid(t.connectUserID).ToUUID(),
						InCategoryPrivate = t.clientContact.InCategoryPrivate,
						InCategoryColleagues = t.clientContact.InCategoryColleagues,
						InCategoryFriends = t.clientContact.InCategoryFriends,
						InCategoryPublic = t.clientContact.InCategoryPublic
					});
				}
			});
		}

		private void AddContact(NetworkUserInfo networkUserInfo, IEnumerable<ProtoContactCategoryType> addToCategories)
		{
			var networkUser = networkUserInfo.NetworkUser;
			
			// The write waits for the first non-empty name. A contact whose name never arrives is
			// never stored or shown.
			networkUserInfo.Name
				.First(n => n.NotNullOrEmpty())
				.Then(userName => Database.Write(db =>
				{
					// There are two possible scenarios at this point:
					// a) The contact is already known in this network:
					//    Get the ClientContact by matching its NetworkContacts
					//    to networkUser and add the given categories to it.
					// b) The contact is not known in this network yet:
					//    Create a new ClientContact and NetworkContact.

					ClientContact clientContact = null;

					// SingleOrDefault throws if two network contacts share this network user.
					var networkContact = db.NetworkContacts
						.SingleOrDefault(nc => nc.NetworkUser == networkUser);
					
					if (networkContact != null)
					{
						// A known contact keeps its stored name; userName is used only for a new
						// contact.
						clientContact = db.ClientContacts.Find(networkContact.ClientContactID);
					}
					else
					{
						clientContact = new ClientContact
						{
							ClientContactID = Guid.NewGuid(),
							Name = userName
						};

						networkContact = new NetworkContact
						{
							NetworkContactID = Guid.NewGuid(),
							ClientContactID = clientContact.ClientContactID,
							NetworkUser = networkUser
						};

						db.Add(clientContact);
						db.Add(networkContact);
					}

					// Categories are only ever set to true here. For example, a Friends contact
					// that arrives again from the network stream ends up in Friends and Public.
					foreach (var addToCategory in addToCategories)
						clientContact.SetCategory(addToCategory, true);

					return new { clientContact, networkContact };
				}))
				.Subscribe(t =>
				{
					UpdateContact(t.clientContact, networkUserInfo);

					// Send contact update to own network:
					var connectUserID = t.networkContact.NetworkUser.ConnectUserID;
					// Users without a ConnectUserID are not reported to the server.
					if (connectUserID != null)
					{
						Server.Tell(new ContactUpdate
						{
							ContactUserId = connectUserID.Value.ToUUID(),
							InCategoryPrivate = t.clientContact.InCategoryPrivate,
							InCategoryColleagues = t.clientContact.InCategoryColleagues,
							InCategoryFriends = t.clientContact.InCategoryFriends,
							InCategoryPublic = t.clientContact.InCategoryPublic,
						});
					}
				});
		}

		private void UpdateContact(ClientContact clientContact, NetworkUserInfo networkUserInfo)
		{
			var networkUser = networkUserInfo.NetworkUser;
			var clientContactID = clientContact.ClientContactID;

			// (Could be an other network that is already connected)
			if (_clientContacts.ContainsKey(clientContactID))
			{
				// Both branches store the contact. Only an ID seen for the first time also builds
				// a ContactInfo.
				_clientContacts[clientContactID] = clientContact;
			}
			else
			{
				_clientContacts[clientContactID] = clientContact;
				
				// Non-Connect users get an empty stream, so their ContactInfo never carries a
				// reverse contact.
				var reverseContact = networkUser.ConnectUserID != null
					? _reverseContacts.LookupReactive(networkUser.ConnectUserID.Value)
					: Observable.Empty<ReverseContact>();

				var ci = new ContactInfo(_clientContacts.LookupReactive(clientContactID).ToReactiveProperty(), reverseContact.ToReactiveProperty(), networkUserInfo);
				
				_unorderedContacts.Append(ci);
			}
		}

		private void HandleContactRestoreResponse(ContactRestoreResponse m)
		{
			foreach (var contactUpdate in m.Contacts)
			{
				var networkUser = NetworkUser.FromConnectUserID(contactUpdate.ContactUserId.ToGuid());

				var categories = new List<ProtoContactCategoryType>();
				
				if (contactUpdate.InCategoryPrivate) categories.Add(ProtoContactCategoryType.Private);
				if (contactUpdate.InCategoryFriends) categories.Add(ProtoContactCategoryType.Friends);
				if (contactUpdate.InCategoryColleagues) categories.Add(ProtoContactCategoryType.Colleagues);
				if (contactUpdate.InCategoryPublic) categories.Add(ProtoContactCategoryType.Public);

				// Each restored contact goes through the public overload, so it also waits for its
				// name from the messenger network service.
				AddContact(networkUser, categories.ToArray());
			}
			
			// true: the restore response is the full set, so stored rows it does not mention are
			// deleted.
			UpdateReverseContacts(m.ReverseContacts, true);
		}

		private void HandleReverseContactUpdate(ReverseContactUpdate m)
		{
			UpdateReverseContacts(m.ContactUpdate.Yield(), false);
		}

		private void UpdateReverseContacts(IEnumerable<ContactUpdate> contactUpdates, bool removeAllOther)
		{
			Database.Write(db =>
				{
					var allReverseContacts = db.ReverseContacts.ToList();
					// The set starts with every stored row, and each update removes its match. For
					// example, with A, B and C stored and a restore of B and D, D is created and B
					// is updated. A and C are deleted, and B and D are returned.
					var allReverseContactsSet = allReverseContacts.ToHashSet();

					foreach(var cu in contactUpdates)
					{
						var userID = cu.ContactUserId.ToGuid();

						// The search includes rows added earlier in this loop, so a user ID
						// repeated in one batch updates the same new row.
						var reverseContact = allReverseContacts.SingleOrDefault(e => e.UserID == userID);
						if (reverseContact == null)
						{
							reverseContact = new ReverseContact {UserID = userID};
							allReverseContacts.Add(reverseContact);
							db.Add(reverseContact);
						}
						else
						{
							allReverseContactsSet.Remove(reverseContact);
						}
						
						reverseContact.InCategoryPrivate = cu.InCategoryPrivate;
						reverseContact.InCategoryFriends = cu.InCategoryFriends;
						reverseContact.InCategoryColleagues = cu.InCategoryColleagues;
						reverseContact.InCategoryPublic = cu.InCategoryPublic;
					}

					if (removeAllOther)
					{
						db.RemoveRange(allReverseContactsSet);
						// The returned list is kept in step with the rows deleted.
						allReverseContacts.RemoveAll(allReverseContactsSet.Contains);
					}

					return allReverseContacts;
				})
				.Split()
				.Subscribe(reverseContact => _reverseContacts[reverseContact.UserID] = reverseContact);
		}
		
	}
}
