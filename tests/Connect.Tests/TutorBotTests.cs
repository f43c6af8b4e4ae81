using System.Reflection;
using Connect.TutorBot;
using Connect.Utilities.Types;
using UniRx;
using Xunit;

namespace Connect.Tests;

public class TutorBotTests
{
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
        var trigger = (Trigger) typeof(QuestTrigger).GetField(triggerName).GetValue(null);
        var met = 0;
        using var subscription = Get<IObservable<Unit>>(quest, "OnConditionMet").Subscribe(_ => met++);

        Assert.Equal(0, met);
        trigger.Execute();
        trigger.Execute();
        Assert.Equal(1, met);
    }

    // Progress is kept as the names of the completed quests, so no two quests of one list (mobile, or _PC) may share a name.
    [Fact]
    public void QuestNamesAreDistinctWithinEachList()
    {
        var questInterface = Module.GetType("Connect.TutorBot.Internal.IQuest", true);
        var quests = Module.GetTypes().Where(t => !t.IsAbstract && questInterface.IsAssignableFrom(t)).ToList();
        Assert.Contains(quests, t => t.Name == "Lecture14_ChatAttachments");

        foreach (var list in quests.GroupBy(t => t.Name.EndsWith("_PC")))
        {
            var names = list.Select(t => Get<string>(NewQuest(t), "QuestName")).ToList();
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}
