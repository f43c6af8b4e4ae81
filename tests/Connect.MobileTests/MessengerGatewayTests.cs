using Connect.DependencyInjection;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Helpers;
using Connect.MessengerNetwork.Models;
using Connect.MessengerNetwork.Types;
using Connect.MessengerNetwork.Types.MessageContents;
using MessageList = Connect.MultiMessenger.Protobuf.MessageList;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using UniRx;
using Xunit;


namespace Connect.Tests;

/// <summary>The SMS (033) and Facebook (032) networks on the phone, through the messenger service.</summary>
public class MessengerGatewayTests
{
    static Conversation FirstConversation(string networkID, string partner)
    {
        // Every conversation the stream pushes for the network is collected. Conversations and
        // their partner names can arrive over later frames, so frames run until the wanted partner
        // shows up.
        var conversations = new List<Conversation>();
        Injector.Resolve<IMessengerNetworkService>().Conversations.Where(c => c.NetworkID == networkID).Subscribe(conversations.Add);
        TestEnvironment.RunFramesUntil(() => conversations.Any(c => c.ChatPartner.Name.Value == partner));
        return conversations.First(c => c.ChatPartner.Name.Value == partner);
    }

    /// <summary>
    /// The cast throws when a message is not plain text, so this only suits text messages.
    /// </summary>
    static string Text(Message message) => ((MessageContentText)message.Content).Text;

    [Fact]
    public void SmsThreadsAreConversationsWithPhoneBookNamesAndAnSmsIsSentAndReceived()
    {
        // The first message is the one stored in the device data; frames run until Photo(64)
        // yields a texture from the contact's picture.
        var anna = FirstConversation("SMS", "Anna Berg");
        Assert.Equal("Are you coming tonight?", Text(anna.Messages.First()));
        UnityEngine.Texture2D photo = null;
        anna.ChatPartner.Photo(64).Subscribe(t => photo = t);
        TestEnvironment.RunFramesUntil(() => photo != null);

        // Taking the count first lets RecordsSince return only this send, and Single asserts it
        // produced exactly one SMS.
        var records = Mobile.RecordCount;
        anna.CurrentlyEnteredText.Value = "See you at eight";
        anna.SendTextMessageCommand.Execute();
        TestEnvironment.RunFramesUntil(() => anna.Messages.Last().TimeReachedReceiver.Value != null);
        Assert.StartsWith("SMS to " + Mobile.AnnasNumber + ": See you at eight", Mobile.RecordsSince(records).Single());
        Assert.True(anna.Messages.Last().IsSentByMe);

        // The subscription is made before ReceiveSms so the incoming message cannot be missed.
        var received = new List<Message>();
        Injector.Resolve<IMessengerNetworkService>().OnMessageReceived.Subscribe(received.Add);
        AndroidDevice.Phone.ReceiveSms(Mobile.AnnasNumber, "Great!");
        TestEnvironment.RunFramesUntil(() => received.Count == 1);
        Assert.Equal("Great!", Text(anna.Messages.Last()));
    }

    [Fact]
    public void AnSmsStoredWhileTheAppWasPausedShowsOnceItResumes()
    {
        var anna = FirstConversation("SMS", "Anna Berg");
        UnityEngine.Application.SetPaused(true);
        // The date is 5 ms ahead, and frames run until the clock is 5 ms past it, so the message
        // is already in the past when it is written.
        var stored = DateTime.UtcNow.AddMilliseconds(5);
        TestEnvironment.RunFramesUntil(() => DateTime.UtcNow > stored.AddMilliseconds(5));
        // Writing into the device state bypasses ReceiveSms, so the message can only appear
        // through the resume.
        AndroidDevice.Phone.State.Sms.Single(t => t.Partner == Mobile.AnnasNumber).Messages.Add(new AndroidDevice.Sms { Body = "Missed me?", Date = stored });
        UnityEngine.Application.SetPaused(false);
        TestEnvironment.RunFramesUntil(() => anna.Messages.Any(m => Text(m) == "Missed me?"));
    }

    static Memo OpenFacebookMemo()
    {
        // The memo is taken from the top of the screen stack right after it is shown.
        Injector.Resolve<IMessengerNetworkService>().ShowConfigurationOptions("FACEBOOK");
        return (Memo)Injector.Resolve<ScreenSpaceViewStack>().Value;
    }

    /// <summary>
    /// Indices 2, 3 and 4 are the email field, the password field and the login button of the login
    /// layout; a layout change breaks these casts.
    /// </summary>
    static void LogIn(Memo memo, string email, string password)
    {
        ((Memo.Element.LabelInputField)memo.Elements[2]).InputText.Value = email;
        ((Memo.Element.LabelInputField)memo.Elements[3]).InputText.Value = password;
        ((Memo.Element.ImageTextButtonRight)memo.Elements[4]).ClickCommand.Execute();
    }

    [Fact]
    public void TheFacebookMemoLogsInKeepsTheLoginSynchronisesSendsAndLogsOut()
    {
        var screen = Injector.Resolve<ScreenSpaceViewStack>();
        var status = Injector.Resolve<IMessengerNetworkService>().NetworkStatus("FACEBOOK");
        // An empty password fails, leaving the network Offline with the memo shown again and the
        // error in element 1.
        LogIn(OpenFacebookMemo(), "carla@example.org", "");
        TestEnvironment.RunFramesUntil(() => status.Value == MessengerNetworkStatus.Offline && screen.Value is Memo);
        Assert.Equal("Login failed. Check your email and password.", ((Memo.Element.SingleLineText)((Memo)screen.Value).Elements[1]).Text);

        LogIn((Memo)screen.Value, "carla@example.org", "secret");
        // A good login brings the status to Online, closes the memo and stores the username in the
        // preferences.
        TestEnvironment.RunFramesUntil(() => status.Value == MessengerNetworkStatus.Online && screen.Value == null);
        Assert.Equal("carla@example.org", AndroidDevice.Phone.State.Preferences["FacebookPlugin.Credentials.Username"]);
        var carla = FirstConversation("FACEBOOK", "Carla Diaz");
        TestEnvironment.RunFramesUntil(() => carla.Messages.Count == 1);
        Assert.Equal("Hi there", Text(carla.Messages.Single()));

        var records = Mobile.RecordCount;
        carla.CurrentlyEnteredText.Value = "Hello Carla";
        carla.SendTextMessageCommand.Execute();
        TestEnvironment.RunFramesUntil(() => carla.Messages.Count == 2);
        // The outgoing text is recorded with a suffix appended after a line break.
        Assert.Equal("FACEBOOK message to t1: Hello Carla\n(sent by connect)", Mobile.RecordsSince(records).Single());
        Assert.True(carla.Messages.Last().IsSentByMe);

        // the conversations are polled minutes apart: a message that arrives now is not loaded within seconds
        AndroidDevice.Phone.State.Messengers["FACEBOOK"].Conversations.Single(c => c.Id == "t1").Messages
            .Add(new AndroidDevice.MessengerMessage { Sender = "1001", Body = "Still there?", Date = DateTime.UtcNow.AddSeconds(2), Unread = true });
        var polled = DateTime.UtcNow.AddSeconds(6);
        // The deadline is 6 s, but the loop also ends early if a third message loads, and the
        // assert then fails.
        TestEnvironment.RunFramesUntil(() => DateTime.UtcNow > polled || carla.Messages.Count > 2);
        Assert.Equal(2, carla.Messages.Count);

        // While logged in, the memo shows the logout layout; its element 1 is the logout button,
        // which clears the stored username and returns to the login layout.
        var logout = OpenFacebookMemo();
        ((Memo.Element.ImageTextButtonCentered)logout.Elements[1]).ClickCommand.Execute();
        Assert.Equal("", AndroidDevice.Phone.State.Preferences["FacebookPlugin.Credentials.Username"]);
        Assert.IsType<Memo.Element.LabelInputField>(((Memo)screen.Value).Elements[2]);
    }

    [Fact]
    public void AsyncPluginResultsReachTheCallThatAskedAndAJavaExceptionFailsIt()
    {
        var plugin = Injector.Resolve<MultiMessengerPluginGateway>();
        MessageList messages = null;
        Exception error = null;
        // Both calls are in flight together: the unknown conversation must fail its own subscriber
        // while t1's messages reach the other.
        plugin.GetMessages("no such conversation", 10).Subscribe(_ => { }, e => error = e);
        plugin.GetMessages("t1", 10).Subscribe(m => messages = m);
        TestEnvironment.RunFramesUntil(() => messages != null && error != null);
        Assert.Equal("Hi there", messages.Message.First().Body);
        // The error carries the name of the exception raised on the Java side.
        Assert.Contains("InvalidOperationException", error.Message);
    }
}
