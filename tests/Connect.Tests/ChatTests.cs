using Connect.Common;
using Connect.Contacts;
using Connect.Crypto;
using Connect.DependencyInjection;
using Connect.Letter.ViewModels;
using Connect.MessengerNetwork.Connect.MessageContents;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.GUISupport;
using Connect.Organizer;
using Connect.Persistence.Types;
using Connect.Organizer.ViewModels;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Crypto;
using Connect.StickerGallery.ViewModels;
using Connect.TutorBot;
using Xunit;
using ViewStacks = Connect.Globals.ViewStacks;

namespace Connect.Tests;

/// <summary>The letter of the client in this process and another user, through the stand-in server.</summary>
[Collection("ConnectLoopback")]
public class ChatTests
{
    /// <summary>Adds the peer as a contact and opens its profile: the letter writes to it.</summary>
    internal static ActiveConversation OpenLetterWith(Peer peer)
    {
        Injector.Resolve<IContactService>().AddContact(NetworkUser.FromConnectUserID(peer.ID), ContactCategoryType.Public);
        // The profile is opened only once the contact list holds the peer.
        TestEnvironment.RunFramesUntil(() => Injector.Resolve<IContactService>().Contacts.Value.Any(c => c.ConnectUserID == peer.ID));
        Injector.Resolve<IOrganizerService>().OpenAndFocusContactProfile(NetworkUser.FromConnectUserID(peer.ID));
        ActiveConversation letter = null;
        // the organizer's view plays the page turn (none within a tab)
        if ((ViewStacks.Organizer.Value as CompositeViewModel)?.ViewModels.OfType<TurnPageAnimation>().Single() is TurnPageAnimation turn)
        {
            // Loading the next model and unloading the previous one finishes the page turn without
            // a view playing it.
            turn.LoadNextModelCommand.Execute();
            turn.UnloadPreviousModelCommand.Execute();
        }
        // letter is assigned inside the condition, so the value returned is the one that met it;
        // ?. keeps a stack value that is not a conversation from throwing.
        TestEnvironment.RunFramesUntil(() => (letter = ViewStacks.Letter.Value as ActiveConversation)?.ChatPartner.ConnectUserID == peer.ID);
        return letter;
    }

    /// <summary>
    /// The client's account public key, with which a peer RSA-encrypts the AES key it sends.
    /// </summary>
    static byte[] MyAccountKey()
    {
        byte[] key = null;
        Injector.Resolve<ICryptoService>().GetAccountPublicKey().Subscribe(k => key = k);
        TestEnvironment.RunFramesUntil(() => key != null);
        return key;
    }

    /// <summary>Types and sends a text, at the pace of the player's console (a line a frame, 30 frames a second).</summary>
    static void Write(ActiveConversation letter, string text)
    {
        letter.CurrentlyEnteredText.Value = text;
        // One player frame after entering the text and another after submitting it.
        PlayerFrame();
        letter.SubmitMessageCommand.Execute();
        PlayerFrame();
    }

    static void PlayerFrame()
    {
        UnityEngine.FrameLoop.RunFrame();
        // 33 ms per frame gives about 30 frames a second.
        Thread.Sleep(33);
    }

    /// <summary>
    /// Sends the client an event about one of its messages, as if from the peer's ChatSystem actor.
    /// </summary>
    static void Tell(Peer peer, ChatMessage message, ChatMessageEventType type) => peer.Send(PID.User(ChatClient.UserID, "ChatSystem"),
        new ChatMessageEvent { MessageId = message.Id, EventType = type, Time = DateTime.UtcNow }, PID.User(peer.ID, "ChatSystem"));

    [Fact]
    public void TheLetterWritesToTheContactInFocusEncryptedAndShowsWhenMessagesReachAndAreSeen()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            Write(letter, "hello");
            Write(letter, "how are you?");

            TestEnvironment.RunFramesUntil(() => peer.All<ChatMessage>().Count == 2);
            var sent = peer.All<ChatMessage>();
            // Peer.Open decrypts with the AES key the client sent first, so the texts come back
            // only if the key arrived before the messages.
            Assert.Equal(new[] { "hello", "how are you?" }, sent.Select(m => ((ChatMessagePayloadText) peer.Open(m)).Text));
            Assert.All(sent, m => Assert.IsType<ChatMessagePayloadEncrypted>(Any.Unpack(m.Payload)));
            Assert.All(sent, m => Assert.NotNull(m.TimeReachedServer));
            var mine = letter.Messages.TakeLast(2).ToList();
            // The client's own copies must also learn when they reached the server.
            TestEnvironment.RunFramesUntil(() => mine.All(m => m.TimeReachedServer.Value != null));
            Assert.Null(letter.LastMessageReceivedByThem.Value);
            // nothing has told this client that they received a message yet
            var read = false;
            Guid? receivedByThem = null;
            // The stored conversation is read as well, so no receipt is written to the database
            // either.
            Database.Read(db => db.Conversations.Single(c => c.ChatPartnerID == peer.ID).LastMessageIDReceivedByChatPartner)
                .Subscribe(x => { receivedByThem = x; read = true; });
            TestEnvironment.RunFramesUntil(() => read);
            Assert.Null(receivedByThem);

            sent.ForEach(m => Tell(peer, m, ChatMessageEventType.ReachedReceiver));
            // Receipts for both messages move the letter's received marker to the later one,
            // mine[1].
            TestEnvironment.RunFramesUntil(() => letter.LastMessageReceivedByThem.Value == mine[1]);
            Tell(peer, sent[0], ChatMessageEventType.SeenByReceiver);
            TestEnvironment.RunFramesUntil(() => letter.LastMessageSeenByThem.Value == mine[0]);
            // Only the first was seen, so the second keeps no seen time.
            Assert.Null(mine[1].TimeSeenByReceiver.Value);
        });
    }

    [Fact]
    public void MessagesWrittenBeforeTheReceiversKeyIsStoredShareOneKey()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            foreach (var text in new[] { "one", "two", "three" })
            {
                letter.CurrentlyEnteredText.Value = text;
                // Submitted without frames in between, so all three are written before the
                // receiver's key is stored and must share a single AESKey.
                letter.SubmitMessageCommand.Execute();
            }
            TestEnvironment.RunFramesUntil(() => peer.All<ChatMessage>().Count == 3);
            Assert.Single(peer.All<AESKey>());
            Assert.Equal(new[] { "one", "two", "three" }, peer.All<ChatMessage>().Select(m => (peer.Open(m) as ChatMessagePayloadText)?.Text));
        });
    }

    [Fact]
    public void ReceivedMessagesShowDecryptedInOrderAndTheSenderLearnsTheyArrivedAndWereRead()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            // Each SendChat sends a new AESKey and then the message; MyAccountKey runs frames
            // until the key is available.
            var first = peer.SendChat(ChatClient.UserID, MyAccountKey(), new ChatMessagePayloadText { Text = "one" });
            var second = peer.SendChat(ChatClient.UserID, MyAccountKey(), new ChatMessagePayloadText { Text = "two?" });
            foreach (var message in new[] { first, second })
                peer.WaitFor<ChatMessageEvent>(e => e.MessageId.Equals(message.Id) && e.EventType == ChatMessageEventType.ReachedReceiver);

            var letter = OpenLetterWith(peer);
            TestEnvironment.RunFramesUntil(() => letter.Messages.Count == 2);
            Assert.Equal(new[] { "one", "two?" }, letter.Messages.Select(m => ((MessageContentText) m.Content).Text));
            Assert.All(letter.Messages, m => Assert.False(m.IsSentByMe));
            // Nothing counts as seen until MarkAllAsRead runs.
            Assert.Null(letter.LastMessageSeenByMe.Value);

            letter.MarkAllAsReadCommand.Execute();
            foreach (var message in new[] { first, second })
                peer.WaitFor<ChatMessageEvent>(e => e.MessageId.Equals(message.Id) && e.EventType == ChatMessageEventType.SeenByReceiver);
            TestEnvironment.RunFramesUntil(() => letter.LastMessageSeenByMe.Value == letter.Messages.Last());
        });
    }

    [Fact]
    public void StickersChosenInTheGalleriesArriveAndAReceived3dStickerOpensInTheStickerStack()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            letter.SubmitSticker2dCommand.Execute();
            // The 2D sticker command puts the 2D gallery on the screen-space stack.
            var gallery2d = (StickerGallery2d) ViewStacks.ScreenSpace.Value;
            gallery2d.SendStickerCommand.Execute(gallery2d.Stickers[1]);
            letter.SubmitSticker3dCommand.Execute();
            var gallery3d = (StickerGallery3d) ViewStacks.ScreenSpace.Value;
            gallery3d.SendStickerCommand.Execute(gallery3d.Stickers[0]);
            // Sending from the 3D gallery closes it.
            Assert.IsNotType<StickerGallery3d>(ViewStacks.ScreenSpace.Value);

            TestEnvironment.RunFramesUntil(() => peer.All<ChatMessage>().Count == 2);
            var stickers = peer.All<ChatMessage>().Select(m => (ChatMessagePayloadSticker) peer.Open(m)).ToList();
            Assert.Equal(gallery2d.Stickers[1].TwoDim, new AssetLoader.AssetUri(stickers[0].AssetContext2D, stickers[0].AssetPath2D));
            // A 2D sticker carries an empty 3D path.
            Assert.Equal("", stickers[0].AssetPath3D);
            Assert.Equal(gallery3d.Stickers[0].ThreeDim, new AssetLoader.AssetUri(stickers[1].AssetContext3D, stickers[1].AssetPath3D));
            // The client's own 2D sticker, which has no 3D form, cannot be clicked.
            Assert.False(((MessageContentSticker) letter.Messages.Last(m => m.IsSentByMe && m.Content is MessageContentSticker s && !s.Manifestation.ThreeDim.HasValue).Content)
                .ClickCommand.CanExecute.Value);

            // The peer sends back the 3D sticker it received, so the client gets it as an incoming
            // message.
            peer.SendChat(ChatClient.UserID, MyAccountKey(), stickers[1]);
            TestEnvironment.RunFramesUntil(() => letter.Messages.Last() is var last && !last.IsSentByMe);
            ((MessageContentSticker) letter.Messages.Last().Content).ClickCommand.Execute();
            // Clicking a received 3D sticker shows it on the Sticker3d stack; clicking the shown
            // sticker clears that stack.
            var shown = (Sticker3d) ViewStacks.Sticker3d.Value;
            Assert.Equal(gallery3d.Stickers[0].ThreeDim.Value, shown.AssetUri);
            shown.ClickCommand.Execute();
            Assert.Null(ViewStacks.Sticker3d.Value);
        });
    }

    // The letter tells the tutor bot of a 3D sticker sent (a 2D one is no 3D sticker) and of going back from a conversation.
    [Fact]
    public void TheLetterTellsOfA3dStickerSentAndOfGoingBackToTheOverview()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            var (sent, back) = (0, 0);
            // The using declarations dispose both subscriptions when the body ends.
            using var sticker = QuestTrigger.Sticker3DSent.Subscribe(_ => sent++);
            using var goBack = QuestTrigger.GoBackFromConversation.Subscribe(_ => back++);
            letter.SubmitSticker2dCommand.Execute();
            ((StickerGallery2d) ViewStacks.ScreenSpace.Value).SendStickerCommand.Execute(((StickerGallery2d) ViewStacks.ScreenSpace.Value).Stickers[0]);
            // A 2D sticker leaves the 3D count at zero.
            Assert.Equal(0, sent);
            letter.SubmitSticker3dCommand.Execute();
            ((StickerGallery3d) ViewStacks.ScreenSpace.Value).SendStickerCommand.Execute(((StickerGallery3d) ViewStacks.ScreenSpace.Value).Stickers[0]);
            Assert.Equal(1, sent);

            Assert.Equal(0, back);
            letter.GoBackCommand.Execute();
            // Going back replaces the conversation with the chat overview and fires
            // GoBackFromConversation once.
            Assert.IsType<LetterChatOverview>(ViewStacks.Letter.Value);
            Assert.Equal(1, back);
        });
    }

    [Fact]
    public void MessagesWaitForAnOfflineUserAndLeaveAnOfflineClientInTheOrderWritten()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            // With the peer offline the client's messages still reach the server, which holds
            // them.
            peer.Disconnect();
            Write(letter, "one");
            Write(letter, "two");
            var written = letter.Messages.TakeLast(2).ToList();
            TestEnvironment.RunFramesUntil(() => written.All(m => m.TimeReachedServer.Value != null));
            Assert.Empty(peer.All<ChatMessage>());

            peer.Connect();
            // Both held messages arrive once the peer reconnects.
            TestEnvironment.RunFramesUntil(() => peer.All<ChatMessage>().Count == 2);

            // this client's socket is down: what it writes meanwhile (each message after the AES key it needs) leaves in order once it is back
            ConnectLoopback.DropSocket();
            // Waiting until the server sees the client offline makes sure "three" and "four" are
            // written while its socket is down.
            TestEnvironment.RunFramesUntil(() => !ChatClient.Server.IsOnline(ChatClient.UserID));
            Write(letter, "three");
            Write(letter, "four");
            TestEnvironment.RunFramesUntil(() => peer.All<ChatMessage>().Count == 4);
            // The as cast gives null for a message that could not be decrypted, so a message sent
            // before its key shows as a null in the sequence.
            Assert.Equal(new[] { "one", "two", "three", "four" }, peer.All<ChatMessage>().Select(m => (peer.Open(m) as ChatMessagePayloadText)?.Text));
        });
    }

    [Fact]
    public void ALogFileRequestIsAnsweredOnceWithTheLogFileUploaded()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            // A log file request payload from the peer appears in the letter as a
            // MessageContentLogFileRequest.
            peer.SendChat(ChatClient.UserID, MyAccountKey(), new ChatMessagePayloadLogFileRequest());
            TestEnvironment.RunFramesUntil(() => letter.Messages.LastOrDefault()?.Content is MessageContentLogFileRequest);
            var request = (MessageContentLogFileRequest) letter.Messages.Last().Content;
            request.SendLogFileCommand.Execute();
            // The command cannot run again once it has been used.
            Assert.False(request.SendLogFileCommand.CanExecute.Value);

            var logFile = (ChatMessagePayloadLogFile) peer.Open(peer.WaitFor<ChatMessage>());
            var uploaded = peer.Download(logFile.FileId.ToGuid());
            // The uploaded file is named after its file ID plus ".log" and holds the bytes of the
            // persistent file with that name.
            Assert.Equal(logFile.FileId.ToGuid() + ".log", uploaded.FileName);
            Assert.Equal(File.ReadAllBytes(UnityBridge.Storage.PersistentFilePath("Files/" + uploaded.FileName)), uploaded.Content);
            // Twenty more frames still leave one ChatMessage, so the request is answered only
            // once.
            for (var frame = 0; frame < 20; frame++) UnityEngine.FrameLoop.RunFrame();
            Assert.Single(peer.All<ChatMessage>());
        });
    }
}
