/*
 * Resolves services used at start from the Injector and runs them in the test process, at times
 * against a ServerUnderTest. PointAt sets the configured server port to the test server and
 * restores the earlier value when disposed. Results arrive on observables, so each test runs
 * frames until a value, completion or error comes. These tests share the "ConnectLoopback"
 * collection, so xUnit runs them one after another.
 */
using Connect.AssetLoader;
using Connect.Configuration;
using Connect.Crypto;
using Connect.DependencyInjection;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Types;
using Connect.UnityBridge;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using UniRx;
using Xunit;

namespace Connect.Tests;

/// <summary>Services of the start, in this process, joined by the Injector.</summary>
[Collection("ConnectLoopback")]
public class StartupServicesTests
{
    /// <summary>
    /// A fixed provider: Basic needs the bundle "basic", any other load level needs "media" and
    /// "home", and loading is never paused.
    /// </summary>
    class LoadLevels : ILoadLevelAssetBundleProvider
    {
        public IDisposable PauseAssetLoading() => Disposable.Empty;
        public IObservable<bool> IsAssetLoadingPaused => Observable.Return(false);
        public IObservable<PrefabLoadingProgress> LoadingProgress => Observable.Never<PrefabLoadingProgress>();
        public string[] GetAssetBundles(LoadLevel loadLevel) => loadLevel == LoadLevel.Basic ? new[] { "basic" } : new[] { "media", "home" };
    }

    /// <summary>Points the client's configuration at server until disposed.</summary>
    static IDisposable PointAt(ServerUnderTest server)
    {
        // Bundles are found under the branch folder, so a branch is set when none is configured.
        Context.BuildConfiguration.GitBranch ??= "master";
        var port = Singleton<GlobalConfiguration>.Instance.ConnectServer.Port;
        var previousPort = port.Get();
        port.Set(server.Port.ToString());
        // Restoring the earlier port keeps later tests from reaching a server that has already
        // stopped.
        return Disposable.Create(() => port.Set(previousPort));
    }

    [Fact]
    public void RelevantAssetBundlesDownloadFromTheServerWithProgress()
    {
        using var server = new ServerUnderTest();
        using var pointed = PointAt(server);
        // The Injector is shared by all tests, so the stub is registered only when no provider is
        // found.
        if (Injector.TryResolve<ILoadLevelAssetBundleProvider>() == null) Injector.RegisterInstance<ILoadLevelAssetBundleProvider>(new LoadLevels());
        var loader = Injector.Resolve<IAssetLoaderService>();

        var progress = new List<DownloadProgress>();
        var done = false;
        // An error is rethrown inside the error handler rather than stored for the test to check.
        loader.DownloadRelevantAssets(false).Subscribe(progress.Add, e => throw e, () => done = true);
        TestEnvironment.RunFramesUntil(() => done, 30000);

        Assert.True(File.Exists(Storage.PersistentFilePath("AssetBundles/master/Standalone/basic")));
        Assert.Contains(progress, p => p.DownloadError == null && p.BytesTotal > 0);
        // The last progress report must be complete, 1.
        Assert.Equal(1f, progress.Last().NormalizedProgress);
        var downloaded = false;
        loader.HasDownloadedRelevantAssets().Subscribe(d => downloaded = d);
        TestEnvironment.RunFramesUntil(() => downloaded);
    }

    [Fact]
    public void ABundleWhoseManifestTheServerLacksFailsWithTheServersAnswer()
    {
        using var server = new ServerUnderTest();
        using var pointed = PointAt(server);
        var downloader = Injector.Resolve(typeof(IAssetLoaderService).Assembly.GetType("Connect.AssetLoader.Internal.AssetBundleDownloader", true));
        // The downloader is invoked by reflection with one bundle name, "nosuch", for which the
        // server has no manifest.
        var download = (IObservable<Connect.Networking.FileDownload.Progress>) downloader.GetType().GetMethod("DownloadAssetBundles").Invoke(downloader, new object[] { new[] { "nosuch" } });
        Exception error = null;
        download.Subscribe(_ => { }, e => error = e);
        TestEnvironment.RunFramesUntil(() => error != null, 30000);
        // The failure reports the server's answer as a WWWErrorException.
        Assert.IsType<WWWErrorException>(error);
    }

    [Fact]
    public void LocalKeysAreCreatedOnceAndKeptInTheDatabase()
    {
        TestEnvironment.StartBackgroundWorker();
        var crypto = Injector.Resolve<ICryptoService>();
        byte[] accountKey = null, deviceKey = null;
        crypto.GetAccountPublicKey().Subscribe(k => accountKey = k);
        crypto.GetDevicePublicKey().Subscribe(k => deviceKey = k);
        TestEnvironment.RunFramesUntil(() => accountKey != null && deviceKey != null, 30000);
        Assert.NotEqual(accountKey, deviceKey);
        // The modulus length in bytes times 8 gives the key size: 256 bytes make the expected 2048
        // bits.
        Assert.All(new[] { accountKey, deviceKey }, key => Assert.Equal(2048, Connect.Crypto.Internal.RSAKeyFormatter.FromBytes(key).Modulus.Length * 8));

        RSALocalKeysStored stored = null;
        // Single throws if more than one row exists, so a successful read shows the keys were
        // stored only once.
        Database.Read(db => db.RSALocalKeys.ToList()).Subscribe(keys => stored = new RSALocalKeysStored(keys.Count, keys.Single().AccountPublicKey));
        TestEnvironment.RunFramesUntil(() => stored != null);
        Assert.Equal(1, stored.Count);
        Assert.Equal(accountKey, stored.AccountKey);
    }

    record RSALocalKeysStored(int Count, byte[] AccountKey);

    // each loading query keeps the background chosen for it: a new media background leaves the home one as it was
    [Fact]
    public void ANewMediaBackgroundLeavesTheHomeBackground()
    {
        Directory.CreateDirectory(Storage.PersistentFilePath("Resources"));
        // Returns the home background's bytes, or null when the file does not exist yet.
        byte[] Home() => File.Exists(Connect.Startup.HomeLoadingQueryBackground.FilePath) ? File.ReadAllBytes(Connect.Startup.HomeLoadingQueryBackground.FilePath) : null;
        var home = Home();

        Connect.Startup.MediaLoadingQueryBackground.UpdateFromFile(Path.Combine(AppContext.BaseDirectory, "Resources/DefaultTextures/default_splashscreen.png").ToURL());

        // The home background must be byte-for-byte unchanged, or still absent, after the media
        // background is updated.
        Assert.Equal(home, Home());
    }
}
