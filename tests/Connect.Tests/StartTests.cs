/*
 * Runs the player as its own process against a server hosted in the test process, steering it with
 * console lines and reading the view-stack listings it prints. Each test uses a new data folder,
 * so stored accounts and settings start empty. State that must last across a restart is checked by
 * starting a second player on the same folder. The tests share the "Player" collection, so xUnit
 * runs them one after another rather than in parallel.
 */
using Xunit;

namespace Connect.Tests;

/// <summary>The program as a user starts it: the player stand-in against the stand-in Connect server.</summary>
[Collection("Player")]
public class StartTests
{
    /// <summary>
    /// A folder name with a fresh Guid gives each test its own player data.
    /// </summary>
    static string NewDataDir() => Path.Combine(TestEnvironment.DataPath, "player-" + Guid.NewGuid().ToString("N"));

    [Fact]
    public void ANewDataFolderStartsThroughTheLoadingScreenToTheAccountScreen()
    {
        using var server = new ServerUnderTest();
        var dataDir = NewDataDir();
        Directory.CreateDirectory(Path.Combine(dataDir, "Updater"));
        File.WriteAllText(Path.Combine(dataDir, "Updater/previousVersion"), "0"); // as an update to this version leaves it
        using var player = new PlayerUnderTest(dataDir, server.Port, "LogLevel: Debug\n");

        var screen = player.WaitForStack("ScreenSpace", s => s.Contains("AccountCreationByEmail"));

        Assert.Contains("Client started", player.Output);
        Assert.Contains("\"ScreenSpace\" -> \"LoadingScreen\"", player.Output);
        // The loading screen must come before the last switch to the account screen.
        Assert.True(player.Output.IndexOf("\"ScreenSpace\" -> \"LoadingScreen\"") < player.Output.LastIndexOf("\"ScreenSpace\" -> \"AccountCreationByEmail\""));
        foreach (var bundle in new[] { "basic", "media", "home" })
            Assert.True(File.Exists(Path.Combine(dataDir, "AssetBundles/master/Standalone", bundle)), bundle + " was not downloaded");
        Assert.Contains("button SubmitButton \"Send activation code\" (disabled)", screen);
        Assert.Contains("Applying Migration from 0 to 1", player.Output);
        Assert.False(File.Exists(Path.Combine(dataDir, "Updater/previousVersion")));
        Assert.True(File.Exists(Path.Combine(dataDir, "Resources/splashscreen.png")), "the splash screen was not refreshed");
    }

    [Fact]
    public void AnAccountIsCreatedWithTheMailedCodeAndTheStoredSessionLogsInAgain()
    {
        using var server = new ServerUnderTest();
        var dataDir = NewDataDir();
        using (var player = new PlayerUnderTest(dataDir, server.Port, "LogLevel: Debug\n"))
        {
            player.WaitForStack("ScreenSpace", s => s.Contains("AccountCreationByEmail"));
            // A negative lifetime makes the first code already expired when it is used.
            server.ActivationCodeLifetime = TimeSpan.FromMinutes(-1); // the first code has expired when it arrives
            player.Send("ScreenSpace EmailAddress anna@example.org");
            player.Send("ScreenSpace SubmitButton");
            var code = server.ActivationCodeFor("anna@example.org");
            // Codes sent from here on are valid again, so the resent code works.
            server.ActivationCodeLifetime = TimeSpan.FromMinutes(10);
            player.WaitForStack("ScreenSpace", s => s.Contains("element ActivationCode") && !s.Contains("ActivationCode = \"\" (hidden)"));

            player.Send("ScreenSpace ActivationCode " + code);
            player.Send("ScreenSpace SubmitButton");
            player.WaitForStack("ScreenSpace", s => s.Contains("StatusMessage = \"The activation code has expired.") && s.Contains("\"Send a new activation code (-"));
            player.Send("ScreenSpace SubmitButton");
            // Splitting on the phrase gives three parts once it has appeared twice, meaning the
            // second code has been sent.
            TestEnvironment.WaitUntil(() => server.Console.Split("Activation code for anna@example.org").Length == 3);
            code = server.ActivationCodeFor("anna@example.org");

            // Sends a six-digit value that differs from the real code: 000000, or 111111 when the
            // real code is 000000.
            player.Send("ScreenSpace ActivationCode " + (code == "000000" ? "111111" : "000000"));
            player.Send("ScreenSpace SubmitButton");
            player.WaitForStack("ScreenSpace", s => s.Contains("StatusMessage = \"The activation code is not valid."));

            player.Send("ScreenSpace ActivationCode " + code);
            player.Send("ScreenSpace SubmitButton");
            // The account screen has closed once the ScreenSpace stack lists as empty.
            player.WaitForStack("ScreenSpace", s => s.Contains("(empty)"));
            TestEnvironment.WaitUntil(() => server.Console.Contains("SessionSystem: user"));

            player.WaitForStack("Letter", s => s.Contains("ChatPartner: NetworkUserInfo"));
            player.Send("Letter CurrentlyEnteredText hello tutor");
            player.Send("Letter SubmitMessageCommand");
            Assert.Matches("IsSentByMe = True[^\\[]*Text = \"hello tutor\"", player.WaitForStack("Letter", s => s.Contains("\"hello tutor\"")));
            Assert.Equal(0, player.Quit());
        }

        // Logins are counted before the restart, so the wait below needs a new login of the stored
        // session.
        var loginsBefore = server.Console.Split('\n').Count(l => l.StartsWith("Login of user"));
        using (var player = new PlayerUnderTest(dataDir, server.Port))
        {
            // The second run starts without extra config and reaches a login, showing the session
            // stored by the first run.
            TestEnvironment.WaitUntil(() => server.Console.Split('\n').Count(l => l.StartsWith("Login of user")) > loginsBefore, 60000);
            player.WaitForStack("ScreenSpace", s => s.Contains("(empty)"));
            Assert.Contains("\"ScreenSpace\" -> \"LoadingScreen\"", player.Output);
            Assert.DoesNotContain("AccountCreationByEmail", player.Output);
        }
    }

    [Fact]
    public void LoadingOptionsChangeSettingsThatStayAfterARestart()
    {
        var dataDir = NewDataDir();
        // A free port with nothing listening keeps the loading screen up, where the options can be
        // opened.
        var noServer = TestEnvironment.FreePort(); // the loading screen stays while nothing can be downloaded
        using (var player = new PlayerUnderTest(dataDir, noServer))
        {
            player.WaitForStack("ScreenSpace", s => s.Contains("command OpenOptionsCommand"));
            player.Send("ScreenSpace OpenOptionsCommand");
            player.WaitForStack("ScreenSpace", s => s.Contains("LoadingOptions"));
            // Dropdowns are chosen by module index: 7 is set to the log level, 5 to a load type, 0
            // to the language.
            player.Send("ScreenSpace OptionModules.7.Dropdown Warning");
            player.Send("ScreenSpace OptionModules.5.Dropdown Don't load");
            player.Send("ScreenSpace OptionModules.0.Dropdown Deutsch");
            // Waits for the language choice to show, so the player has applied it before being
            // disposed.
            player.WaitForStack("ScreenSpace", s => s.Contains("Dropdown = \"Deutsch\""));
        }
        // The chosen log level is written into config.yaml.
        Assert.Contains("LogLevel: Warning", File.ReadAllText(Path.Combine(dataDir, "config.yaml")));

        using (var player = new PlayerUnderTest(dataDir, noServer))
        {
            player.WaitForStack("ScreenSpace", s => s.Contains("command OpenOptionsCommand"));
            player.Send("ScreenSpace OpenOptionsCommand");
            var options = player.WaitForStack("ScreenSpace", s => s.Contains("LoadingOptions"));
            Assert.Contains("element Dropdown = \"Deutsch\"", options);
            Assert.Contains("element Dropdown = \"Warning\"", options);
            // After the restart module 5 shows "Nicht laden", the German label of the choice made
            // in English, so both the load type and the language were kept.
            Assert.Matches("\\[5\\][^\\[]*element Dropdown = \"Nicht laden\"", options);
        }
    }
}
