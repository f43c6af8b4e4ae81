/*
 * Tests of the contact flows between the client in this process and other users. Each test runs
 * inside ChatClient.Run or ActorThread.Run and opens Peer connections to the server. The client's
 * IContactService is driven while the peers send protocol messages and wait for the replies. The
 * client side is checked by pumping frames with TestEnvironment.RunFramesUntil until a reactive
 * value reaches the expected state, so no assertion relies on one particular frame. The last test
 * uses a ServerUnderTest with peers only, and checks what a restore request returns.
 */
using Connect.Common;
using Connect.Contacts;
using Connect.Contacts.Types;
using Connect.DependencyInjection;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.User.Service;
using Xunit;

namespace Connect.Tests;

/// <summary>Contacts between the client in this process and another user, through the stand-in server.</summary>
[Collection("ConnectLoopback")]
public class ContactsTests
{
    /// <summary>
    /// Resolved on every access, so each run gets the service the injector holds at that moment.
    /// </summary>
    static IContactService Contacts => Injector.Resolve<IContactService>();

    static ContactInfo WaitForContact(Guid user)
    {
        ContactInfo contact = null;
        // The assignment inside the predicate keeps the match found by the last check, so the
        // caller gets the entry that ended the wait.
        TestEnvironment.RunFramesUntil(() => (contact = Contacts.Contacts.Value.FirstOrDefault(c => c.ConnectUserID == user)) != null);
        return contact;
    }

    [Fact]
    public void AUserFoundBySearchIsAddedTheyLearnItAndTheirOnlineStatusShows()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            Connect.User.ViewModels.ConnectUserInfo[] found = null;
            // The search passes no criteria and is expected to list the peer once and never the
            // searching client itself.
            Injector.Resolve<IUserService>().SearchUsers(new Dictionary<string, string>()).Subscribe(x => found = x);
            TestEnvironment.RunFramesUntil(() => found != null);
            var match = Assert.Single(found, u => u.ConnectUserID == peer.ID);
            Assert.DoesNotContain(found, u => u.ConnectUserID == ChatClient.UserID);

            Contacts.AddContact(NetworkUser.FromConnectUserID(match.ConnectUserID), ContactCategoryType.Public);
            // Adding the peer as Public reaches the peer as a ReverseContactUpdate naming this
            // client, with Public set and Friends clear.
            var reverse = peer.WaitFor<ReverseContactUpdate>().ContactUpdate;
            Assert.Equal(ChatClient.UserID, reverse.ContactUserId.ToGuid());
            Assert.True(reverse.InCategoryPublic);
            Assert.False(reverse.InCategoryFriends);

            var contact = WaitForContact(peer.ID);
            // The contact's online status follows the peer's connection: online while connected,
            // then offline with a LastOnline value once the peer disconnects.
            TestEnvironment.RunFramesUntil(() => contact.OnlineStatus.Value?.IsOnline == true);
            peer.Disconnect();
            TestEnvironment.RunFramesUntil(() => contact.OnlineStatus.Value?.IsOnline == false);
            Assert.NotNull(contact.OnlineStatus.Value.LastOnline);
        });
    }

    [Fact]
    public void ARequestIsShownOnceAndAcceptingFilesTheRequesterInItsCategory()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var request = new ContactRequest { RequesterUserId = peer.ID.ToUUID(), CategoryType = ContactCategoryType.Friends };
            // The same request is sent twice to check that the client shows it only once.
            peer.Send(PID.User(ChatClient.UserID, "ContactSystem"), request);
            peer.Send(PID.User(ChatClient.UserID, "ContactSystem"), request);
            ContactRequestInfo shown = null;
            TestEnvironment.RunFramesUntil(() => (shown = Contacts.ContactRequests.Value.FirstOrDefault(r => r.Requester.ConnectUserID == peer.ID)) != null);
            // Twenty more frames give a late duplicate time to show up before Assert.Single checks
            // that only one entry exists.
            for (var frame = 0; frame < 20; frame++) UnityEngine.FrameLoop.RunFrame();
            Assert.Single(Contacts.ContactRequests.Value, r => r.Requester.ConnectUserID == peer.ID);
            Assert.Equal(ContactCategoryType.Friends, shown.ContactCategoryType);

            // Accepting sends the client's own Friends filing to the requester and removes the
            // request from the list.
            shown.AcceptCommand.Execute();
            // The predicate skips earlier updates until one arrives with Friends set.
            var reverse = peer.WaitFor<ReverseContactUpdate>(r => r.ContactUpdate.InCategoryFriends).ContactUpdate;
            Assert.Equal(ChatClient.UserID, reverse.ContactUserId.ToGuid());
            Assert.DoesNotContain(Contacts.ContactRequests.Value, r => r.Requester.ConnectUserID == peer.ID);
            Assert.Contains(ContactCategoryType.Friends, WaitForContact(peer.ID).AssignedCategories.Value);

            // the other user files this one as a colleague: the contact shows it as its reverse category
            peer.Send(PID.Server("ContactSystem"), new ContactUpdate { ContactUserId = ChatClient.UserID.ToUUID(), InCategoryColleagues = true });
            var contact = WaitForContact(peer.ID);
            TestEnvironment.RunFramesUntil(() => contact.ReverseCategories.Value?.Contains(ContactCategoryType.Colleagues) == true);
        });
    }

    [Fact]
    public void RemovingAContactTellsTheOtherUserAndTheListFollowsAsItIsRemovedOnTheOtherSide()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            Contacts.AddContact(NetworkUser.FromConnectUserID(peer.ID), ContactCategoryType.Public);
            var contact = WaitForContact(peer.ID);
            // The peer files this client as Public, which the client sees as a reverse category on
            // the contact.
            peer.Send(PID.Server("ContactSystem"), new ContactUpdate { ContactUserId = ChatClient.UserID.ToUUID(), InCategoryPublic = true });
            TestEnvironment.RunFramesUntil(() => contact.ReverseCategories.Value?.Contains(ContactCategoryType.Public) == true);

            // A removal sent by the peer clears only the reverse categories; the contact stays in
            // this client's list.
            peer.Send(PID.Server("ContactSystem"), new ContactRemoved { ContactUserId = ChatClient.UserID.ToUUID() });
            TestEnvironment.RunFramesUntil(() => contact.ReverseCategories.Value?.Length == 0);

            // Removing on this side reaches the peer as an update with Public cleared, and the
            // contact then leaves the list.
            Contacts.RemoveContact(contact.ClientContactID);
            peer.WaitFor<ReverseContactUpdate>(r => !r.ContactUpdate.InCategoryPublic);
            TestEnvironment.RunFramesUntil(() => Contacts.Contacts.Value.All(c => c.ConnectUserID != peer.ID));

            // a later change of the list leaves the removed contact out
            using var other = new Peer(ChatClient.Server);
            Contacts.AddContact(NetworkUser.FromConnectUserID(other.ID), ContactCategoryType.Public);
            WaitForContact(other.ID);
            // The list rebuilt after adding the second peer must not bring the removed contact
            // back.
            Assert.DoesNotContain(Contacts.Contacts.Value, c => c.ConnectUserID == peer.ID);
        });
    }

    [Fact]
    public void ARestoreRequestGetsTheUsersContactsAndHowTheOthersFileIt()
    {
        ActorThread.Run(() =>
        {
            using var server = new ServerUnderTest();
            using var a = new Peer(server);
            using var b = new Peer(server);
            using var c = new Peer(server);
            // a files b as a friend, b files a as a colleague, and c files a as public and then
            // removes it.
            a.Send(PID.Server("ContactSystem"), new ContactUpdate { ContactUserId = b.ID.ToUUID(), InCategoryFriends = true });
            b.Send(PID.Server("ContactSystem"), new ContactUpdate { ContactUserId = a.ID.ToUUID(), InCategoryColleagues = true });
            c.Send(PID.Server("ContactSystem"), new ContactUpdate { ContactUserId = a.ID.ToUUID(), InCategoryPublic = true });
            c.Send(PID.Server("ContactSystem"), new ContactRemoved { ContactUserId = a.ID.ToUUID() });
            // Waiting for c's removal to reach a makes sure it was handled before the restore is
            // asked for.
            a.WaitFor<ReverseContactUpdate>(r => r.ContactUpdate.ContactUserId.ToGuid() == c.ID && !r.ContactUpdate.InCategoryPublic);

            // The request carries PID.User(a.ID, "7") as its third argument, and a then receives
            // the ContactRestoreResponse.
            a.Send(PID.Server("ContactSystem"), new ContactRestoreRequest(), PID.User(a.ID, "7"));
            var restored = a.WaitFor<ContactRestoreResponse>();
            // Only a's own filing of b comes back as a contact.
            var contact = Assert.Single(restored.Contacts);
            Assert.Equal(b.ID, contact.ContactUserId.ToGuid());
            Assert.True(contact.InCategoryFriends);
            // Only b's filing of a comes back as a reverse contact; c's entry was removed and is
            // absent.
            var reverse = Assert.Single(restored.ReverseContacts);
            Assert.Equal(b.ID, reverse.ContactUserId.ToGuid());
            Assert.True(reverse.InCategoryColleagues);
            Assert.False(reverse.InCategoryFriends);
        });
    }
}
