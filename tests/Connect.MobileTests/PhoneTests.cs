/*
 * Covers phone number sign-up, activation codes read from SMS, the native keyboard, the gallery
 * and camera, and the APK update. The account tests build the sign-up screen the way a phone does,
 * by resolving the private nested Builder, and dispose it through using. Activation codes come
 * from the in-process Mobile.Server and reach the phone through AndroidDevice.Phone.ReceiveSms.
 * Results are awaited with RunFramesUntil, with 30000 as the limit where a server round trip is
 * involved.
 */
using System.Reflection;
using Connect.Account;
using Connect.Account.ViewModels;
using Connect.Common.Interfaces;
using Connect.Configuration;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.MediaGallery;
using Connect.MediaGallery.ViewModels;
using Connect.Networking;
using Connect.NativePluginInteraction.Plugins;
using Connect.ScreenSpace;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using UniRx;
using Xunit;

namespace Connect.Tests;

/// <summary>Phone number sign-up (013), the native keyboard, gallery and camera (034, 029) and the APK update (015).</summary>
public class PhoneTests
{
    /// <summary>The phone sign-up screen as the account initializer builds it on a phone.</summary>
    static AccountCreation NewAccountCreation()
    {
        // Builder is non-public, so it is looked up by reflection and resolved by its Type. Build
        // is also invoked by reflection, and frames run until the number from the device has been
        // filled in.
        var builder = Injector.Resolve(typeof(AccountCreation).GetNestedType("Builder", BindingFlags.NonPublic));
        var screen = (AccountCreation)builder.GetType().GetMethod("Build").Invoke(builder, null);
        TestEnvironment.RunFramesUntil(() => screen.PhoneNumber.Text.Value != "");
        return screen;
    }

    [Fact]
    public void APhoneNumberAccountIsCreatedWithTheCodeThatArrivesBySms()
    {
        using var screen = NewAccountCreation();
        var loggedIn = false;
        Injector.Resolve<IAccountService>().IsLoginComplete.Subscribe(complete => loggedIn = complete);
        // A negative lifetime makes the first code expired the moment it is issued.
        Mobile.Server.ActivationCodeLifetime = TimeSpan.FromMinutes(-1); // the first code has expired when it arrives
        screen.SubmitButton.ClickCommand.Execute();
        TestEnvironment.RunFramesUntil(() => Mobile.Server.Console.Contains("Activation code for +4917012345678"), 30000);
        var code = Mobile.Server.ActivationCodeFor("+4917012345678");
        // The lifetime is restored so that the next code is valid.
        Mobile.Server.ActivationCodeLifetime = TimeSpan.FromMinutes(10);
        TestEnvironment.RunFramesUntil(() => screen.ActivationCode.IsVisible.Value);

        AndroidDevice.Phone.ReceiveSms("connect", "Your Connect code: " + code);
        TestEnvironment.RunFramesUntil(() => screen.StatusMessage.Value.StartsWith("The activation code has expired.") && screen.SubmitButton.IsEnabled.Value);
        screen.SubmitButton.ClickCommand.Execute(); // "Request a new activation code"
        // Splitting the log on the phrase gives 3 parts once the phrase appears twice, meaning the
        // second code has been issued.
        TestEnvironment.RunFramesUntil(() => Mobile.Server.Console.Split("Activation code for +4917012345678").Length == 3, 30000);
        code = Mobile.Server.ActivationCodeFor("+4917012345678");

        // The code sent always differs from the valid one: 111111 when the valid code is 000000,
        // otherwise 000000.
        AndroidDevice.Phone.ReceiveSms("connect", "Your Connect code: " + (code == "000000" ? "111111" : "000000"));
        TestEnvironment.RunFramesUntil(() => screen.StatusMessage.Value == "The activation code is not valid.");
        AndroidDevice.Phone.ReceiveSms("connect", "Your Connect code: " + code);
        TestEnvironment.RunFramesUntil(() => loggedIn);
    }

    [Fact]
    public void TheNumberIsTakenFromThePhoneWithoutALeadingZeroAndEmailModeIsOneClickAway()
    {
        using var screen = NewAccountCreation();
        // The phone's own number is split into the country, the prefix and the national part.
        Assert.Equal("Germany", screen.Country.Content.Value);
        Assert.Equal("+49", screen.PhoneNumberPrefix.Value);
        Assert.Equal("17012345678", screen.PhoneNumber.Text.Value);

        // Setting a number that starts with 0 strips the zero, so "0151 2345678" becomes "151
        // 2345678".
        screen.PhoneNumber.Text.Value = "0151 2345678";
        Assert.Equal("151 2345678", screen.PhoneNumber.Text.Value);

        screen.SwitchRegitrationModeButton.ClickCommand.Execute();
        Assert.IsType<AccountCreationByEmail>(Injector.Resolve<ScreenSpaceViewStack>().Value);
    }

    [Fact]
    public void ASignUpThatTheServerFailsEnablesTheSubmitButtonAgainOnThePhoneAndTheEmailScreen()
    {
        using var screen = NewAccountCreation();
        // This server answers 200 only to the connectivity check and 500 to everything else, so
        // the network looks up but CreateAccount fails.
        using var failing = new LoopbackHttpServer(r => (r.Url.AbsolutePath == "/connectivityCheck" ? 200 : 500, new byte[0], null));
        int CreateAccountRequests() { lock (failing.Requests) return failing.Requests.Count(r => r.Path == "/api/Account/CreateAccount"); }
        var port = Singleton<GlobalConfiguration>.Instance.ConnectServer.Port;
        // The configured port is saved and restored in finally, so later tests still reach
        // Mobile.Server.
        var serverPort = port.Get();
        port.Set(new Uri(failing.Url).Port.ToString());
        try
        {
            NetworkStatus.NetworkAvailabilityTrigger.Execute();
            // Execute returns true only when the command could run, so the button was enabled
            // before the click.
            Assert.True(screen.SubmitButton.ClickCommand.Execute());
            // The first request must reach the failing server, and then the failure must enable
            // the button again.
            TestEnvironment.RunFramesUntil(() => CreateAccountRequests() == 1, 30000);
            TestEnvironment.RunFramesUntil(() => screen.SubmitButton.IsEnabled.Value);

            screen.SwitchRegitrationModeButton.ClickCommand.Execute();
            var byEmail = (AccountCreationByEmail)Injector.Resolve<ScreenSpaceViewStack>().Value;
            byEmail.EmailAddress.Text.Value = "anna@example.org";
            Assert.True(byEmail.SubmitButton.ClickCommand.Execute());
            // The email screen sends the second CreateAccount request and must enable its button
            // after the same failure.
            TestEnvironment.RunFramesUntil(() => CreateAccountRequests() == 2, 30000);
            TestEnvironment.RunFramesUntil(() => byEmail.SubmitButton.IsEnabled.Value);
        }
        finally
        {
            port.Set(serverPort);
        }
    }

    /// <summary>
    /// Only an SMS from "connect" is read, and its first run of digits is the code, so "Code 12,
    /// then 345" gives "12". Other senders and texts without digits leave the field empty.
    /// </summary>
    [Theory]
    [InlineData("connect", "Your Connect code: 482913", "482913")]
    [InlineData("connect", "Code 12, then 345", "12")]
    [InlineData("connect", "No code in here", "")]
    [InlineData(Mobile.AnnasNumber, "482913", "")]
    public void TheCodeIsTheFirstNumberOfAnSmsFromConnect(string sender, string body, string code)
    {
        using var screen = NewAccountCreation();
        // A visible field stands for a code having been requested.
        screen.ActivationCode.IsVisible.Value = true; // the code was requested

        AndroidDevice.Phone.ReceiveSms(sender, body);
        // A fixed three frames are run because an empty result has nothing to wait for.
        for (var i = 0; i < 3; i++) UnityEngine.FrameLoop.RunFrame();
        Assert.Equal(code, screen.ActivationCode.Text.Value);
    }

    [Fact]
    public void TheNativeKeyboardOpensAndClosesAsTheKeyboardProviderAsks()
    {
        // Resolving the plugin builds it before the player's keyboard provider is used.
        Injector.Resolve<AndroidKeyboardPlugin>();
        var provider = Injector.Resolve<IMobileKeyboardProvider>(); // the player's: typing into a text field
        var field = new FormElementInput("Hi", "");
        var records = Mobile.RecordCount;
        // Type is called by reflection on the player's provider; the action plays the user typing,
        // and the records must show the keyboard opening with the field's text and then closing.
        provider.GetType().GetMethod("Type").Invoke(provider, new object[] { field, (Action)(() => field.Text.Value = "Hi there") });
        Assert.Equal(new[] { "keyboard opened with \"Hi\"", "keyboard closed" }, Mobile.RecordsSince(records));
    }

    [Fact]
    public void TheGalleryListsThePhonesAlbumsAndATakenPhotoIsSelected()
    {
        URL selected = null;
        // Selecting an image puts the album list on the screen, and the albums are read from the
        // Gallery folders Mobile created: Holidays with two pictures and Pets with one.
        Injector.Resolve<IMediaGalleryService>().SelectSingleImage().Subscribe(url => selected = url);
        var albums = (AlbumList)Injector.Resolve<ScreenSpaceViewStack>().Value;
        TestEnvironment.RunFramesUntil(() => albums.Albums.Value.Length >= 2);
        Assert.Contains(albums.Albums.Value, album => album.Name == "Holidays" && album.NumPhotosInAlbum == 2);
        Assert.Contains(albums.Albums.Value, album => album.Name == "Pets" && album.NumPhotosInAlbum == 1);

        // The photo taken must be saved under Gallery/Camera, exist on disk and be the selected
        // image.
        albums.TakePhotoCommand.Execute();
        TestEnvironment.RunFramesUntil(() => selected != null);
        Assert.StartsWith(Path.Combine(TestEnvironment.DataPath, "Gallery", "Camera"), selected.ToFilePath());
        Assert.True(File.Exists(selected.ToFilePath()));
    }

    [Fact]
    public void AnOlderBuildDownloadsTheNewApkAndAsksThePhoneToInstallIt()
    {
        var records = Mobile.RecordCount;
        // The auto-updater's initializer is picked by namespace from every IInitializePreLogin. It
        // finds an update because Mobile sets the app version to 0.
        Injector.ResolveAll<IInitializePreLogin>().Single(i => i.GetType().Namespace == "Connect.AutoUpdater.Internal").Initialize();
        TestEnvironment.RunFramesUntil(() => Injector.Resolve<ScreenSpaceViewStack>().Value?.GetType().Name == "UpdateInProgress");

        var apk = Path.Combine(TestEnvironment.DataPath, "Updater", "Connect.apk");
        // The install request names the downloaded path, the file must match the served APK byte
        // for byte, and previousVersion keeps the old version 0.
        TestEnvironment.RunFramesUntil(() => Mobile.RecordsSince(records).Contains("install APK " + apk));
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "static", "Connect.apk")), File.ReadAllBytes(apk));
        Assert.Equal("0", File.ReadAllText(Path.Combine(TestEnvironment.DataPath, "Updater", "previousVersion")));
    }
}
