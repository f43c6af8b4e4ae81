using System.Text.RegularExpressions;
using Xunit;

namespace Connect.Tests;

/// <summary>Two users, each in a player of their own as a user starts it, against the stand-in server, driven through the
/// console view: contacts, the contact request, the letter, stickers, a restart and the removal.</summary>
[Collection("Player")]
public class TwoPlayersTests
{
    static string NewDataDir() => Path.Combine(TestEnvironment.DataPath, "player-" + Guid.NewGuid().ToString("N"));

    /// <summary>The index of the first entry of a listed collection whose lines hold the text.</summary>
    static int IndexOf(string listing, string collection, string text)
    {
        // Searching only after the collection's header keeps indices of earlier collections from
        // counting.
        var part = listing.Substring(listing.IndexOf(collection + ":", StringComparison.Ordinal));
        // The last [n] before the text is the header of the entry holding it: "[0] x [1] y text"
        // gives 1.
        var header = Regex.Matches(part.Substring(0, part.IndexOf(text, StringComparison.Ordinal)), @"\[(\d+)\]").Last();
        return int.Parse(header.Groups[1].Value);
    }

    static void Lines(PlayerUnderTest player, params string[] lines)
    {
        foreach (var line in lines) player.Send(line);
    }

    static void OpenContactsTab(PlayerUnderTest player)
    {
        Lines(player, "Organizer OrganizerTabs.1.ClickCommand", "wait 3", "Organizer LoadNextModelCommand", "Organizer UnloadPreviousModelCommand");
        player.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ContactList"));
    }

    /// <summary>Clicks the partner's notification, and again while the letter does not follow: a player that has just started
    /// may miss the first click.</summary>
    static void OpenConversationWith(PlayerUnderTest player, string name)
    {
        // Each attempt waits up to 10 s for the letter, and the retries together are capped at 60
        // s.
        TestEnvironment.WaitUntil(() =>
        {
            var notifications = player.WaitForStack("MessengerNotifications", s => s.Contains($"ChatPartnerName = \"{name}\""));
            player.Send($"MessengerNotifications Notifications.{IndexOf(notifications, "Notifications", $"ChatPartnerName = \"{name}\"")}.OpenConversationCommand");
            try { player.WaitForStack("Letter", s => s.Contains($"ChatPartner: NetworkUserInfo\n    Name = \"{name}\""), 10000); return true; }
            catch (TimeoutException) { return false; }
        }, 60000);
    }

    [Fact]
    public void ContactsAndTheLetterWorkBetweenTwoPlayers()
    {
        using var server = new ServerUnderTest();
        var dataB = NewDataDir();
        using var a = new PlayerUnderTest(NewDataDir(), server.Port);
        // B is not in a using because it is replaced after its restart; the finally disposes
        // whichever player B is by then.
        var b = new PlayerUnderTest(dataB, server.Port);
        try
        {
            // The longer timeout covers two players starting at the same time.
            foreach (var player in new[] { a, b }) player.WaitForStack("ScreenSpace", s => s.Contains("AccountCreationByEmail"), 120000);
            foreach (var (player, address) in new[] { (a, "a@example.org"), (b, "b@example.org") }) MediaPlayerTests.LogIn(player, server, address);
            foreach (var player in new[] { a, b }) player.WaitForStack("Organizer", s => s.StartsWith("[Organizer] SelfProfile"));

            // A finds B and adds B, then asks B to be filed as a friend; B accepts
            OpenContactsTab(a);
            Lines(a, "Organizer OpenContactSearchCommand", "wait 3", "Organizer SearchCommand");
            a.WaitForStack("Organizer", s => s.Contains("Name = \"b\""));
            Lines(a, "Organizer Entries.0.AddUserContactCommand", "Organizer GoBackCommand", "wait 3", "Organizer GoBackCommand");
            a.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ContactList") && s.Contains("Name = \"b\"") && s.Contains("LastOnlineTextLine1 = \"online\""));
            Lines(a, "Organizer Entries.0.OpenProfileCommand", "wait 3", "Organizer CategoryTabs.1.ClickCommand", "wait 3", "ScreenSpace SecondButton");
            OpenContactsTab(b);
            b.WaitForStack("Organizer", s => s.Contains("NumOfContactRequests = 1"));
            Lines(b, "Organizer OpenContactRequestsCommand", "wait 3", "Organizer Entries.0.AcceptCommand", "wait 3", "Organizer GoBackCommand");
            b.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ContactList") && s.Contains("AssignedCategories = [Friends]"));
            a.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ClientContactProfile") && s.Contains("ReverseCategories = [Friends]"));

            // the profile A opened is the conversation A's letter writes to: two messages, read by B, and an answer
            Lines(a, "Letter CurrentlyEnteredText hello", "Letter SubmitMessageCommand", "Letter CurrentlyEnteredText how are you?", "Letter SubmitMessageCommand");
            OpenConversationWith(b, "a");
            var letterB = b.WaitForStack("Letter", s => s.Contains("Text = \"how are you?\""));
            // B must receive the two messages in the order A sent them.
            Assert.True(letterB.IndexOf("Text = \"hello\"") < letterB.IndexOf("Text = \"how are you?\""));
            a.WaitForStack("Letter", s => s.Contains("LastMessageReceivedByThem: Message"));
            Lines(b, "Letter MarkAllAsReadCommand", "Letter CurrentlyEnteredText fine, thanks", "Letter SubmitMessageCommand");
            a.WaitForStack("Letter", s => Regex.IsMatch(s, "LastMessageSeenByThem: Message\n(    .*\n)*      Text = \"how are you\\?\"") && s.Contains("Text = \"fine, thanks\""));

            // a 2D and a 3D sticker; B opens the 3D one
            Lines(a, "Letter SubmitSticker2dCommand", "wait 3", "ScreenSpace SendStickerCommand Stickers.1", "wait 3",
                "Letter SubmitSticker3dCommand", "wait 3", "ScreenSpace SendStickerCommand Stickers.0");
            letterB = b.WaitForStack("Letter", s => Regex.Matches(s, "Content: MessageContentSticker").Count == 2);
            b.Send($"Letter Messages.{IndexOf(letterB, "Messages", "AssetPathInBundle = \"Stickers/3D/Duckling\"")}.Content.ClickCommand");
            b.WaitForStack("Sticker3d", s => s.Contains("AssetPathInBundle = \"Stickers/3D/Duckling\""));

            // B's player stops; what A writes meanwhile shows when it starts again, as does how A files B
            Assert.Equal(0, b.Quit());
            b.Dispose();
            Lines(a, "Letter CurrentlyEnteredText are you there?", "Letter SubmitMessageCommand");
            // Waiting until the server holds the message makes B receive it at its next start, not
            // live.
            TestEnvironment.WaitUntil(() => server.Console.Contains("ChatSystem: kept until the receiver connects"));
            b = new PlayerUnderTest(dataB, server.Port);
            OpenConversationWith(b, "a");
            b.WaitForStack("Letter", s => s.Contains("Text = \"are you there?\""));
            OpenContactsTab(b);
            Lines(b, "Organizer Entries.0.OpenProfileCommand");
            b.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ClientContactProfile") && s.Contains("ReverseCategories = [Public]"));

            // A removes B: A's list empties and B's profile of A follows
            Lines(a, "Organizer CategoryTabs.3.ClickCommand", "wait 3", "ScreenSpace FirstButton");
            a.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ContactList") && s.Contains("Entries = []"));
            b.WaitForStack("Organizer", s => s.Contains("ReverseCategories = []"));
        }
        finally
        {
            // This disposes the current B, which may be the restarted player.
            b.Dispose();
        }
    }
}
