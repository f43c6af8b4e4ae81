/*
 * Tests of the objects on the desk, built either directly from their view-model builders or
 * resolved as view stacks, then driven through their commands while frames are pumped. Desk holds
 * what several tests share. StoreNames binds the providers and loads translations. It also drops
 * the loopback route for user info so names come from the local database, and stores the user
 * "ben". Build finds a class's nested Builder through reflection and calls the Build overload
 * whose parameter count matches the arguments. Some tests reach into internal initializers and
 * static fields through reflection to reset or start subsystems, as a login or a fresh start
 * would.
 */
using System.Reflection;
using Connect.Clock;
using Connect.Clock.ViewModels;
using Connect.Common;
using Connect.Common.Interfaces;
using Connect.Contacts;
using Connect.Contacts.Types;
using Connect.DependencyInjection;
using Connect.Globals;
using Connect.GUISupport;
using Connect.Items;
using Connect.MessengerNetwork.Models;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Pets;
using Connect.Pets.ViewModels;
using Connect.Phone.ViewModels;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Settings;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Translation;
using Connect.TranslationImpl;
using Connect.TutorBot;
using Connect.UnityBridge.Provider;
using Connect.WeatherDevice;
using UniRx;
using UnityEngine;
using Xunit;
using SafeModel = Connect.Safe.ViewModels.Safe;
using File = System.IO.File;

namespace Connect.Tests;

/// <summary>What the in-process tests of the desk share: the scene's providers, the translations and a user "ben" known to the
/// client.</summary>
static class Desk
{
    /// <summary>
    /// Made once per process; StoreNames adds the matching row only when it is absent, so repeated
    /// calls share one user.
    /// </summary>
    public static readonly Guid Ben = Guid.NewGuid();

    public static void StoreNames()
    {
        ChatClient.BindProviders();
        // Translations are loaded only when no provider is set yet, so later tests reuse the first
        // load.
        if (Translator.Provider == null) JsonTranslator.Initialize();
        ConnectLoopback.Routes.TryRemove("api/UserInfo/GetUserInfo", out _); // the name is the one stored here
        // Frames.Await blocks until the write completes, so the name is readable as soon as
        // StoreNames returns.
        Frames.Await(Database.Write(db => { if (db.UserInfos.Find(Ben) == null) db.Add(new UserInfo { UserID = Ben, Name = "ben" }); }));
    }

    /// <summary>A new view model from the builder the class nests.</summary>
    public static object Build(Type owner, params object[] arguments)
    {
        // The nested Builder may be public or not; the injector creates it with its dependencies.
        var builder = Injector.Resolve(owner.GetNestedType("Builder", BindingFlags.NonPublic | BindingFlags.Public));
        // Single throws unless exactly one Build overload takes that many parameters; for example
        // Build(typeof(SafeModel)) calls the parameterless Build.
        return builder.GetType().GetMethods().Single(m => m.Name == "Build" && m.GetParameters().Length == arguments.Length).Invoke(builder, arguments);
    }
}

/// <summary>The objects on the desk: safe, coin, key ring, dictaphone, USB stick, rubber, phone, the item objects (clock,
/// weather device, pets, locket, roses) and the hardware back button (J23, J24, J29, J31, J36, J39, J47, J57, J58, J61, J72, J76).</summary>
[Collection("ConnectLoopback")]
public class DeskObjectsTests
{
    /// <summary>Clockwise past 3, back through 0 and down to 5 (so 6 is the lowest passed), clockwise through 0 to 2,
    /// back through 0: the combination 3-6-2.</summary>
    static readonly float[] Combination362 = { 0, 40, 80, 110, 80, 40, 10, 350, 310, 270, 230, 190, 230, 270, 310, 350, 10, 40, 80, 40, 10, 350 };

    /// <summary>
    /// First case: only part of the wheel is turned, so the wheel light is red and the keypad stays
    /// off. Second case: the full combination with a wrong code turns the keypad red. Third case:
    /// the full combination with the right code turns the keypad green and unlocks the outer door.
    /// </summary>
    [Theory]
    [InlineData(new[] { 0f, 40, 80, 110, 80, 40, 10, 350 }, "12345", true, SafeModel.LightColor.Red, SafeModel.LightColor.Off)]
    [InlineData(null, "12346", true, SafeModel.LightColor.Off, SafeModel.LightColor.Red)]
    [InlineData(null, "12345", false, SafeModel.LightColor.Off, SafeModel.LightColor.Green)]
    public void TheWheelCombinationAndThenTheNumPadCodeUnlockTheSafesDoors(float[] wheel, string code, bool locked,
        SafeModel.LightColor wheelLight, SafeModel.LightColor numPadLight)
    {
        ActorThread.Run(() =>
        {
            var safe = (SafeModel) Desk.Build(typeof(SafeModel));
            var unlocked = false;
            safe.OnFirstUnlock.Subscribe(_ => unlocked = true);
            // A null wheel argument means the full 3-6-2 sequence.
            foreach (var angle in wheel ?? Combination362) safe.RotateWheelCommand.Execute(angle);
            // Completing the combination disables further rotation, while a partial turn leaves it
            // enabled.
            Assert.Equal(wheel == null, !safe.RotateWheelCommand.CanExecute.Value);
            // Subtracting '0' turns each character into its digit, so "12345" enters 1 to 5.
            foreach (var digit in code) safe.EnterNumPadDigitCommand.Execute(digit - '0');

            TestEnvironment.RunFramesUntil(() => safe.WheelLightColor.Value == wheelLight && safe.NumPadLightColor.Value == numPadLight);
            Assert.Equal(locked, safe.OuterDoor.IsLocked.Value);
            Assert.Equal(!locked, unlocked);
            Assert.Equal(!locked, safe.OuterDoor.OpenCommand.CanExecute.Value);
            Assert.True(safe.InnerDoor.IsLocked.Value);
            if (locked) return;
            // The combination entered as 3-6-2 is reported as this text.
            Assert.Equal("30, 60, 20", safe.WheelCombination.Value);
            safe.OuterDoor.OpenCommand.Execute();
            safe.InnerDoor.OpenCommand.Execute();
            Assert.True(safe.InnerDoor.IsOpen.Value);
            // Closing the outer door locks the inner door again.
            safe.OuterDoor.CloseCommand.Execute();
            Assert.True(safe.InnerDoor.IsLocked.Value);
        });
    }

    [Theory]
    [InlineData(typeof(Connect.Objects.Coin.CoinViewStack), "Coin")]
    [InlineData(typeof(Connect.Crypto.KeyRingViewStack), "Key ring")]
    [InlineData(typeof(Connect.Objects.Dictaphone.DictaphoneViewStack), "Dictaphone")]
    [InlineData(typeof(Connect.Objects.USBStick.USBStickViewStack), "USB stick")]
    [InlineData(typeof(Connect.Letter.RubberViewStack), "Eraser")]
    public void ClickingADeskObjectShowsItsMemoUntilClosed(Type stackType, string title)
    {
        ChatClient.Run(() =>
        {
            var screen = Injector.Resolve<ScreenSpaceViewStack>();
            var stack = (ViewStack) Injector.Resolve(stackType);
            var coinClicked = false;
            using (QuestTrigger.CoinClicked.Subscribe(_ => coinClicked = true))
                ((ReactiveCommand) stack.Value.GetType().GetProperty("ClickCommand").GetValue(stack.Value)).Execute();

            var memo = Assert.IsType<Memo>(screen.Value);
            Assert.Equal(title, memo.Title);
            // The memo must hold exactly one element, a multi-line text that is not empty.
            Assert.NotEqual("", Assert.IsType<Memo.Element.MultiLineText>(Assert.Single(memo.Elements)).Text);
            memo.CloseCommand.Execute();
            Assert.Null(screen.Value);
            // the coin also tells the server that the tutorials are finished
            Assert.Equal(title == "Coin", coinClicked);
            if (title == "Coin")
                TestEnvironment.RunFramesUntil(() => ChatClient.Server.Console.Contains($"ItemSystem: user {ChatClient.UserID} finished the tutorials"));
        });
    }

    [Fact]
    public void ThePhoneChangesItsWallpaperThroughTheGalleryAndShowsTheCalleeOfTheContactInFocus()
    {
        // The home folder gets one album, Holiday, holding a copy of the default splash texture as
        // beach.png.
        var home = Path.Combine(TestEnvironment.DataPath, "home");
        Directory.CreateDirectory(Path.Combine(home, "Pictures/Holiday"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources/DefaultTextures/default_splashscreen.png"), Path.Combine(home, "Pictures/Holiday/beach.png"), true);
        // The Resources folder receives the phone_background.png written when a wallpaper is
        // chosen.
        Directory.CreateDirectory(Path.Combine(TestEnvironment.DataPath, "Resources"));
        var previousHome = Environment.GetEnvironmentVariable("HOME");
        ActorThread.Run(() =>
        {
            Desk.StoreNames();
            var phone = Injector.Resolve<Connect.Phone.PhoneViewStack>();
            var screen = Injector.Resolve<ScreenSpaceViewStack>();
            var inactive = (InactivePhone) Desk.Build(typeof(InactivePhone));

            // a long click opens the gallery on the user's pictures; the picture chosen becomes the wallpaper
            Environment.SetEnvironmentVariable("HOME", home);
            try { inactive.LongClickCommand.Execute(); }
            finally { Environment.SetEnvironmentVariable("HOME", previousHome); }
            var albums = Assert.IsType<Connect.MediaGallery.ViewModels.AlbumList>(screen.Value);
            // The gallery lists the albums asynchronously, so frames are pumped until the single
            // album appears.
            TestEnvironment.RunFramesUntil(() => albums.Albums.Value.Length == 1);
            Assert.Equal("Holiday", albums.Albums.Value[0].Name);
            albums.Albums.Value[0].SelectCommand.Execute();
            var album = Assert.IsType<Connect.MediaGallery.ViewModels.Album>(screen.Value);
            TestEnvironment.RunFramesUntil(() => album.Rows.Value?.Length == 1);
            album.Rows.Value[0].Cells[0].ClickCommand.Execute();
            TestEnvironment.RunFramesUntil(() => screen.Value is Connect.MediaGallery.ViewModels.LargeImage);
            ((Connect.MediaGallery.ViewModels.LargeImage) screen.Value).SubmitCommand.Execute();
            TestEnvironment.RunFramesUntil(() => inactive.BackgroundTexture.Value?.name.EndsWith("beach.png") == true);
            Assert.Null(screen.Value);
            // The chosen picture is copied byte for byte to the wallpaper file.
            Assert.Equal(File.ReadAllBytes(Path.Combine(home, "Pictures/Holiday/beach.png")),
                File.ReadAllBytes(Path.Combine(TestEnvironment.DataPath, "Resources/phone_background.png")));

            // a Connect contact in focus: the phone shows the callee; calls stay disabled
            var contacts = Injector.Resolve<IContactService>();
            // A contact for ben built by hand: its avatar observable never emits and its network
            // user is a CONNECT user with ben's ID.
            var ben = new ContactInfo(new ReactiveProperty<ClientContact>(new ClientContact { ClientContactID = Guid.NewGuid() }),
                new ReactiveProperty<ReverseContact>(), new NetworkUserInfo(new ReactiveProperty<string>("ben"), _ => Observable.Never<Texture2D>(),
                    new ReactiveProperty<OnlineStatus>(), false, Desk.Ben, new NetworkUser("CONNECT", Desk.Ben.ToString()), null));
            var focus = Injector.Resolve<IFocusObjectProvider>();
            // The contact is requested for the Games focus object after that object takes focus.
            focus.RequestFocus(FocusObject.Games);
            contacts.RequestFocusContact(FocusObject.Games, ben);
            try
            {
                var webRTC = Assert.IsType<WebRTCPhone>(phone.Value);
                TestEnvironment.RunFramesUntil(() => webRTC.CalleeName.Value == "ben");
                // With a Connect contact in focus, both call commands stay disabled.
                Assert.False(webRTC.RequestAudioCallCommand.CanExecute.Value);
                Assert.False(webRTC.RequestVideoCallCommand.CanExecute.Value);
            }
            finally
            {
                // Clearing the contact and the focus leaves later tests starting with nothing in
                // focus.
                contacts.RequestFocusContact(FocusObject.Games, null);
                focus.RequestFocus(FocusObject.None);
            }
        });
    }

    /// <summary>
    /// An empty view model pushed onto stacks so that back presses have something to pop.
    /// </summary>
    class Page : StackedViewModel { }

    [Fact]
    public void TheBackButtonPopsTheActiveStackOrLeavesZoomInMode()
    {
        ActorThread.Run(() =>
        {
            Desk.StoreNames();
            var focus = Injector.Resolve<IFocusObjectProvider>();
            // BackButton is an observer; OnNext simulates one press.
            var back = ((Connect.Player.HardwareButtonProvider) Injector.Resolve<IHardwareButtonProvider>()).BackButton;
            ((IInitializePreLogin) Injector.Resolve(typeof(IInitializePreLogin).Assembly.GetType("Connect.Navigation.Internal.Initializer", true))).Initialize();
            // Kept so the test can check that a second press returns the organizer to its earlier
            // view.
            var organizer = ViewStacks.Organizer.Value;
            var page = new Page();
            ViewStacks.Organizer.Load(page);

            // the games display has no stack of its own: back leaves zoom-in mode, and keeps working afterwards
            focus.RequestFocus(FocusObject.GamesDisplay);
            back.OnNext(Unit.Default);
            Assert.False(focus.IsInZoomInMode.Value);

            // what the screen space shows goes first, then the top of the focused stack
            focus.RequestFocus(FocusObject.Organizer);
            ViewStacks.ScreenSpace.Load(new Page());
            back.OnNext(Unit.Default);
            Assert.Null(ViewStacks.ScreenSpace.Value);
            Assert.Same(page, ViewStacks.Organizer.Value);
            back.OnNext(Unit.Default);
            Assert.Same(organizer, ViewStacks.Organizer.Value);
            Assert.True(focus.IsInZoomInMode.Value);
            focus.RequestFocus(FocusObject.None);
        });
    }

    /// <summary>
    /// The item definition IDs of the watch, the weather device, the duckling, the locket and the
    /// roses.
    /// </summary>
    static readonly Guid SteelWatch = new("91f91906-7141-11e7-8cf7-a6006ad3dba0"), WeatherDeviceItem = new("91f91258-7141-11e7-8cf7-a6006ad3dba0"),
        YellowDuckling = new("91f9033a-7141-11e7-8cf7-a6006ad3dba0"), LocketItem = new("91f9180c-7141-11e7-8cf7-a6006ad3dba0"),
        RosesItem = new("91f9135c-7141-11e7-8cf7-a6006ad3dba0");

    [Fact]
    public void OwnedItemsBringTheirDeskObjectsAndThePetKeepsItsTraits()
    {
        ChatClient.Run(() =>
        {
            Desk.StoreNames();
            var items = new[] { SteelWatch, WeatherDeviceItem, YellowDuckling, LocketItem, RosesItem };
            // the catalogue, as a login restores it (the socket of an earlier test may have closed before its answer came)
            ((IInitializePostLogin) Injector.Resolve(typeof(IItemService).Assembly.GetType("Connect.Items.Internal.ItemSystem", true))).Initialize();
            var definitions = 0;
            // Each frame starts a database count. The check reads the count from an earlier read,
            // so the wait ends once at least 13 definitions are stored, or when the 20000 limit
            // passes.
            TestEnvironment.RunFramesUntil(() => { Database.Read(db => db.ItemDefinitions.Count()).Subscribe(n => definitions = n); return definitions >= 13; }, 20000);
            // The unlock codes grant the five items, which then bring their objects to the desk.
            foreach (var code in new[] { "WATCHSTL", "WEATHER1", "DUCKYLLW", "LOCKET01", "ROSES001" })
                Injector.Resolve<IItemService>().ApplyUnlockCode(code);
            var stacks = new ViewStack[]
            {
                Injector.Resolve<ClockViewStack>(), Injector.Resolve<WeatherDeviceViewStack>(), Injector.Resolve<PetsViewStack>(),
                Injector.Resolve<LocketViewStack>(), Injector.Resolve<RosesViewStack>()
            };
            TestEnvironment.RunFramesUntil(() => stacks.All(s => s.Value != null), 20000);
            Assert.Equal(Watch.SkinType.Steel, ((Watch) stacks[0].Value).Skin);
            Assert.IsType<Connect.WeatherDevice.WeatherDevice>(stacks[1].Value);
            Assert.IsType<Locket>(stacks[3].Value);
            Assert.IsType<Roses>(stacks[4].Value);
            var duckling = (Duckling) stacks[2].Value;
            Assert.Equal(Duckling.FurType.Yellow, duckling.Fur);
            // A non-zero HeadTrickBias shows the pet's traits are loaded. The confidence set next
            // must survive deactivation.
            TestEnvironment.RunFramesUntil(() => duckling.HeadTrickBias.Value != 0);
            duckling.Confidence.Value = 0.4f;

            // deactivated items take their objects from the desk; the pet comes back with the traits it had
            var owned = Injector.Resolve<IItemService>().OwnedItems.Value;
            // Deactivating the items clears every stack at once, with no frames pumped in between.
            foreach (var item in owned.Where(i => items.Contains(i.ItemDefinitionID))) item.IsActivated.Value = false;
            Assert.All(stacks, s => Assert.Null(s.Value));
            owned.Single(i => i.ItemDefinitionID == YellowDuckling).IsActivated.Value = true;
            // Reactivating the duckling builds a new instance that must come back with the same
            // confidence, bias and fur hash.
            var again = Assert.IsType<Duckling>(stacks[2].Value);
            Assert.NotSame(duckling, again);
            TestEnvironment.RunFramesUntil(() => again.Confidence.Value == 0.4f);
            Assert.Equal(duckling.HeadTrickBias.Value, again.HeadTrickBias.Value);
            Assert.Equal(duckling.FurGenerationHash, again.FurGenerationHash);
        });
    }

    [Fact]
    public void TheWeatherDeviceSetsTimeSpeedWindAndScenarioAndTheTimeStaysAfterARestart()
    {
        ActorThread.Run(() =>
        {
            // Frames.Loaded waits until the stored settings are read.
            var settings = Frames.Loaded(Injector.Resolve<AppSettings>());
            var device = (Connect.WeatherDevice.WeatherDevice) Desk.Build(typeof(Connect.WeatherDevice.WeatherDevice));
            try
            {
                // the time jumps to the next of 5, 10, 16 and 21 o'clock, and a new speed keeps the time of day it starts from
                var hour = TimeOfDay.Scaled.Value.Hour;
                device.IncreaseAbsoluteTimeCommand.Execute();
                // The expected hour is the first of 5, 10, 16 and 21 that lies after the current
                // hour, wrapping to 5. For example, 12.5 gives 16 ("16:00"), and 22 gives 5.
                var set = new[] { 5f, 10, 16, 21 }.Where(h => h > hour).DefaultIfEmpty(5).First();
                TestEnvironment.RunFramesUntil(() => device.TimeText.Value == $"{set:00}:00");
                // Setting the time by hand turns auto mode off.
                Assert.False(settings.WeatherDeviceAutoMode.Value);
                device.IncreaseTimeSpeedCommand.Execute();
                // One step up gives a factor of 50.
                Assert.Equal("50<sub>x</sub>", device.TimeFactorText.Value);
                FrameLoop.RunFrame();
                // One frame at 50x moves the time forward by at most 0.05 hours from the set hour.
                Assert.InRange(TimeOfDay.Scaled.Value.Hour, set - 0.001f, set + 0.05f);
                // Two steps down from 50x reach the lowest speed. There the time stands still
                // across a 100 ms sleep and the stored TimeScale becomes 0.
                device.DecreaseTimeSpeedCommand.Execute();
                device.DecreaseTimeSpeedCommand.Execute();
                Assert.False(device.DecreaseTimeSpeedCommand.CanExecute.Value);
                FrameLoop.RunFrame();
                var stopped = TimeOfDay.Scaled.Value.Hour;
                Thread.Sleep(100);
                FrameLoop.RunFrame();
                Assert.Equal(stopped, TimeOfDay.Scaled.Value.Hour);
                TestEnvironment.RunFramesUntil(() => settings.TimeScale.Value == 0);

                // One step up gives 20 km/h; two steps down reach the lowest wind speed.
                device.IncreaseWindSpeedCommand.Execute();
                Assert.Equal("20<sub>KM/H</sub>", device.WindSpeedText.Value);
                device.DecreaseWindSpeedCommand.Execute();
                device.DecreaseWindSpeedCommand.Execute();
                Assert.False(device.DecreaseWindSpeedCommand.CanExecute.Value);
                // Going back one scenario from the current one gives Snow. Setting Thunder from
                // the weather submenu returns to the main menu, and going forward from Thunder
                // gives Snow.
                device.PreviousScenarioCommand.Execute();
                Assert.Equal(WeatherScenario.Snow, device.Scenario.Value);
                device.EnterWeatherSubMenuCommand.Execute();
                device.SetScenarioCommand.Execute(WeatherScenario.Thunder);
                Assert.Equal(Connect.WeatherDevice.WeatherDevice.SubMenuType.Main, device.CurrentlyOpenSubMenu.Value);
                device.NextScenarioCommand.Execute();
                Assert.Equal(WeatherScenario.Snow, device.Scenario.Value);

                // a new start reads the stopped time and its speed from the stored settings
                var restarted = Frames.Loaded(new AppSettings());
                // The static scale and offset of TimeOfDay are set back to 1 and 0, as at a fresh
                // start. TimeState.Init then reads the restarted settings and is expected to
                // restore the stopped scale and the set hour.
                var scale = typeof(TimeOfDay).GetField("_scale", BindingFlags.Static | BindingFlags.NonPublic);
                var offset = typeof(TimeOfDay).GetField("_offset", BindingFlags.Static | BindingFlags.NonPublic);
                scale.SetValue(null, 1f);
                offset.SetValue(null, 0f);
                var time = new TimeState();
                typeof(TimeState).GetMethod("Init", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(time, new object[] { restarted, Injector.Resolve<IItemService>() });
                TestEnvironment.RunFramesUntil(() => (float) scale.GetValue(null) == 0f);
                Assert.Equal(0f, time.TimeScale.Value);
                TestEnvironment.RunFramesUntil(() => Math.Abs(TimeOfDay.Scaled.Value.Hour - set) < 0.001f);
            }
            finally
            {
                // reset returns to real time
                device.ResetAbsoluteTimeCommand.Execute();
                // Reset brings the scaled time within 0.01 hours of the real time and turns auto
                // mode back on.
                TestEnvironment.RunFramesUntil(() => Math.Abs(TimeOfDay.Scaled.Value.Hour - TimeOfDay.Current.Value.Hour) < 0.01f);
                Assert.True(settings.WeatherDeviceAutoMode.Value);
            }
        });
    }
}
