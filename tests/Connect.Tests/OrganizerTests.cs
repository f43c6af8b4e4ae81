/*
 * Tests two parts of the module without the full client. First, the reader renders a book page
 * from a downloaded PDF, while its prefetch of a missing PDF fails only as a logged exception.
 * Second, the messenger notification list is built from hand-made builders and services, with
 * private fields set and Init called by reflection. The test then pushes conversation infos and
 * messages through an in-memory messenger and checks the list, the counts, the open command and
 * the ring sound.
 */
using System.Reflection;
using System.Text;
using Connect.Audio;
using Connect.Common;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.MessengerNotifications;
using Connect.MessengerNotifications.ViewModels;
using Readable = Connect.Persistence.Entities.Readable;
using Connect.Reader.Types;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.ThreadSupport;
using Connect.TutorBot;
using Connect.UnityBridge;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using UniRx;
using UnityEngine;
using Xunit;

namespace Connect.Tests;

public class OrganizerTests
{
    /// <summary>
    /// Includes non-public members so that private fields and methods can be reached.
    /// </summary>
    static readonly BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    /// <summary>
    /// GetField returns null for an unknown name, so a misspelt field fails with a
    /// NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field, Members).SetValue(target, value);

    /// <summary>
    /// Loads the type from Connect.Module and throws if it is missing; passing true allows a
    /// non-public constructor.
    /// </summary>
    static object Create(string typeName) => Activator.CreateInstance(Type.GetType(typeName + ", Connect.Module", true), true);

    [Fact]
    public void ReaderRendersAPageFromTheReadablesDownloadedPdfAndSkipsAMissingOne()
    {
        TestEnvironment.StartBackgroundWorker();
        var failures = new List<string>();
        // Errors raised on the worker surface only as logged exceptions, so the test collects
        // them.
        Application.LogCallback watch = (condition, _, type) => { if (type == LogType.Exception) failures.Add(condition); };
        Application.logMessageReceived += watch;

        var book = new Readable { ID = Guid.NewGuid(), Type = Readable.ReadableType.Book, NumPages = 2 };
        var folder = Storage.PersistentFilePath($"Reader/{book.ID}");
        Directory.CreateDirectory(folder);
        // Only file 2 exists; file 4, which the prefetch of page 3 needs, is never written.
        File.WriteAllBytes(Path.Combine(folder, "2.pdf"), Encoding.ASCII.GetBytes("%PDF-1.4 page two"));

        var controller = Injector.Resolve(Type.GetType("Connect.Reader.Internal.ReaderController, Connect.Module", true));
        // Page numbers are passed to GetRenderedPage as they are, and the comment below maps page
        // 1 to PDF file 2.
        var page = (Page) controller.GetType().GetMethod("GetRenderedPage").Invoke(controller, new object[] { book, 1 });

        // page 1 of a book is PDF file 2; it is rendered to 1.png and loaded as the page texture
        TestEnvironment.RunFramesUntil(() => page.Texture.Value != null);
        Assert.Equal(1, page.PageNumber);
        Assert.True(File.Exists(Path.Combine(folder, "1.png")));

        // the prefetch of page 3 (PDF file 4, not downloaded) fails on the worker, and its error comes back, without rendering anything
        TestEnvironment.RunFramesUntil(() => failures.Any(e => e.StartsWith("FileNotFoundException") && e.Contains("4.pdf")));
        Application.logMessageReceived -= watch;
        Assert.False(File.Exists(Path.Combine(folder, "3.png")));
    }

    /// <summary>
    /// An in-memory messenger service: the test feeds conversations through Infos and messages
    /// through Received, and every other member returns empty, null or nothing.
    /// </summary>
    sealed class Messenger : IMessengerNetworkService
    {
        /// <summary>
        /// A ReplaySubject, so every info pushed is also replayed to any subscriber that arrives
        /// later.
        /// </summary>
        public readonly ReplaySubject<ConversationInfo> Infos = new();
        public readonly Subject<Message> Received = new();
        public IObservable<Conversation> Conversations => Observable.Empty<Conversation>();
        public IObservable<ConversationInfo> ConversationInfos => Infos;
        public IObservable<Message> OnMessageReceived => Received;
        public Conversation GetOrCreateConversationWithUser(NetworkUser networkUser) => null;
        public void LoadMoreConversations() { }
        public IObservable<NetworkUserInfo> Contacts => Observable.Empty<NetworkUserInfo>();
        public NetworkUserInfo GetUserInfo(NetworkUser networkUser) => null;
        public void ShowConfigurationOptions(string networkID) { }
        public IReadOnlyReactiveProperty<MessengerNetworkStatus> NetworkStatus(string networkID) => new ReactiveProperty<MessengerNetworkStatus>();
        public ReactiveProperty<Conversation> ActiveConversation { get; } = new();
    }

    /// <summary>
    /// Serves Ring as the default notification sound and records every clip played, so rings can be
    /// counted.
    /// </summary>
    sealed class Sounds : IAudioClipProvider, IAudioService
    {
        public readonly AudioClip Ring = new AudioClip();
        public readonly List<AudioClip> Played = new();
        public IObservable<AudioClip> GetDefaultNotificationSound() => Observable.Return(Ring);
        public void PlaySound(AudioClip sound) => Played.Add(sound);
    }

    /// <summary>
    /// Builds a conversation with the given partner, unread count and open command; its other
    /// streams never emit.
    /// </summary>
    static ConversationInfo Info(string partner, ReactiveProperty<int> count, ReactiveCommand open) =>
        new ConversationInfo(
            Observable.Never<Sprite>(), count, new ReactiveProperty<Sprite>(),
            new NetworkUserInfo(new ReactiveProperty<string>(partner), _ => Observable.Never<Texture2D>(), new ReactiveProperty<OnlineStatus>(),
                false, null, new NetworkUser("SMS", partner), null),
            Observable.Never<Message>(), Observable.Never<Message>(), open);

    [Fact]
    public void MessengerNotificationsListConversationsWithCountsOpenThemAndRingOnIncomingMessages()
    {
        var messenger = new Messenger();
        var sounds = new Sounds();
        // The list builder, its notification builder and the view stack get their dependencies by
        // reflection, and Init must run after all fields are set.
        var listBuilder = Create("Connect.MessengerNotifications.ViewModels.MessengerNotificationList+Builder");
        Set(listBuilder, "MessengerNetworkService", messenger);
        Set(listBuilder, "MessengerNotificationBuilder", Create("Connect.MessengerNotifications.ViewModels.MessengerNotification+Builder"));
        var stack = new MessengerNotificationsViewStack();
        Set(stack, "MessengerNotificationListBuilder", listBuilder);
        Set(stack, "MessengerNetworkService", messenger);
        Set(stack, "AudioClipProvider", sounds);
        Set(stack, "AudioService", sounds);
        typeof(MessengerNotificationsViewStack).GetMethod("Init", Members).Invoke(stack, null);

        var aliceCount = new ReactiveProperty<int>(2);
        var bobCount = new ReactiveProperty<int>(0);
        var aliceOpened = 0;
        var openAlice = Command.Create(() => aliceOpened++);
        messenger.Infos.OnNext(Info("alice", aliceCount, openAlice));
        messenger.Infos.OnNext(Info("bob", bobCount, Command.Create()));

        var list = Assert.IsType<MessengerNotificationList>(stack.Value);
        // Only alice has unread messages (2 against bob's 0), so she is the only entry and the
        // total is 2.
        TestEnvironment.RunFramesUntil(() => list.Notifications.Value.Count == 1);
        var alice = Assert.Single(list.Notifications.Value);
        Assert.Equal("alice", alice.ChatPartnerName.Value);
        Assert.Equal(2, list.TotalCount.Value);

        // bob's unread message shows up; reading alice's conversation removes her
        bobCount.Value = 1;
        aliceCount.Value = 0;
        TestEnvironment.RunFramesUntil(() => list.Notifications.Value.Count == 1 && list.Notifications.Value[0].ChatPartnerName.Value == "bob");
        Assert.Equal(1, list.TotalCount.Value);

        var clicked = false;
        // Opening a conversation must fire the quest trigger and run its open command once; the
        // subscription ends after the call.
        using (QuestTrigger.MessengerNotificationClicked.Subscribe(_ => clicked = true))
            alice.OpenConversationCommand.Execute();
        Assert.True(clicked);
        Assert.Equal(1, aliceOpened);

        // a message from a partner rings once; the own sent message does not
        var incoming = (Message) Activator.CreateInstance(typeof(Message), true);
        var mine = (Message) Activator.CreateInstance(typeof(Message), true);
        typeof(Message).GetProperty("IsSentByMe").SetValue(mine, true);
        messenger.Received.OnNext(incoming);
        messenger.Received.OnNext(mine);
        // Only the partner's message rings, so Played holds exactly one Ring.
        Assert.Equal(new[] { sounds.Ring }, sounds.Played);
    }
}
