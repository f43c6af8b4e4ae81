/*
 * Walks each tutor bot lesson list from login to its end and checks the order of its lessons. A
 * case saves the login status and the Home load setting, clears the completed and active quest
 * names, creates the internal list type by reflection and has the Injector inject it. It then logs
 * in and completes the current quest until the current one stops changing. The walked names must
 * match the expected string, the quests reported by NewQuest and the completed-quests setting, and
 * the finally block restores the saved values.
 */
using Connect.Account;
using Connect.Account.Types;
using Connect.DependencyInjection;
using Connect.Persistence.Entities;
using Connect.Settings;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.TutorBot;
using UniRx;
using Xunit;

namespace Connect.Tests;

/// <summary>The tutor bot's two lesson lists (049): the phone's QuestList and the desktop's PCQuestList, as the Injector joins
/// them. Here, in the phone's process, no tutor bot runs beside them (the post-login step is not run).</summary>
public class QuestListTests
{
    /// <summary>
    /// {0} takes the Home lessons; each of them ends in a space so the split yields one name per
    /// entry, and an empty one leaves Lecture1 followed directly by Lecture2.
    /// </summary>
    const string Mobile = "Lecture_SendChatMessage Lecture14 Lecture1 {0}Lecture2 Lecture3 Lecture4 Lecture5 Lecture6 Lecture7 Lecture8 "
        + "Lecture9 Lecture10 Lecture11 Lecture12 Lecture13 Lecture16 Lecture17 Lecture18 Lecture19 Lecture23";
    const string Desktop = "Lecture_SendChatMessage_PC Lecture14_ChatAttachments_PC Lecture1_NavigationInStandardViewport_PC {0}"
        + "Lecture2_SetNameAndPhoto_PC Lecture3_ZoomInMode_PC Lecture4_LinkExternalMessenger_PC Lecture5_ContactFinderOpen_PC "
        + "Lecture6_ContactFinderUse_PC Lecture7_ContactListFilter_PC Lecture8_RemoveContact_PC Lecture9_AddContactToCategory_PC "
        + "Lecture10_AskContactToAddYou_PC Lecture11_FilterContactsUsingCategory_PC Lecture12_EditProfileInformation_PC "
        + "Lecture13_PreviewYourProfile_PC Lecture16_ClickOnCoin_PC Lecture17_GoBackFromConversation_PC "
        + "Lecture18_WriteMessageToContact_PC Lecture19_Send3DSticker_PC Lecture23_Album_PC";

    /// <summary>
    /// The list types are internal, so their members are read by reflection; a missing property
    /// makes GetValue throw a NullReferenceException.
    /// </summary>
    static object Get(object target, string property) => target.GetType().GetProperty(property).GetValue(target);

    static object Current(object quests) => Get(Get(quests, "CurrentQuest"), "Value");

    // The lessons of the Home scene (free navigation, gyro, VR; on a desktop without VR only free navigation) follow the
    // first three only when Home is loaded; each lesson is numbered by its place; a list starts once logged in.
    [Theory]
    [InlineData("QuestList", LoadLevelLoadType.DontLoad, Mobile, "")]
    [InlineData("QuestList", LoadLevelLoadType.ON_BOOT_DOWNLOAD, Mobile, "Lecture20 Lecture21 Lecture22 ")]
    [InlineData("PCQuestList", LoadLevelLoadType.DontLoad, Desktop, "")]
    [InlineData("PCQuestList", LoadLevelLoadType.AsynchronousAndActivate, Desktop, "Lecture20_FreeNavigationMode_PC ")]
    public void LessonsComeInTheirOrderAndHomeLessonsOnlyWithHome(string list, LoadLevelLoadType home, string lessons, string homeLessons)
    {
        var settings = Injector.Resolve<AppSettings>();
        // No setting is read or changed until the settings report they are loaded.
        TestEnvironment.RunFramesUntil(() => settings.SettingsAreLoaded.Value);
        var account = Injector.Resolve<IAccountService>();
        var loginStatus = (ReactiveProperty<LoginStatus>) Get(account, "LoginStatus");
        // Saved so the finally block can put them back for later tests in the same process.
        var (wasLoggedIn, wasHome) = (loginStatus.Value, settings.LoadLevelHome.Value);
        try
        {
            loginStatus.Value = LoginStatus.RequiresLogin;
            settings.LoadLevelHome.Value = home;
            // Emptied so the completed string checked at the end holds only this walk: walking A
            // then B gives ";A;B".
            settings.CompletedQuests.Value = settings.ActiveQuestName.Value = "";
            // The list type is found by full name; the first true makes GetType throw if it is
            // missing, the second lets CreateInstance use a non-public constructor.
            var quests = Activator.CreateInstance(typeof(QuestTrigger).Assembly.GetType("Connect.TutorBot.Internal." + list, true), true);
            Injector.Inject(quests);
            var started = new List<string>();
            ((IObservable<object>) Get(quests, "NewQuest")).Subscribe(quest => started.Add((string) Get(quest, "QuestName")));
            // Nothing may start while the login status is still RequiresLogin.
            Assert.Empty(started);

            loginStatus.Value = LoginStatus.LoginSuccessful;
            var walked = new List<string>();
            // Ends when completing leaves the same quest object current; last starts as null, so a
            // non-null first quest always enters the loop.
            for (object current = Current(quests), last = null; current != last; last = current, current = Current(quests))
            {
                walked.Add((string) Get(current, "QuestName"));
                var texts = ((Any[]) Get(current, "QuestContent")).Select(Any.Unpack).OfType<ChatMessagePayloadText>().Select(t => t.Text);
                // Lesson numbers follow the walk position: on the phone with Home loaded,
                // Lecture20 is walked fourth and must carry a text starting "Lesson 4:".
                Assert.Contains(texts, t => t.StartsWith($"Lesson {walked.Count}:"));
                quests.GetType().GetMethod("CompleteCurrentQuest").Invoke(quests, null);
            }

            Assert.Equal(string.Format(lessons, homeLessons).Split(' '), walked);
            Assert.Equal(walked, started);
            Assert.Equal(";" + string.Join(";", walked), settings.CompletedQuests.Value);
        }
        finally
        {
            (loginStatus.Value, settings.LoadLevelHome.Value) = (wasLoggedIn, wasHome);
        }
    }
}
