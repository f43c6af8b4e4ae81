// Stand-in of the Unity player (not Unity's code): the program a user starts. It points the engine at a data folder,
// hands the scene's start behaviour its build configuration and providers, calls Awake, runs the frame loop on the
// main thread and reads console-view commands from stdin (see ConsoleView). With --mobile it runs as a phone build on
// the plain stand-in of an Android phone (stubs/Device): Application.isMobilePlatform is true and it is no debug build.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Connect.Startup;
using Connect.UnityBridge;
using UnityEngine;

namespace Connect.Player
{
    static class Program
    {
        const int FrameMilliseconds = 33;

        static int Main(string[] args)
        {
            Application.isMobilePlatform = args.Contains("--mobile");
            var dataDir = Path.GetFullPath(args.FirstOrDefault(a => a != "--mobile") ?? "PlayerData");
            Directory.CreateDirectory(dataDir);
            Application.dataPath = dataDir;
            Application.persistentDataPath = dataDir;
            var config = Path.Combine(dataDir, "config.yaml");
            if (!File.Exists(config))
                File.Copy(Path.Combine(AppContext.BaseDirectory, "config.yaml"), config);
            if (Application.isMobilePlatform && !File.Exists(Path.Combine(dataDir, "device.json"))) // a phone's state to start with
                File.Copy(Path.Combine(AppContext.BaseDirectory, "device.json"), Path.Combine(dataDir, "device.json"));

            var hardwareButtons = new HardwareButtonProvider();
            var focus = new FocusObjectProvider();
            var sprites = new SpritesProvider();
            var startup = new StartupBehaviour
            {
                BuildConfiguration = new BuildConfiguration
                {
                    AppName = "Connect", AppVersion = 1, GitBranch = "master", IsDebugBuild = !Application.isMobilePlatform, IsReleaseBuild = false
                },
                UnityBridgeProviders = new UnityBridgeProviders
                {
                    AudioClipProvider = new AudioClipProvider(),
                    ContactColorsProvider = new ContactColorsProvider(),
                    ContactSpritesProvider = sprites,
                    FirebaseProvider = new FirebaseProvider(),
                    FocusObjectProvider = focus,
                    GameSpritesProvider = sprites,
                    HardwareButtonProvider = hardwareButtons,
                    LoadLevelAssetBundleProvider = new LoadLevelAssetBundleProvider(),
                    MobileKeyboardProvider = new MobileKeyboardProvider(),
                    NativePluginMessageProvider = new NativePluginMessageProvider(),
                    NetworkSpriteProvider = sprites,
                    NotificationCountSpriteProvider = sprites,
                    ProfilePlaceholderProvider = new ProfilePlaceholderProvider()
                }
            };

            FrameLoop.RunFrame(); // this thread is the main thread from here on
            typeof(StartupBehaviour).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(startup, null);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            }) { IsBackground = true, Name = "Console input" }.Start();

            var view = new ConsoleView(hardwareButtons, focus, Console.Out);
            var framesToWait = 0;
            while (!view.QuitRequested)
            {
                FrameLoop.RunFrame();
                if (framesToWait > 0) framesToWait--;
                else if (lines.TryTake(out var line)) framesToWait = view.Execute(line);
                Thread.Sleep(FrameMilliseconds);
            }
            Application.Quit();
            FrameLoop.RunFrame();
            Environment.Exit(0); // as Unity ends its process: the project's foreground threads would keep it alive
            return 0;
        }
    }
}
