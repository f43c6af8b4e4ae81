using Connect.DependencyInjection;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.MessengerNetwork.Types.MessageContents;
using UniRx;
using UnityEngine;
using Xunit;

namespace Connect.Tests;

/// <summary>The SMS network (033): the phone's SMS threads and phone book through the messenger service.</summary>
public class SmsTests
{
    [Fact]
    public void SmsThreadsAreConversationsWithPhoneBookNamesAndAnSmsIsSentAndReceived()
    {
        var service = Injector.Resolve<IMessengerNetworkService>();
        var conversations = new List<Conversation>();
        service.Conversations.Where(c => c.NetworkID == "SMS").Subscribe(conversations.Add);
        TestEnvironment.RunFramesUntil(() => conversations.Any(c => c.ChatPartner.Name.Value == "Anna Berg"));
        var anna = conversations.First(c => c.ChatPartner.Name.Value == "Anna Berg");
        Assert.Equal("Are you coming tonight?", ((MessageContentText)anna.Messages.Single().Content).Text);
        Texture2D photo = null;
        anna.ChatPartner.Photo(64).Subscribe(t => photo = t);
        TestEnvironment.RunFramesUntil(() => photo != null);

        var records = Mobile.RecordCount;
        anna.CurrentlyEnteredText.Value = "See you at eight";
        anna.SendTextMessageCommand.Execute();
        TestEnvironment.RunFramesUntil(() => anna.Messages.Last().TimeReachedReceiver.Value != null);
        Assert.StartsWith("SMS to " + Mobile.AnnasNumber + ": See you at eight", Mobile.RecordsSince(records).Single());
        Assert.True(anna.Messages.Last().IsSentByMe);

        var received = new List<Message>();
        service.OnMessageReceived.Subscribe(received.Add);
        AndroidDevice.Phone.ReceiveSms(Mobile.AnnasNumber, "Great!");
        TestEnvironment.RunFramesUntil(() => received.Count == 1);
        Assert.Equal("Great!", ((MessageContentText)anna.Messages.Last().Content).Text);
    }
}
