using System.Reflection;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.MediaGallery;
using Connect.MediaGallery.ViewModels;
using Connect.Networking;
using Connect.Notebook;
using Connect.Notebook.ViewModels;
using Connect.Objects.Camera;
using Connect.ScreenSpace;
using Connect.Shared.ProtoMessages.Videos;
using Connect.Startup;
using Connect.UnityBridge;
using Connect.UnityBridge.Provider;
using Connect.Utilities.Collections;
using Connect.VideoGallery;
using UniRx;
using UnityEngine;
using Xunit;
using Entity = Connect.Persistence.Entities;
using Camera = Connect.Objects.Camera.ViewModels.Camera;

namespace Connect.Tests;

/// <summary>The media gallery, camera, notebook and reader, in this process, joined by the Injector.</summary>
public class MediaTests
{
    /// <summary>A user's desktop folders for the gallery: HOME (and the pictures folder in it) point at a fresh folder
    /// holding the images, each of its size, until disposed.</summary>
    sealed class Desktop : IDisposable
    {
        readonly string home = Environment.GetEnvironmentVariable("HOME"), pictures = Environment.GetEnvironmentVariable("XDG_PICTURES_DIR");
        public readonly string Folder = Path.Combine(TestEnvironment.DataPath, "home-" + Guid.NewGuid().ToString("N"));

        public Desktop(params (string Path, int Width, int Height)[] images)
        {
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", Path.Combine(Folder, "Pictures"));
            var written = DateTime.Now;
            foreach (var image in images)
            {
                var file = Path.Combine(Folder, image.Path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, new Texture2D(image.Width, image.Height).EncodeToPNG());
                File.SetLastWriteTime(file, written = written.AddMinutes(-1)); // the gallery shows the newest first
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", pictures);
        }
    }

    /// <summary>The translations, and the scene's providers as the player hands them in (one that a test has bound already stays).</summary>
    static MediaTests()
    {
        if (Connect.Translation.Translator.Provider == null) Connect.TranslationImpl.JsonTranslator.Initialize();
        foreach (var provider in Assembly.Load("Player").GetTypes().Where(t => t.Name.EndsWith("Provider")))
        {
            var instance = Activator.CreateInstance(provider, true);
            foreach (var contract in provider.GetInterfaces())
                typeof(MediaTests).GetMethod(nameof(Provide), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(contract).Invoke(null, new[] { instance });
        }
    }

    static void Provide<T>(object instance) where T : class
    {
        if (Injector.TryResolve<T>() == null) Injector.RegisterInstance((T) instance);
    }

    static ScreenSpaceViewStack Screen => Injector.Resolve<ScreenSpaceViewStack>();

    /// <summary>Opens the album at index of the album list on the screen; returns its image cells.</summary>
    static AlbumGridCell[] OpenAlbum(int index)
    {
        var albums = Assert.IsType<AlbumList>(Screen.Value).Albums;
        TestEnvironment.RunFramesUntil(() => albums.Value.Length > index);
        albums.Value[index].SelectCommand.Execute();
        return Assert.IsType<Album>(Screen.Value).Rows.Value.SelectMany(row => row.Cells).Where(cell => cell != null).ToArray();
    }

    static string FileOf(Image image)
    {
        URL url = null;
        image.FileURL.Subscribe(u => url = u);
        return url.ToFilePath();
    }

    [Fact]
    public void TheGalleryListsTheDesktopAlbumsPagesThroughOneAndSendsTheSelectedImages()
    {
        using var desktop = new Desktop(("Pictures/Holiday/a.png", 40, 30), ("Pictures/Holiday/b.png", 40, 30), ("Pictures/Holiday/c.jpg", 40, 30),
            ("Pictures/.thumbnails/d.png", 8, 8), ("Downloads/belrorel/connect/Files/Chat/e.png", 20, 20), ("Downloads/f.png", 20, 20));
        var sent = new List<URL>();
        Injector.Resolve<IMediaGalleryService>().SelectMultipleImages().Subscribe(sent.Add);

        var albums = Assert.IsType<AlbumList>(Screen.Value).Albums;
        TestEnvironment.RunFramesUntil(() => albums.Value.Length > 0);
        Assert.Equal(new[] { "Holiday 3", "Chat 1" }, albums.Value.Select(album => album.Name + " " + album.NumPhotosInAlbum));

        var cells = OpenAlbum(0);
        Assert.Equal(new[] { "a.png", "b.png", "c.jpg" }, cells.Select(cell => Path.GetFileName(FileOf(cell.Image))));

        // a long click toggles an image's selection; the large image shows the count and pages to its neighbours
        cells[0].LongClickCommand.Execute();
        cells[1].LongClickCommand.Execute();
        cells[1].LongClickCommand.Execute();
        cells[2].LongClickCommand.Execute();
        cells[2].ClickCommand.Execute();
        var large = Assert.IsType<LargeImage>(Screen.Value);
        Assert.Same(cells[2].Image, large.Image);
        Assert.Equal(2, large.NumberOfSelectedImages.Value);
        Assert.False(large.SwipeLeftCommand.CanExecute.Value);
        large.SwipeRightCommand.Execute();
        large = Assert.IsType<LargeImage>(Screen.Value);
        Assert.Same(cells[1].Image, large.Image);
        Assert.False(large.Image.IsSelected.Value);

        large.SubmitCommand.Execute();
        Assert.Equal(new[] { "a.png", "c.jpg" }, sent.Select(url => Path.GetFileName(url.ToFilePath())).OrderBy(n => n));
        Assert.Null(Screen.Value);
    }

    [Fact]
    public void CroppingSendsAPngOfTheChosenSquare()
    {
        using var desktop = new Desktop(("Pictures/Wide/w.png", 200, 100));
        var sent = new List<URL>();
        Injector.Resolve<IMediaGalleryService>().SelectSingleImage(true).Subscribe(sent.Add);

        var cell = Assert.Single(OpenAlbum(0));
        Assert.False(cell.LongClickCommand.CanExecute.Value);
        cell.ClickCommand.Execute();
        TestEnvironment.RunFramesUntil(() => Screen.Value is CropImage);
        var crop = (CropImage) Screen.Value;
        Assert.Equal((200, 100), (crop.Texture.width, crop.Texture.height));

        crop.SubmitCommand.Execute(new Rect(0.25f, 0f, 0.5f, 1f));
        var file = Assert.Single(sent).ToFilePath();
        Assert.StartsWith(Storage.PersistentFilePath("Temp/"), file);
        var png = new Texture2D(1, 1);
        png.LoadImage(File.ReadAllBytes(file));
        Assert.Equal((100, 100), (png.width, png.height));
    }

    [Fact]
    public void AwayFromTheLetterTheCameraOpensTheGalleryOnlyToBrowse()
    {
        using var desktop = new Desktop(("Pictures/Holiday/a.png", 40, 30), ("Pictures/Holiday/b.png", 40, 30));
        Injector.Resolve<IFocusObjectProvider>().RequestFocus(FocusObject.OrganizerLeft);
        var camera = Assert.IsType<Camera>(Injector.Resolve<CameraViewStack>().Value);

        camera.OpenMediaGallery.Execute();
        var cells = OpenAlbum(0);
        Assert.False(cells[0].LongClickCommand.CanExecute.Value);
        cells[0].ClickCommand.Execute();
        var large = Assert.IsType<LargeImage>(Screen.Value);
        Assert.False(large.SubmitCommand.CanExecute.Value);
        Assert.False(large.ToggleSelectionCommand.CanExecute.Value);
        Screen.Clear();
    }

    [Fact]
    public void TheNotebookWaitsForTheTutorialVideoPlaysItAndTakesItsWallpaperFromTheGallery()
    {
        var notebook = Injector.Resolve<NotebookViewStack>();
        var inactive = Assert.IsType<InactiveNotebook>(notebook.Value);
        var videos = (ReactiveList<VideoInfo>) Injector.Resolve<IVideoGalleryService>().Videos(VideoCategory.Notebook);
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        try
        {
            TestEnvironment.RunFramesUntil(() => !NetworkStatus.HasWIFI.Value);
            inactive.PowerOnCommand.Execute();
            Assert.False(inactive.PowerOnCommand.CanExecute.Value);
            videos.Value = new[] { new VideoInfo { Name = "Intro", Url = "http://127.0.0.1/intro.mp4" } };
            Assert.Same(inactive, notebook.Value);
            videos.Value = new[] { videos.Value[0], new VideoInfo { Name = "Tutorial (full)", Url = "http://127.0.0.1/tutorial.mp4" } };

            // away from WiFi the video waits for the force-load button; then play and pause drive playing
            var player = Assert.IsType<NotebookTutorial>(notebook.Value).VideoPlayer;
            Assert.Equal("http://127.0.0.1/tutorial.mp4", player.VideoURL);
            Assert.False(player.IsPlaying.Value);
            Assert.False(player.PlayButton.IsVisible.Value);
            player.ForceLoadButton.ClickCommand.Execute();
            Assert.True(player.IsPlaying.Value);
            player.PauseButton.ClickCommand.Execute();
            Assert.False(player.IsPlaying.Value);
            Assert.True(player.PlayButton.IsVisible.Value);
            player.PlayButton.ClickCommand.Execute();
            Assert.True(player.IsPlaying.Value);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        ((NotebookTutorial) notebook.Value).PowerOffCommand.Execute();
        inactive = Assert.IsType<InactiveNotebook>(notebook.Value);

        using var desktop = new Desktop(("Pictures/Walls/sky.png", 64, 48));
        inactive.LongClickCommand.Execute();
        OpenAlbum(0)[0].ClickCommand.Execute();
        Assert.IsType<LargeImage>(Screen.Value).SubmitCommand.Execute();
        TestEnvironment.RunFramesUntil(() => inactive.BackgroundTexture.Value?.width == 64);
        Assert.Equal(File.ReadAllBytes(Path.Combine(desktop.Folder, "Pictures/Walls/sky.png")), File.ReadAllBytes(NotebookBackground.FilePath));
    }

    [Fact]
    public void AReadableOpensTurnsItsDoublePagesWithinItsBoundsAndCloses()
    {
        TestEnvironment.StartBackgroundWorker();
        var binder = new Entity.Readable { ID = Guid.NewGuid(), Type = Entity.Readable.ReadableType.Binder, NumPages = 4 };
        File.WriteAllText(Storage.PersistentFilePath($"Reader/{binder.ID}/0.pdf"), "%PDF-1.4 << /Type /Page /MediaBox [0 0 420 595] >>");
        var builder = Injector.Resolve(Type.GetType("Connect.Reader.ViewModels.Readable+Builder, Connect.Module", true));
        var readable = (Connect.Reader.ViewModels.Readable) builder.GetType().GetMethod("Build").Invoke(builder, new object[] { binder });
        int[] Pages() => readable.CurrentlyVisiblePages.Value.Select(page => page.PageNumber).ToArray();

        Assert.False(readable.TurnToNextPageCommand.CanExecute.Value);
        readable.OpenCommand.Execute();
        Assert.True(readable.IsOpen.Value);
        Assert.Equal(new[] { 0, 1 }, Pages());
        Assert.False(readable.TurnToPreviousPageCommand.CanExecute.Value);
        readable.TurnToNextPageCommand.Execute();
        readable.TurnToNextPageCommand.Execute();
        Assert.Equal(new[] { 4, 5 }, Pages());
        Assert.False(readable.TurnToNextPageCommand.CanExecute.Value);
        readable.TurnToPreviousPageCommand.Execute();
        Assert.Equal(new[] { 2, 3 }, Pages());
        TestEnvironment.RunFramesUntil(() => readable.CurrentlyVisiblePages.Value.All(page => page.Texture.Value != null));

        readable.CloseCommand.Execute();
        Assert.False(readable.IsOpen.Value);
        Assert.Empty(Pages());
        Assert.True(readable.OpenCommand.CanExecute.Value);
    }
}

/// <summary>The TV, notebook and reader as a user runs them: the player stand-in against the stand-in server's media.</summary>
[Collection("Player")]
public class MediaPlayerTests
{
    [Fact]
    public void TvNotebookAndReaderShowTheServersMediaAfterLogin()
    {
        using var server = new ServerUnderTest();
        var dataDir = Path.Combine(TestEnvironment.DataPath, "player-" + Guid.NewGuid().ToString("N"));
        using var player = new PlayerUnderTest(dataDir, server.Port);
        player.WaitForStack("ScreenSpace", s => s.Contains("AccountCreationByEmail"));
        player.Send("ScreenSpace EmailAddress vera@example.org");
        player.Send("ScreenSpace SubmitButton");
        var code = server.ActivationCodeFor("vera@example.org");
        player.WaitForStack("ScreenSpace", s => s.Contains("element ActivationCode") && !s.Contains("ActivationCode = \"\" (hidden)"));
        player.Send("ScreenSpace ActivationCode " + code);
        player.Send("ScreenSpace SubmitButton");

        // the TV's lists come from the server after login: special features on top, tutorials below; choosing one plays it
        var tv = player.WaitForStack("TV", s => s.Contains("Organizer.mp4"));
        Assert.Matches("TopVideos: 1 entries\\s+\\[0\\] VideoInfo\\s+Name = \"Connect\"", tv);
        Assert.Matches("BottomVideos: 2 entries\\s+\\[0\\] VideoInfo\\s+Name = \"Letters\"", tv);
        player.Send("TV PlayingVideo BottomVideos.1");
        player.WaitForStack("TV", s => s.Contains("PlayingVideo: VideoInfo\n    Name = \"Organizer\""));

        player.Send("Notebook PowerOnCommand");
        var notebook = player.WaitForStack("Notebook", s => s.Contains("NotebookTutorial"));
        Assert.Contains($"VideoURL = \"http://127.0.0.1:{server.Port}/static/Videos/Notebook/Tutorial%20%28full%29.mp4\"", notebook);
        player.Send("Notebook VideoPlayer.PauseButton");
        player.WaitForStack("Notebook", s => s.Contains("IsPlaying = False"));
        player.Send("Notebook PowerOffCommand");
        player.WaitForStack("Notebook", s => s.Contains("InactiveNotebook"));

        // the server's readable is stored with its file and shown by the reader
        player.WaitForStack("Reader", s => s.Contains("NumPages = 4"));
        player.Send("Reader OpenCommand");
        player.Send("Reader TurnToNextPageCommand");
        var reader = player.WaitForStack("Reader", s => s.Contains("PageNumber = 3"));
        Assert.Contains("IsOpen = True", reader);
        player.Send("Reader CloseCommand");
        player.WaitForStack("Reader", s => s.Contains("IsOpen = False") && s.Contains("CurrentlyVisiblePages = []"));

        var folder = Assert.Single(Directory.GetDirectories(Path.Combine(dataDir, "Reader")));
        Assert.True(File.Exists(Path.Combine(folder, "0.pdf")));
        using var db = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={Path.Combine(dataDir, "Database/connect.db")}");
        db.Open();
        using var query = new Microsoft.Data.Sqlite.SqliteCommand("select Type || ' ' || NumPages from Readable", db);
        Assert.Equal("Binder 4", query.ExecuteScalar());
    }
}
