using System.Reflection;
using Connect.TutorBot;
using Connect.Utilities.Types;
using UniRx;
using Xunit;

namespace Connect.Tests;

public class TutorBotTests
{
    /// <summary>
    /// The quests are internal, so they are found by name in this assembly and read through
    /// reflection.
    /// </summary>
    static readonly Assembly Module = typeof(QuestTrigger).Assembly;

    static object NewQuest(Type type) => Activator.CreateInstance(type, 3, 0);

    static T Get<T>(object quest, string property) => (T) quest.GetType().GetProperty(property).GetValue(quest);

    // The quests no job test walks to: each is met at the first firing of the trigger its name implies, and only once.
    [Theory]
    [InlineData("Lecture12_EditProfileInformation", nameof(QuestTrigger.ProfileInformationSaved))]
    [InlineData("Lecture13_PreviewYourProfile", nameof(QuestTrigger.PreviewHowCategorySeeYourProfile))]
    [InlineData("Lecture14_ChatAttachments", nameof(QuestTrigger.ChatAttachmentsOpened))]
    [InlineData("Lecture10_AskContactToAddYou_PC", nameof(QuestTrigger.ContactRequestsWindowEntered))]
    [InlineData("Lecture11_FilterContactsUsingCategory_PC", nameof(QuestTrigger.ContactsWasFilteredUsingCategory))]
    [InlineData("Lecture12_EditProfileInformation_PC", nameof(QuestTrigger.ProfileInformationSaved))]
    [InlineData("Lecture13_PreviewYourProfile_PC", nameof(QuestTrigger.PreviewHowCategorySeeYourProfile))]
    [InlineData("Lecture14_ChatAttachments_PC", nameof(QuestTrigger.ChatAttachmentsOpened))]
    [InlineData("Lecture16_ClickOnCoin_PC", nameof(QuestTrigger.CoinClicked))]
    [InlineData("Lecture17_GoBackFromConversation_PC", nameof(QuestTrigger.GoBackFromConversation))]
    public void QuestIsMetOnceByItsTrigger(string questClass, string triggerName)
    {
        var quest = NewQuest(Module.GetType("Connect.TutorBot.Internal.Quests." + questClass, true));
        // nameof keeps the InlineData in step with renames of the QuestTrigger fields.
        var trigger = (Trigger) typeof(QuestTrigger).GetField(triggerName).GetValue(null);
        var met = 0;
        using var subscription = Get<IObservable<Unit>>(quest, "OnConditionMet").Subscribe(_ => met++);

        Assert.Equal(0, met);
        trigger.Execute();
        // A second firing must not count again.
        trigger.Execute();
        Assert.Equal(1, met);
    }

    // Writing to a contact asks for two steps: the contact's profile opened and the messenger notification clicked; one is not enough.
    [Fact]
    public void WritingToAContactIsMetOnlyOnceBothStepsAreDone()
    {
        var quest = NewQuest(Module.GetType("Connect.TutorBot.Internal.Quests.Lecture18_WriteMessageToContact", true));
        var met = 0;
        using var subscription = Get<IObservable<Unit>>(quest, "OnConditionMet").Subscribe(_ => met++);

        QuestTrigger.ContactProfileOpened.Execute();
        // One step alone must not meet the quest.
        Assert.Equal(0, met);
        QuestTrigger.MessengerNotificationClicked.Execute();
        Assert.Equal(1, met);
    }

    // Progress is kept as the names of the completed quests, so no two quests of one list (mobile, or _PC) may share a name.
    [Fact]
    public void QuestNamesAreDistinctWithinEachList()
    {
        var questInterface = Module.GetType("Connect.TutorBot.Internal.IQuest", true);
        var quests = Module.GetTypes().Where(t => !t.IsAbstract && questInterface.IsAssignableFrom(t)).ToList();
        // This guards the loop below: if the filter matched nothing, the loop would pass without
        // checking anything.
        Assert.Contains(quests, t => t.Name == "Lecture14_ChatAttachments");

        // Grouping by the _PC suffix gives two lists, so a name may repeat between mobile and PC
        // but not within one list.
        foreach (var list in quests.GroupBy(t => t.Name.EndsWith("_PC")))
        {
            var names = list.Select(t => Get<string>(NewQuest(t), "QuestName")).ToList();
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}

/// <summary>The tutor bot's lessons as a user meets them: the player stand-in against the stand-in server.</summary>
[Collection("Player")]
public class TutorBotPlayerTests
{
    /// <summary>
    /// The number of parts minus one is the number of occurrences: "xax" split on "x" gives 3
    /// parts, so 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    // The first login opens the bot's conversation with the first lesson; doing what it asks brings the success text and the
    // next lesson; the scene's and the view's lessons are met by the console's trigger line; after a restart the lessons go on
    // where they were once logged in again (past the first three, which the list holds before the login); each lesson start
    // and the scenes that load reach the server.
    [Fact]
    public void ALessonDoneBringsTheNextAndTheLessonsGoOnAfterARestart()
    {
        using var server = new ServerUnderTest();
        var dataDir = Path.Combine(TestEnvironment.DataPath, "player-" + Guid.NewGuid().ToString("N"));
        using (var player = new PlayerUnderTest(dataDir, server.Port))
        {
            MediaPlayerTests.LogIn(player, server, "tom@example.org");
            var letter = player.WaitForStack("Letter", s => s.Contains("Text = \"Write me a message and send it.\""));
            Assert.Matches("Name = \"TutorBot\"[^\\[]*Messages: 4 entries[\\s\\S]*\"Hi, I'm TutorBot![\\s\\S]*\"Lesson 1: Messages.[\\s\\S]*"
                + "MessageContentAssetImage[\\s\\S]*\"Write me a message", letter);

            player.Send("Letter CurrentlyEnteredText hello");
            player.Send("Letter SubmitMessageCommand");
            player.WaitForStack("Letter", s => s.Contains("\"Great, your message arrived!\"") && s.Contains("\"Open the attachments in a conversation.\""));
            // Trigger lines sent through the console stand in for the scene and view actions.
            player.Send("trigger ChatAttachmentsOpened");
            player.Send("trigger MovedToLeftViewport");
            player.Send("trigger MovedToRightViewport");
            player.WaitForStack("Letter", s => s.Contains("\"Switch to free navigation mode.\""));
            Assert.Equal(0, player.Quit());
        }
        // There is one statistics line per login, so exactly one is expected before the restart.
        Assert.Equal(1, Count(server.Console, "UserActivityStatisticSystem: user"));

        using (var player = new PlayerUnderTest(dataDir, server.Port))
        {
            // The second line marks the restarted player's login with the stored session, after
            // which lessons can be triggered.
            TestEnvironment.WaitUntil(() => Count(server.Console, "UserActivityStatisticSystem: user") == 2, 60000);
            player.Send("trigger FreeNavigationModeEntered");
            player.WaitForStack("MessengerNotifications", s => s.Contains("LastMessageText = \"Open your profile, change your photo and edit your nickname.\""));
        }
        Assert.Contains("loads Home True, Media True", server.Console);
    }
}
