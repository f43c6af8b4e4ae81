/*
 * Tests the media features two ways. MediaTests builds view models in this process: cropping, the
 * video player's WiFi gate, and a readable's page turning. MediaPlayerTests drives a player
 * process against a test server. It sends text commands, then waits on stack dumps until a
 * predicate holds, and asserts on the dump text. The player tests share a generated home folder of
 * blank PNGs whose write times fall a minute apart, so the gallery's newest-first order is fixed.
 * They also share LogIn, which every player test runs before anything else.
 */
using System.Text.RegularExpressions;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.Networking;
using Connect.Notebook.ViewModels;
using Connect.UnityBridge;
using UnityEngine;
using Xunit;
using Entity = Connect.Persistence.Entities;

namespace Connect.Tests;

/// <summary>The rules the media jobs rest on, in this process, joined by the Injector. (The media gallery loads into the
/// screen-space stack, whose start downloads this process's asset bundles: its jobs are tested in the player.)</summary>
public class MediaTests
{
    /// <summary>
    /// Loads the type by name from Connect.Module, throwing if it is missing, and resolves an
    /// instance through the Injector. It then invokes that instance's public Build method by
    /// reflection. The result comes back as object, so callers cast it.
    /// </summary>
    static object Build(string builder, params object[] arguments)
    {
        var instance = Injector.Resolve(Type.GetType(builder + ", Connect.Module", true));
        return instance.GetType().GetMethod("Build").Invoke(instance, arguments);
    }

    [Fact]
    public void ACropTakesTheChosenRectangleAtTheImagesScale()
    {
        // The Rect is in fractions of the image: width 200 × 0.5 = 100 and height 100 × 1 = 100.
        var cropped = new Texture2D(200, 100).Crop(new Rect(0.25f, 0f, 0.5f, 1f));
        Assert.Equal((100, 100), (cropped.width, cropped.height));
    }

    [Fact]
    public void AwayFromWiFiTheVideoWaitsForForceLoadingThenPlayAndPauseDrivePlaying()
    {
        // Reachability is global. The finally block restores LAN so that later tests see WiFi
        // again.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        try
        {
            // NetworkStatus picks up the change over frames, so wait for it before building the
            // player.
            TestEnvironment.RunFramesUntil(() => !NetworkStatus.HasWIFI.Value);
            var player = (VideoPlayer) Build("Connect.Notebook.ViewModels.VideoPlayer+Builder", "http://127.0.0.1/tutorial.mp4", true);
            // Without WiFi the video neither plays nor offers a play button. Only force-loading
            // starts it.
            Assert.False(player.IsPlaying.Value);
            Assert.False(player.PlayButton.IsVisible.Value);

            // Force-loading starts playback and hides its own button. Pause and play then switch
            // IsPlaying and swap which button is visible.
            player.ForceLoadButton.ClickCommand.Execute();
            Assert.True(player.IsPlaying.Value);
            Assert.False(player.ForceLoadButton.IsVisible.Value);
            player.PauseButton.ClickCommand.Execute();
            Assert.False(player.IsPlaying.Value);
            Assert.True(player.PlayButton.IsVisible.Value);
            Assert.False(player.PauseButton.IsVisible.Value);
            player.PlayButton.ClickCommand.Execute();
            Assert.True(player.IsPlaying.Value);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void AReadableOpensTurnsItsDoublePagesWithinItsBoundsAndCloses()
    {
        // Started first so the background work the readable queues can run while frames are pumped
        // below.
        TestEnvironment.StartBackgroundWorker();
        var binder = new Entity.Readable { ID = Guid.NewGuid(), Type = Entity.Readable.ReadableType.Binder, NumPages = 4 };
        // Writes a minimal one-page PDF as file 0 in the readable's Reader folder, which Build
        // then finds.
        File.WriteAllText(Storage.PersistentFilePath($"Reader/{binder.ID}/0.pdf"), "%PDF-1.4 << /Type /Page /MediaBox [0 0 420 595] >>");
        var readable = (Connect.Reader.ViewModels.Readable) Build("Connect.Reader.ViewModels.Readable+Builder", binder);
        // Reads the page numbers of the pages now on screen.
        int[] Pages() => readable.CurrentlyVisiblePages.Value.Select(page => page.PageNumber).ToArray();

        // A closed readable cannot turn pages.
        Assert.False(readable.TurnToNextPageCommand.CanExecute.Value);
        readable.OpenCommand.Execute();
        Assert.True(readable.IsOpen.Value);
        // Pages are shown in pairs, and opening starts at pair 0,1.
        Assert.Equal(new[] { 0, 1 }, Pages());
        Assert.False(readable.TurnToPreviousPageCommand.CanExecute.Value);
        readable.TurnToNextPageCommand.Execute();
        readable.TurnToNextPageCommand.Execute();
        // Each turn advances by two: 0,1 → 2,3 → 4,5. After the pair 4,5, turning forward is
        // disabled.
        Assert.Equal(new[] { 4, 5 }, Pages());
        Assert.False(readable.TurnToNextPageCommand.CanExecute.Value);
        readable.TurnToPreviousPageCommand.Execute();
        Assert.Equal(new[] { 2, 3 }, Pages());
        // Page textures load over frames. Wait until every visible page has one before closing.
        TestEnvironment.RunFramesUntil(() => readable.CurrentlyVisiblePages.Value.All(page => page.Texture.Value != null));

        // Closing clears the visible pages and enables opening again.
        readable.CloseCommand.Execute();
        Assert.False(readable.IsOpen.Value);
        Assert.Empty(Pages());
        Assert.True(readable.OpenCommand.CanExecute.Value);
    }
}

/// <summary>The media jobs as a user runs them: the player stand-in against the stand-in server's media and a home folder
/// of pictures.</summary>
[Collection("Player")]
public class MediaPlayerTests
{
    /// <summary>
    /// A GUID in "N" format makes each folder unique, so tests and runs do not share data.
    /// </summary>
    static string NewFolder(string name) => Path.Combine(TestEnvironment.DataPath, name + "-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Signs up by email: sends the address, reads the activation code from the server, and submits
    /// it. It then waits for the tutor bot's conversation on the letter. It is internal so other
    /// test classes can log in the same way.
    /// </summary>
    internal static void LogIn(PlayerUnderTest player, ServerUnderTest server, string address)
    {
        player.WaitForStack("ScreenSpace", s => s.Contains("AccountCreationByEmail"));
        player.Send("ScreenSpace EmailAddress " + address);
        player.Send("ScreenSpace SubmitButton");
        var code = server.ActivationCodeFor(address);
        // Waits until the activation code element is shown and no longer rendered as empty and
        // hidden, then types the code.
        player.WaitForStack("ScreenSpace", s => s.Contains("element ActivationCode") && !s.Contains("ActivationCode = \"\" (hidden)"));
        player.Send("ScreenSpace ActivationCode " + code);
        player.Send("ScreenSpace SubmitButton");
        // the tutor bot's first lesson takes the letter once its conversation is there (on a loaded machine, seconds later)
        player.WaitForStack("Letter", s => s.Contains("Name = \"TutorBot\""));
    }

    /// <summary>A home folder with blank images of the given sizes, the first the newest.</summary>
    static string Home(params (string Path, int Width, int Height)[] images)
    {
        // Each image's write time is a minute earlier than the one before, so the first listed is
        // the newest.
        var home = NewFolder("home");
        var written = DateTime.Now;
        foreach (var image in images)
        {
            var file = Path.Combine(home, image.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Every image is written as PNG bytes, including the one named .jpg.
            File.WriteAllBytes(file, new Texture2D(image.Width, image.Height).EncodeToPNG());
            File.SetLastWriteTime(file, written = written.AddMinutes(-1));
        }
        return home;
    }

    /// <summary>
    /// From these, the gallery test expects only three albums: Holiday, Wide and Chat. The
    /// .thumbnails folder and the loose file in Downloads do not appear.
    /// </summary>
    static readonly (string Path, int Width, int Height)[] Pictures =
    {
        ("Pictures/Holiday/a.png", 40, 30), ("Pictures/Holiday/b.png", 41, 30), ("Pictures/Holiday/c.jpg", 42, 30),
        ("Pictures/Wide/w.png", 200, 100), ("Pictures/Wide/x.png", 20, 20), ("Pictures/.thumbnails/t.png", 8, 8),
        ("Downloads/belrorel/connect/Files/Chat/e.png", 20, 20), ("Downloads/f.png", 20, 20),
    };

    [Fact]
    public void TheGalleryShowsTheDesktopAlbumsBrowsesAwayFromTheLetterAndCropsTheProfilePhoto()
    {
        using var server = new ServerUnderTest();
        var home = Home(Pictures);
        var dataDir = NewFolder("player");
        using var player = new PlayerUnderTest(dataDir, server.Port, home: home);
        LogIn(player, server, "gina@example.org");
        // The organizer's self profile shows that login has finished.
        player.WaitForStack("Organizer", s => s.StartsWith("[Organizer] SelfProfile"));

        // away from the letter, the camera's gallery only browses: the albums with images, newest first, paged one by one
        player.Send("focus OrganizerLeft");
        player.Send("Camera OpenMediaGallery");
        var albums = player.WaitForStack("ScreenSpace", s => s.Contains("AlbumList"));
        // The order Holiday, Wide, Chat follows the write times. Each [^\[]* stops a match at the
        // next entry, so Holiday's count of 3 is read from its own entry.
        Assert.Matches("Albums: 3 entries\\s+\\[0\\] AlbumListEntry\\s+Name = \"Holiday\"[^\\[]*NumPhotosInAlbum = 3"
            + "\\s+command SelectCommand\\s+\\[1\\] AlbumListEntry\\s+Name = \"Wide\"[^\\[]*\\[2\\] AlbumListEntry\\s+Name = \"Chat\"", albums);
        player.Send("ScreenSpace Albums.0.SelectCommand");
        // One row holds all three Holiday images.
        var album = player.WaitForStack("ScreenSpace", s => s.Contains("Name = \"Holiday\"\n  Rows: 1 entries"));
        Assert.Matches("a.png[^\\]]*\\[1\\] AlbumGridCell[^\\]]*b.png[^\\]]*\\[2\\] AlbumGridCell[^\\]]*c.jpg", album);
        // Long click selects images, and selection is disabled while browsing.
        Assert.Contains("command LongClickCommand (disabled)", album);
        // Cell 2 is c.jpg, the last image in the album, so swiping left is disabled there.
        player.Send("ScreenSpace Rows.0.Cells.2.ClickCommand");
        var large = player.WaitForStack("ScreenSpace", s => s.Contains("LargeImage") && s.Contains("c.jpg"));
        Assert.Contains("command SwipeLeftCommand (disabled)", large);
        Assert.Contains("command SubmitCommand (disabled)", large);
        Assert.Contains("command ToggleSelectionCommand (disabled)", large);
        player.Send("ScreenSpace SwipeRightCommand");
        // After swiping right to b.png, swiping left is enabled: the line ends with no
        // "(disabled)".
        player.WaitForStack("ScreenSpace", s => s.Contains("LargeImage") && s.Contains("b.png") && s.Contains("command SwipeLeftCommand\n"));
        // Four back presses empty the screen-space stack.
        foreach (var _ in new[] { 1, 2, 3, 4 }) player.Send("back");
        player.WaitForStack("ScreenSpace", s => s.Contains("(empty)"));

        // the profile photo is cropped: the chosen rectangle of the image, as a PNG
        player.Send("Organizer Entries.0.SelectNewPhotoCommand");
        player.Send("ScreenSpace Albums.1.SelectCommand");
        player.Send("ScreenSpace Rows.0.Cells.0.ClickCommand");
        player.WaitForStack("ScreenSpace", s => s.Contains("CropImage"));
        player.Send("ScreenSpace SubmitCommand 0.25,0,0.5,1");
        player.WaitForStack("ScreenSpace", s => s.Contains("(empty)"));
        var cropped = new Texture2D(1, 1);
        // The cropped photo is the single PNG in the player's Temp folder.
        cropped.LoadImage(File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(dataDir, "Temp"), "*.png"))));
        Assert.Equal((100, 100), (cropped.width, cropped.height));
    }

    [Fact]
    public void OnTheLetterTheCamerasPicksGoIntoTheConversationAndTheOtherPlayerFetchesThemFromTheServer()
    {
        using var server = new ServerUnderTest();
        var home = Home(Pictures);
        var dataB = NewFolder("player");
        // Only the first player gets the picture folder. The second player's data folder is kept
        // to check where received files land.
        using var a = new PlayerUnderTest(NewFolder("player"), server.Port, home: home);
        using var b = new PlayerUnderTest(dataB, server.Port);
        LogIn(a, server, "anna@example.org");
        LogIn(b, server, "bert@example.org");
        foreach (var player in new[] { a, b }) player.WaitForStack("Organizer", s => s.StartsWith("[Organizer] SelfProfile"));

        // A adds B and opens B's profile: A's letter writes to B
        foreach (var line in new[] { "Organizer OrganizerTabs.1.ClickCommand", "wait 3", "Organizer LoadNextModelCommand", "Organizer UnloadPreviousModelCommand",
                     "Organizer OpenContactSearchCommand", "wait 3", "Organizer SearchCommand" })
            a.Send(line);
        // Waits for the contact search to show the second account before adding it.
        a.WaitForStack("Organizer", s => s.Contains("Name = \"bert\""));
        foreach (var line in new[] { "Organizer Entries.0.AddUserContactCommand", "Organizer GoBackCommand", "wait 3", "Organizer GoBackCommand" })
            a.Send(line);
        // Waits until the organizer is back at the contact list with the new contact in it.
        a.WaitForStack("Organizer", s => s.StartsWith("[Organizer] ContactList") && s.Contains("Name = \"bert\""));
        a.Send("Organizer Entries.0.OpenProfileCommand");
        a.WaitForStack("Letter", s => s.Contains("ChatPartner: NetworkUserInfo\n    Name = \"bert\""));

        // a long click toggles an image's selection; both picks are sent
        a.Send("focus Letter");
        a.Send("Camera OpenMediaGallery");
        a.Send("ScreenSpace Albums.0.SelectCommand");
        a.WaitForStack("ScreenSpace", s => s.Contains("Name = \"Holiday\"\n  Rows: 1 entries"));
        // Cell 1 is long-clicked twice, so its selection toggles off again. That leaves cells 0
        // and 2 (a.png and c.jpg) selected: 2 images.
        foreach (var cell in new[] { 0, 1, 1, 2 }) a.Send($"ScreenSpace Rows.0.Cells.{cell}.LongClickCommand");
        a.Send("ScreenSpace Rows.0.Cells.2.ClickCommand");
        var large = a.WaitForStack("ScreenSpace", s => s.Contains("LargeImage"));
        Assert.Contains("NumberOfSelectedImages = 2", large);
        Assert.Contains("IsSelected = True", large);
        a.Send("ScreenSpace SubmitCommand");
        // Submitting sends each selected image as its own message.
        a.WaitForStack("Letter", s => s.Contains("Messages: 2 entries") && Regex.Matches(s, "\n      Content: MessageContentImage").Count == 2);

        // B's letter shows them, each fetched from the server as the view shows it
        var notifications = b.WaitForStack("MessengerNotifications", s => s.Contains("ChatPartnerName = \"anna\"\n      ChatPartnerPhoto: ScaledTextureLoader\n      Count = 2"));
        // The notification index depends on whether the sender's entry comes before the tutor
        // bot's in the dump text.
        b.Send($"MessengerNotifications Notifications.{(notifications.IndexOf("anna") < notifications.IndexOf("TutorBot") ? 0 : 1)}.OpenConversationCommand");
        // Both images have a local file URL once the second player has downloaded them.
        var letter = b.WaitForStack("Letter", s => Regex.Matches(s, "FileURL = file:///").Count == 2);
        // 40×30 and 42×30 are the sizes of a.png and c.jpg.
        Assert.Matches("Width = 40\\s+Height = 30", letter);
        Assert.Matches("Width = 42\\s+Height = 30", letter);
        var received = Regex.Matches(letter, "FileURL = file:///(.*)").Select(m => File.ReadAllBytes(m.Groups[1].Value)).ToList();
        // Each received file must match one of the two sent images byte for byte.
        Assert.All(received, bytes => Assert.True(File.ReadAllBytes(Path.Combine(home, "Pictures/Holiday/a.png")).SequenceEqual(bytes)
            || File.ReadAllBytes(Path.Combine(home, "Pictures/Holiday/c.jpg")).SequenceEqual(bytes)));
        // Received files are stored under the receiving player's Files folder.
        Assert.All(Regex.Matches(letter, "FileURL = file:///(.*)"), m => Assert.StartsWith(Path.Combine(dataB, "Files"), Path.GetFullPath(m.Groups[1].Value)));
    }

    [Fact]
    public void TvNotebookAndReaderShowTheServersMediaAfterLogin()
    {
        using var server = new ServerUnderTest();
        var home = Home(("Pictures/Walls/sky.png", 64, 48));
        var dataDir = NewFolder("player");
        using var player = new PlayerUnderTest(dataDir, server.Port, home: home);
        LogIn(player, server, "vera@example.org");

        // the TV's lists come from the server after login: special features on top, tutorials below; choosing one plays it
        var tv = player.WaitForStack("TV", s => s.Contains("Organizer.mp4"));
        Assert.Matches("TopVideos: 1 entries\\s+\\[0\\] VideoInfo\\s+Name = \"Connect\"", tv);
        Assert.Matches("BottomVideos: 2 entries\\s+\\[0\\] VideoInfo\\s+Name = \"Letters\"", tv);
        player.Send("TV PlayingVideo BottomVideos.1");
        player.WaitForStack("TV", s => s.Contains("PlayingVideo: VideoInfo\n    Name = \"Organizer\""));

        // the notebook plays the tutorial of its category, pauses, powers off and takes a wallpaper from the gallery
        player.Send("Notebook PowerOnCommand");
        var notebook = player.WaitForStack("Notebook", s => s.Contains("NotebookTutorial"));
        // The space and the parentheses in the file name are percent-encoded in the URL.
        Assert.Contains($"VideoURL = \"http://127.0.0.1:{server.Port}/static/Videos/Notebook/Tutorial%20%28full%29.mp4\"", notebook);
        player.Send("Notebook VideoPlayer.PauseButton");
        player.WaitForStack("Notebook", s => s.Contains("IsPlaying = False"));
        player.Send("Notebook PowerOffCommand");
        player.WaitForStack("Notebook", s => s.Contains("InactiveNotebook"));
        // A long click on the powered-off notebook opens the gallery to choose a wallpaper.
        player.Send("Notebook LongClickCommand");
        player.Send("ScreenSpace Albums.0.SelectCommand");
        player.Send("ScreenSpace Rows.0.Cells.0.ClickCommand");
        player.WaitForStack("ScreenSpace", s => s.Contains("LargeImage"));
        player.Send("ScreenSpace SubmitCommand");
        player.WaitForStack("Notebook", s => s.Contains("BackgroundTexture = file:///" + Path.Combine(home, "Pictures/Walls/sky.png")));
        // The chosen picture is copied byte for byte into the player's Resources folder.
        Assert.Equal(File.ReadAllBytes(Path.Combine(home, "Pictures/Walls/sky.png")), File.ReadAllBytes(Path.Combine(dataDir, "Resources/notebook_background.png")));

        // the server's readable is stored with its file and shown by the reader
        player.WaitForStack("Reader", s => s.Contains("NumPages = 4"));
        player.Send("Reader OpenCommand");
        player.Send("Reader TurnToNextPageCommand");
        // One turn after opening shows the pair 2,3, which includes page 3.
        var reader = player.WaitForStack("Reader", s => s.Contains("PageNumber = 3"));
        Assert.Contains("IsOpen = True", reader);
        player.Send("Reader CloseCommand");
        player.WaitForStack("Reader", s => s.Contains("IsOpen = False") && s.Contains("CurrentlyVisiblePages = []"));

        // The downloaded readable gets one folder, which holds its 0.pdf.
        var folder = Assert.Single(Directory.GetDirectories(Path.Combine(dataDir, "Reader")));
        Assert.True(File.Exists(Path.Combine(folder, "0.pdf")));
        using var db = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={Path.Combine(dataDir, "Database/connect.db")}");
        db.Open();
        // Concatenates the type and page count of the stored readable. The type is stored as its
        // name, giving "Binder 4".
        using var query = new Microsoft.Data.Sqlite.SqliteCommand("select Type || ' ' || NumPages from Readable", db);
        Assert.Equal("Binder 4", query.ExecuteScalar());
    }
}
