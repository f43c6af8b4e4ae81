/*
 * Drives the organizer book through its pages (profile, album, contacts, requests and messages) as
 * the running client would, against the loopback server and extra peers that speak the protocol
 * directly. Each UI test runs inside ChatClient.Run, turns to a page with TurnTo, and then polls
 * with TestEnvironment.RunFramesUntil, because view models, database reads and server answers all
 * arrive on later frames. Results are checked in three places: the view models, the local
 * Database, and the server's console text or the messages that peers receive. AskForNewerValues
 * instead seeds the database and answers the web API routes itself.
 */
using System.Diagnostics;
using Connect.Common;
using Connect.Contacts;
using Connect.Crypto;
using Connect.DependencyInjection;
using Connect.Globals;
using Connect.GUISupport;
using Connect.Items;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Organizer;
using Connect.Organizer.ViewModels;
using Connect.Organizer.ViewModels.Chat;
using Connect.Organizer.ViewModels.Contacts;
using Connect.Organizer.ViewModels.Items;
using Connect.Organizer.ViewModels.Profiles;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Persistence.Types;
using Connect.Profiles;
using Connect.ServerProxy._Generated.DTOs;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy.Internal;
using ProtoBuf;
using UniRx;
using Xunit;
using static Connect.ServerProxy._Generated.WebServices.ProfileLabelWebService;
using static Connect.ServerProxy._Generated.WebServices.UserInfoWebService;
using LabelValue = Connect.Shared.ProtoMessages.Profile.SelfProfileRestoreResponse.Types.ProfileLabelValue;
using ProfileLabelValue = Connect.Persistence.Entities.ProfileLabelValue;

namespace Connect.Tests;

/// <summary>The organizer book, in this process as the program joins it: its pages against the stand-in server, with other
/// users at the protocol level.</summary>
[Collection("ConnectLoopback")]
public class OrganizerBookTests
{
    /// <summary>
    /// Protobuf shapes of the GetProfileLabelValues request and of the two web API answers, so the
    /// routes can read requests and write replies without the generated service types.
    /// </summary>
    [ProtoContract] struct LabelValuesInput { [ProtoMember(1)] public Guid userID; [ProtoMember(2)] public DateTime? lastModifiedOnClient; }
    [ProtoContract] struct LabelValuesOutput { [ProtoMember(1)] public List<GetProfileLabelValueDTOD> Value; }
    [ProtoContract] struct UserInfoOutput { [ProtoMember(1)] public UserInfoDTO Value; }

    [Fact]
    public void AProfileAsksForTheValuesNewerThanItsCopyAndDropsTheOnesTheServerNoLongerShows()
    {
        // Starts the worker, providers and loopback this test needs on its own, since it does not
        // run inside ChatClient.Run.
        TestEnvironment.StartBackgroundWorker();
        ChatClient.BindProviders();
        ConnectLoopback.MakeReachable();
        var client = Injector.Resolve<WebApiClient>();
        // Raises the security level to Confirmed only for the duration of the call, and puts the
        // old level back in finally even when an assertion throws.
        var level = client.CurrentSecurityLevel.Value;
        client.CurrentSecurityLevel.Value = SecurityLevel.Confirmed;
        try { AskForNewerValues(); }
        finally { client.CurrentSecurityLevel.Value = level; }
    }

    static void AskForNewerValues()
    {
        var user = Guid.NewGuid();
        // Three timestamps: newest is one day after older, and changed is two days after older, so
        // the server's answers are newer than either stored value.
        DateTime older = new(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), newest = older.AddDays(1), changed = older.AddDays(2);
        var stored = false;
        // Stores two label values with different LastModified times; the newest one, city, decides
        // what the client reports as its copy's age.
        Database.Write(db =>
        {
            foreach (var (label, value, time) in new[] { ("occupation", "baker", older), ("city", "Berlin", newest) })
                db.Add(new ProfileLabelValue { ProfileLabelValueID = ProfileLabelValue.CreateKey(user, label), UserID = user, ProfileLabelID = label, Value = value, LastModified = time });
        }).Subscribe(_ => stored = true);
        // Database.Write completes on a later frame, so the test spins frames until the stored
        // flag is set.
        TestEnvironment.RunFramesUntil(() => stored);

        // Other profile lookups can also hit these routes, so user info is answered for anyone,
        // and the label route answers an empty list for any user but this one.
        ConnectLoopback.Routes["api/UserInfo/GetUserInfo"] = _ => (200, ConnectLoopback.Serialize(new UserInfoOutput { Value = new UserInfoDTO { Name = "Bea", LastModified = older } }), null);
        ConnectLoopback.Routes["api/ProfileLabel/GetProfileLabelValues"] = body =>
            Serializer.Deserialize<LabelValuesInput>(ConnectLoopback.Payload(body)).userID != user ? (200, ConnectLoopback.Serialize(new LabelValuesOutput()), null)
                : (200, ConnectLoopback.Serialize(new LabelValuesOutput { Value = new() {
                    new GetProfileLabelValueDTOD { ProfileLabelID = "city", Value = null, LastModified = changed },
                    new GetProfileLabelValueDTOD { ProfileLabelID = "hobbies", Value = "chess", LastModified = changed } } }), null);

        // Subscribing starts the profile fetch; the using disposes the subscription when the
        // method returns.
        using var _ = Injector.Resolve<IProfileService>().GetProfileDefinition(user).Subscribe();
        List<ProfileLabelValue> values = null;
        TestEnvironment.RunFramesUntil(() =>
        {
            // Each frame issues a fresh read; the result lands in values on a later frame, and the
            // wait ends once the server's hobbies value has been written.
            Database.Read(db => db.ProfileLabelValues.Where(v => v.UserID == user).ToList()).Subscribe(v => values = v);
            return values != null && values.Any(v => v.ProfileLabelID == "hobbies");
        });

        // Single fails if this user's values were requested zero times or more than once.
        var asked = ConnectLoopback.RequestsTo("api/ProfileLabel/GetProfileLabelValues")
            .Select(r => Serializer.Deserialize<LabelValuesInput>(ConnectLoopback.Payload(r.Body))).Single(r => r.userID == user);
        // The request must carry the newest stored LastModified (city's), compared in UTC within
        // one second.
        Assert.Equal(newest, asked.lastModifiedOnClient.Value.ToUniversalTime(), TimeSpan.FromSeconds(1));
        // Worked result: city is dropped, hobbies is added from the server, and occupation, which
        // the server did not mention, is kept unchanged.
        Assert.Equal(new[] { ("hobbies", "chess"), ("occupation", "baker") },
            values.OrderBy(v => v.ProfileLabelID).Select(v => (v.ProfileLabelID, v.Value)));
    }

    static OrganizerViewStack Organizer => Injector.Resolve<OrganizerViewStack>();

    /// <summary>Clicks a tab (again after its 1 s throttle if need be) and plays the page turn as the view does; returns
    /// the new page.</summary>
    static T TurnTo<T>(OrganizerTabType type) where T : ViewModel
    {
        // The page shown before the click, so a page of the same type that was already open is not
        // mistaken for the new one.
        var before = Organizer.Value;
        var watch = Stopwatch.StartNew();
        var clicks = 0;
        T page = null;
        TestEnvironment.RunFramesUntil(() =>
        {
            // A page turn is a CompositeViewModel holding a TurnPageAnimation; loading the next
            // model and unloading the previous one completes it in the same way the view does once
            // its animation ends.
            if (Organizer.Value is CompositeViewModel composite && composite.ViewModels.OfType<TurnPageAnimation>().FirstOrDefault() is { } turn)
            {
                turn.LoadNextModelCommand.Execute();
                turn.UnloadPreviousModelCommand.Execute();
            }
            if ((page = Organizer.Value as T) != null && page != before) return true;
            // Click timing: with clicks at 0 the first frame clicks at once; after one click it
            // waits until 1100 ms have passed, just past the 1 s throttle, before clicking again,
            // and so on for 2200 ms and later.
            if (watch.ElapsedMilliseconds < 1100 * clicks) return false;
            clicks++;
            Organizer.OrganizerTabs.Single(t => t.Type == type).ClickCommand.Execute();
            return false;
        });
        return page;
    }

    static T Page<T>(Func<T, bool> ready = null) where T : ViewModel
    {
        T page = null;
        // Returns the first page of type T for which ready holds; without ready, any page of type
        // T will do.
        TestEnvironment.RunFramesUntil(() => (page = Organizer.Value as T) != null && (ready == null || ready(page)));
        return page;
    }

    /// <summary>Waits until the profile schema that the client downloads after logging in is stored.</summary>
    static void WaitForProfileSchema()
    {
        var schema = false;
        TestEnvironment.RunFramesUntil(() =>
        {
            // Errors are swallowed so a failed query is simply tried again on the next frame; the
            // wait ends when some section defines a city label.
            Injector.Resolve<IProfileService>().GetAllProfileSectionDefinition()
                .Subscribe(sections => schema = sections.Any(section => section.ProfileLabels.Any(l => l.ProfileLabelID == "city")), _ => { });
            return schema;
        });
    }

    /// <summary>
    /// Polls the server's console text until it contains the exact line.
    /// </summary>
    static void WaitForServer(string line) => TestEnvironment.RunFramesUntil(() => ChatClient.Server.Console.Contains(line));

    /// <summary>The page elements that follow a label's name on my profile in edit mode: its input, then its permissions.</summary>
    static List<object> LabelElements(SelfProfile profile, string label) => profile.Entries.Value
        .SkipWhile(e => !(e is ProfileElements.ProfileLabelName name && name.Text == label)).Skip(1).Take(2).ToList();

    /// <summary>
    /// Rows hold two labels, and the second is null when the count is odd, so nulls are filtered
    /// out.
    /// </summary>
    static string[] ShownLabels(SelfProfile profile) => profile.Entries.Value.OfType<ProfileElements.ProfileLabelNameDouble>()
        .SelectMany(d => new[] { d.Label1, d.Label2 }).Where(l => l != null).ToArray();

    [Fact]
    public void MyProfileEditedAndSavedReachesTheServerShowsToTheChosenCategoryAndDiscardingRestoresIt()
    {
        ChatClient.Run(() =>
        {
            var me = ChatClient.UserID;
            WaitForProfileSchema(); // the page reads it once, when it is built
            var profile = TurnTo<SelfProfile>(OrganizerTabType.Profile);
            TestEnvironment.RunFramesUntil(() => ShownLabels(profile).Contains("City"));
            // A long press on a label row switches the profile to edit mode, which inserts the
            // input and permission elements after each label name.
            profile.Entries.Value.OfType<ProfileElements.ProfileLabelNameDouble>().First().LongPressCommand.Execute();
            TestEnvironment.RunFramesUntil(() => LabelElements(profile, "City").Count == 2);
            var city = LabelElements(profile, "City");
            ((ProfileElements.ProfileInputField) city[0]).FormElement.TrySetValue("Berlin");
            ((ProfileElements.ProfilePermissions) city[1]).Permissions[ContactCategoryType.Public].ClickCommand.Execute();
            profile.Name.Value = "Annie";
            profile.EditModeInteractor.Value.SaveChangesCommand.Execute();
            // Both waits confirm that the save reached the server: one for the label value with
            // its visibility and one for the new name.
            WaitForServer($"ProfileSystem: user {me} set city to \"Berlin\" (private False, friends False, colleagues False, public True)");
            WaitForServer($"Profile: user {me} is now called Annie");

            // Saving rebuilds the page, so the test waits for a new SelfProfile instance that
            // shows the city again.
            var saved = Page<SelfProfile>(p => p != profile && ShownLabels(p).Contains("City"));
            string stored = null;
            TestEnvironment.RunFramesUntil(() =>
            {
                // The new nickname must also reach the local UserInfos table; the read is repeated
                // each frame until it does.
                Database.Read(db => db.UserInfos.Where(u => u.UserID == me).Select(u => u.Nickname).FirstOrDefault()).Subscribe(n => stored = n);
                return stored == "Annie";
            });
            saved.Entries.Value.OfType<ProfileElements.ProfileLabelNameDouble>().First().LongPressCommand.Execute();
            TestEnvironment.RunFramesUntil(() => LabelElements(saved, "City").Count == 2);
            Assert.Equal("Berlin", ((ProfileElements.ProfileInputField) LabelElements(saved, "City")[0]).FormElement.Content.Value);
            ((ProfileElements.ProfileInputField) LabelElements(saved, "City")[0]).FormElement.TrySetValue("Paris");
            saved.Name.Value = "Bob";
            // Discarding must rebuild the page from the saved state: Berlin returns, edit mode
            // ends, the name is not Bob, and the server never sees Paris or Bob.
            saved.EditModeInteractor.Value.DiscardChangesCommand.Execute();
            var discarded = Page<SelfProfile>(p => p != saved && p.Entries.Value.OfType<ProfileElements.ProfileLabelValueDouble>()
                .Any(d => d.FormElement1.Content.Value == "Berlin" || d.FormElement2?.Content.Value == "Berlin"));
            Assert.False(discarded.IsInEditMode.Value);
            Assert.NotEqual("Bob", discarded.Name.Value);
            Assert.DoesNotContain("Paris", ChatClient.Server.Console);
            Assert.DoesNotContain("called Bob", ChatClient.Server.Console);

            // the preview of a category shows only what I show to it
            var publicTab = discarded.CategoryTabs[(int) ContactCategoryType.Public];
            publicTab.ClickCommand.Execute();
            TestEnvironment.RunFramesUntil(() => ShownLabels(discarded).SequenceEqual(new[] { "City" }));
            publicTab.ClickCommand.Execute();
            discarded.CategoryTabs[(int) ContactCategoryType.Friends].ClickCommand.Execute();
            TestEnvironment.RunFramesUntil(() => ShownLabels(discarded).Length == 0);
            discarded.CategoryTabs[(int) ContactCategoryType.Friends].ClickCommand.Execute();

            // a new photo is uploaded and others download it
            var photo = Path.Combine(TestEnvironment.DataPath, "photo.png");
            // The file's bytes are compared unchanged after another peer downloads them.
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            Injector.Resolve<IProfileService>().UpdatePhoto(photo.ToURL());
            WaitForServer($"Profile: user {me} has a new photo");
            // Worked split: "Profile: user {me} has a new photo X" splits on spaces into Profile:,
            // user, id, has, a, new, photo, so index 7 is the file ID that follows.
            var fileID = Guid.Parse(ChatClient.Server.Console.Split('\n').Last(l => l.StartsWith($"Profile: user {me} has a new photo")).Split(' ')[7]);
            using var peer = new Peer(ChatClient.Server);
            Assert.Equal(File.ReadAllBytes(photo), peer.Download(fileID).Content);
        });
    }

    [Fact]
    public void TheAlbumRedeemsAnUnlockCodeAndAnItemsToggleShowsOrHidesItsDeskObject()
    {
        ChatClient.Run(() =>
        {
            var album = TurnTo<ItemsList>(OrganizerTabType.Album);
            // With an empty code input the unlock command starts out disabled.
            Assert.False(album.UnlockItemCommand.CanExecute.Value);
            // the Blog tab has no page: a click leaves the book on the album
            Organizer.OrganizerTabs.Single(t => t.Type == OrganizerTabType.Blog).ClickCommand.Execute();
            // Five frames are enough time for a page turn to start; the book must still show the
            // same album instance.
            for (var frame = 0; frame < 5; frame++) UnityEngine.FrameLoop.RunFrame();
            Assert.Same(album, Organizer.Value);
            // the catalogue, as every login restores it (the answers to this client's first login may be lost when the
            // harness replaces its socket)
            Injector.ResolveAll<Connect.Common.Interfaces.IInitializePostLogin>().Single(i => i.GetType().Name == "ItemSystem").Initialize();
            // The wait lasts until the Locket item definition from the catalogue is stored
            // locally, since code lookup depends on it.
            var restored = false;
            TestEnvironment.RunFramesUntil(() => { Database.Read(db => db.ItemDefinitions.Any(d => d.Name == "Locket")).Subscribe(x => restored = x); return restored; });
            // The lower-case code is already accepted; a wrong code shows the error text and
            // disables the command; the upper-case code is then redeemed.
            album.UnlockCodeInput.TrySetValue("locket01");
            TestEnvironment.RunFramesUntil(() => album.UnlockCodeLocalizedText.Value == "Redeem Locket" && album.UnlockItemCommand.CanExecute.Value);
            album.UnlockCodeInput.TrySetValue("WRONGCOD");
            TestEnvironment.RunFramesUntil(() => album.UnlockCodeLocalizedText.Value == "Enter a valid code.");
            Assert.False(album.UnlockItemCommand.CanExecute.Value);
            album.UnlockCodeInput.TrySetValue("LOCKET01");
            TestEnvironment.RunFramesUntil(() => album.UnlockCodeLocalizedText.Value == "Redeem Locket");
            album.UnlockItemCommand.Execute();
            ItemsList.Entry locket = null;
            TestEnvironment.RunFramesUntil(() => (locket = album.Entries.Value.FirstOrDefault(e => e.Name == "Locket")) != null);
            // Redeeming clears the code input.
            Assert.Equal("", album.UnlockCodeInput.Content.Value);
            UnityEngine.Texture2D image = null;
            // Requests the item's image at size 64; the wait ends once a texture arrives.
            locket.Image(64).Subscribe(t => image = t);
            TestEnvironment.RunFramesUntil(() => image != null);

            var desk = Injector.Resolve<LocketViewStack>();
            TestEnvironment.RunFramesUntil(() => desk.Value is Locket);
            // An empty toggle value removes the Locket from the desk stack, and a non-empty one
            // puts it back.
            locket.Toggle.TrySetValue("");
            TestEnvironment.RunFramesUntil(() => desk.Value == null);
            locket.Toggle.TrySetValue("x");
            TestEnvironment.RunFramesUntil(() => desk.Value is Locket);

            locket.OpenCommand.Execute();
            var feature = Page<ItemFeature>();
            Assert.Equal("Locket", feature.HeaderLocalizedText);
            Assert.Contains("Epic rare", feature.RarityText);
            Assert.Equal("A locket that lies on your desk.", feature.Description);
        });
    }

    /// <summary>
    /// Keeps only the list entries whose client contact belongs to one of the given peers, matched
    /// through the contact service's ClientContactID and ConnectUserID.
    /// </summary>
    static ContactListEntry[] Listed(ContactList list, params Peer[] peers) =>
        list.Entries.Value.Where(e => peers.Any(p => Injector.Resolve<IContactService>().Contacts.Value
            .Any(c => c.ClientContactID == e.ClientContactID && c.ConnectUserID == p.ID))).ToArray();

    [Fact]
    public void AUserFoundByAProfileFieldIsAddedThenTheListFiltersByNameAndCategoryAndTheProfileFilesThem()
    {
        ChatClient.Run(() =>
        {
            using var bea = new Peer(ChatClient.Server);
            using var carl = new Peer(ChatClient.Server);
            // A town name unique to this run, so the search matches only these two peers.
            var town = "Town" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // bea shows the town publicly and carl to friends only, so a search by someone who is
            // not carl's friend finds bea alone.
            bea.Send(PID.Server("ProfileSystem"), new LabelValue { ProfileLabelId = "city", Value = town, IsVisiblePublic = true });
            carl.Send(PID.Server("ProfileSystem"), new LabelValue { ProfileLabelId = "city", Value = town, IsVisibleFriends = true });
            WaitForServer($"ProfileSystem: user {carl.ID} set city");

            WaitForProfileSchema(); // which the search form shows
            var list = TurnTo<ContactList>(OrganizerTabType.Contacts);
            list.OpenContactSearchCommand.Execute();
            var search = Page<ContactSearch>(p => p.Sections.Value?.Length > 0);
            // The lower-cased town is entered, so the search is expected to match regardless of
            // case.
            search.Sections.Value.SelectMany(section => section.Labels.Value).Single(l => l.Name == "City").Interactive.FormElement.TrySetValue(town.ToLower());
            search.SearchCommand.Execute();
            var results = Page<ContactRecommendations>(p => p.Entries.Value.Count > 0);
            var found = Assert.Single(results.Entries.Value); // carl shows the town to friends only
            found.AddUserContactCommand.Execute();
            // Adding from the search results files bea as public, which she learns through a
            // ReverseContactUpdate.
            Assert.True(bea.WaitFor<ReverseContactUpdate>().ContactUpdate.InCategoryPublic);
            // carl is added straight through the contact service, as a friend.
            Injector.Resolve<IContactService>().AddContact(NetworkUser.FromConnectUserID(carl.ID), ContactCategoryType.Friends);

            // Turning to the tab again yields a fresh list that includes both new contacts.
            list = TurnTo<ContactList>(OrganizerTabType.Contacts);
            TestEnvironment.RunFramesUntil(() => Listed(list, bea, carl).Length == 2);
            var beaName = Listed(list, bea).Single().Name.Value;
            list.HeaderButton.ClickCommand.Execute();
            // The upper-cased name must still match, leaving bea as the only entry.
            list.FilterInput.TrySetValue(beaName.ToUpper());
            TestEnvironment.RunFramesUntil(() => list.Entries.Value.Length == 1 && Listed(list, bea).Length == 1);
            list.FilterInput.TrySetValue("");
            var friends = list.CategoryTabs[(int) ContactCategoryType.Friends];
            // The Friends tab narrows the list to carl; a second click clears the filter and both
            // return.
            friends.ClickCommand.Execute();
            TestEnvironment.RunFramesUntil(() => Listed(list, bea, carl).Length == 1 && Listed(list, carl).Length == 1);
            friends.ClickCommand.Execute();
            TestEnvironment.RunFramesUntil(() => Listed(list, bea, carl).Length == 2);

            // bea's profile: what she shows me, the contacts next to her, filing her as a friend, asking to be her colleague
            var entries = list.Entries.Value;
            var index = Array.IndexOf(entries, Listed(list, bea).Single());
            entries[index].OpenProfileCommand.Execute();
            var profile = Page<ClientContactProfile>(p => p.Sections.Value?.SelectMany(section => section.Labels.Value).Any(l => l.LabelValue.Value == town) == true);
            Assert.Equal(bea.ID, profile.ContactInfo.ConnectUserID);
            var contacts = Injector.Resolve<IContactService>().Contacts.Value;
            var at = contacts.IndexOf(profile.ContactInfo);
            // Next is enabled only when the contact is not last in the service's list, and
            // previous only when it is not first.
            Assert.Equal(at < contacts.Count - 1, profile.LoadNextContactCommand.CanExecute.Value);
            Assert.Equal(at > 0, profile.LoadPreviousContactCommand.CanExecute.Value);
            (at > 0 ? profile.LoadPreviousContactCommand : profile.LoadNextContactCommand).Execute();
            var neighbour = Page<ClientContactProfile>(p => p != profile);
            Assert.Same(contacts[at > 0 ? at - 1 : at + 1], neighbour.ContactInfo);
            (at > 0 ? neighbour.LoadNextContactCommand : neighbour.LoadPreviousContactCommand).Execute();
            profile = Page<ClientContactProfile>(p => p != neighbour);
            Assert.Same(contacts[at], profile.ContactInfo);

            var screen = Injector.Resolve<ScreenSpaceViewStack>();
            // Clicking a category tab on a contact's profile opens a two-button memo on the
            // screen-space stack.
            profile.CategoryTabs[(int) ContactCategoryType.Friends].ClickCommand.Execute();
            ((Memo2Buttons) screen.Value).FirstButton.Execute();
            Assert.Null(screen.Value);
            Assert.True(bea.WaitFor<ReverseContactUpdate>(r => r.ContactUpdate.InCategoryFriends).ContactUpdate.InCategoryPublic);
            profile.CategoryTabs[(int) ContactCategoryType.Colleagues].ClickCommand.Execute();
            ((Memo2Buttons) screen.Value).SecondButton.Execute();
            var request = bea.WaitFor<ContactRequest>();
            Assert.Equal(ChatClient.UserID, request.RequesterUserId.ToGuid());
            Assert.Equal(ContactCategoryType.Colleagues, request.CategoryType);
        });
    }

    [Fact]
    public void TheRequestsPageAcceptsAndRejectsAndTheMessagesTabFiltersConversationsAndOpensOneInTheLetter()
    {
        ChatClient.Run(() =>
        {
            using var dan = new Peer(ChatClient.Server);
            using var eve = new Peer(ChatClient.Server);
            // Both peers send contact requests to this client's ContactSystem, one for Friends and
            // one for Colleagues.
            dan.Send(PID.User(ChatClient.UserID, "ContactSystem"), new ContactRequest { RequesterUserId = dan.ID.ToUUID(), CategoryType = ContactCategoryType.Friends });
            eve.Send(PID.User(ChatClient.UserID, "ContactSystem"), new ContactRequest { RequesterUserId = eve.ID.ToUUID(), CategoryType = ContactCategoryType.Colleagues });

            var list = TurnTo<ContactList>(OrganizerTabType.Contacts);
            var service = Injector.Resolve<IContactService>();
            TestEnvironment.RunFramesUntil(() => service.ContactRequests.Value.Count(r => r.Requester.ConnectUserID == dan.ID || r.Requester.ConnectUserID == eve.ID) == 2);
            // The list's badge counts every pending request, not only these two.
            Assert.Equal(service.ContactRequests.Value.Length, list.NumOfContactRequests.Value);
            list.OpenContactRequestsCommand.Execute();
            var requests = Page<ContactRequests>();
            // Uses the peer's index in the service's request array to pick an entry, which assumes
            // the page lists requests in the same order.
            ContactRequestEntry From(Peer peer) => requests.Entries.Value[Array.FindIndex(service.ContactRequests.Value, r => r.Requester.ConnectUserID == peer.ID)];
            Assert.Equal(ContactCategoryType.Friends, From(dan).ContactCategory);
            From(dan).AcceptCommand.Execute();
            From(eve).RejectCommand.Execute();
            // Accepting tells dan he is in Friends; rejecting eve leaves no contact for her and
            // sends her no update.
            Assert.True(dan.WaitFor<ReverseContactUpdate>().ContactUpdate.InCategoryFriends);
            TestEnvironment.RunFramesUntil(() => requests.Entries.Value.Length == service.ContactRequests.Value.Length
                && service.ContactRequests.Value.All(r => r.Requester.ConnectUserID != dan.ID && r.Requester.ConnectUserID != eve.ID));
            Assert.DoesNotContain(service.Contacts.Value, c => c.ConnectUserID == eve.ID);
            // the overview filters by the categories the client knows when a filter is clicked
            TestEnvironment.RunFramesUntil(() => service.Contacts.Value.Any(c => c.ConnectUserID == dan.ID && c.AssignedCategories.Value.Contains(ContactCategoryType.Friends)));
            Assert.Empty(eve.All<ReverseContactUpdate>());

            // dan writes: his conversation is on the messages tab, under friends but not under colleagues, and opens in the letter
            byte[] myKey = null;
            // dan's chat is sent with this client's account public key, so the test waits until
            // the key has been read.
            Injector.Resolve<ICryptoService>().GetAccountPublicKey().Subscribe(k => myKey = k);
            TestEnvironment.RunFramesUntil(() => myKey != null);
            dan.SendChat(ChatClient.UserID, myKey, new ChatMessagePayloadText { Text = "hi from dan" });
            var overview = TurnTo<ChatOverview>(OrganizerTabType.Messages);
            ConversationInfo Dan() => overview.Conversations.Value.FirstOrDefault(c => c.ChatPartnerNetworkUser.NetworkUserID == dan.ID.ToString());
            TestEnvironment.RunFramesUntil(() => Dan() != null);
            var friends = overview.CategoryTabs[(int) ContactCategoryType.Friends];
            var colleagues = overview.CategoryTabs[(int) ContactCategoryType.Colleagues];
            friends.ClickCommand.Execute();
            // Under Friends, dan's conversation stays and the TutorBot's is hidden.
            TestEnvironment.RunFramesUntil(() => Dan() != null && overview.Conversations.Value.All(c => c.ChatPartnerName.Value != "TutorBot"));
            friends.ClickCommand.Execute();
            colleagues.ClickCommand.Execute();
            // Under Colleagues dan is hidden; clicking again clears the filter and he returns.
            TestEnvironment.RunFramesUntil(() => Dan() == null);
            colleagues.ClickCommand.Execute();
            TestEnvironment.RunFramesUntil(() => Dan() != null);

            // Making the conversation active is expected to set the messenger service's
            // ActiveConversation to dan.
            Dan().MakeActiveCommand.Execute();
            var messenger = Injector.Resolve<IMessengerNetworkService>();
            TestEnvironment.RunFramesUntil(() => messenger.ActiveConversation.Value?.ChatPartner.NetworkUser.NetworkUserID == dan.ID.ToString());
        });
    }
}
