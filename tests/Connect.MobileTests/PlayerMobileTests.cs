using Xunit;

namespace Connect.Tests;

/// <summary>The player's mobile mode as a user runs it, against the stand-in server, with the sms line of its console.</summary>
public class PlayerMobileTests
{
    [Fact]
    public void APhoneNumberAccountIsCreatedWithTheCodeThatArrivesBySms()
    {
        var dataDir = Path.Combine(TestEnvironment.DataPath, "player-" + Guid.NewGuid().ToString("N"));
        using var player = new PlayerUnderTest(dataDir, Mobile.Server.Port, "LogLevel: Debug\n", mobile: true);
        foreach (var module in new[] { "Media", "Home" }) // a phone asks on its first start
        {
            player.WaitForStack("ScreenSpace", s => s.Contains("OptionalModuleLoadingQuery") && s.Contains("the " + module + " module"));
            player.Send("ScreenSpace YesButton.Button");
        }
        player.WaitForStack("ScreenSpace", s => s.Contains("AccountCreation") && s.Contains("element PhoneNumber = \"17012345678\""));
        player.Send("ScreenSpace SubmitButton");
        var code = Mobile.Server.ActivationCodeFor("+4917012345678");

        player.Send("sms connect Your Connect code: " + (code == "000000" ? "111111" : "000000"));
        player.WaitForStack("ScreenSpace", s => s.Contains("StatusMessage = \"The activation code is not valid."));
        player.Send("sms connect Your Connect code: " + code);
        player.WaitForStack("ScreenSpace", s => s.Contains("(empty)"));
        TestEnvironment.WaitUntil(() => Mobile.Server.Console.Contains("SessionSystem: user"));
        Assert.Contains("Handheld", player.Output);
    }
}
