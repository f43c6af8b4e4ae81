using System.Reflection;
using Connect.Audio;
using Connect.Configuration;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Logging;
using Connect.LoggingImpl.Loggers;
using Connect.Networking;
using Connect.ThreadSupport;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.Collections;
using UniRx;
using UnityEngine;
using Xunit;

namespace Connect.Tests;

public class FoundationTests
{
    [Fact]
    public void SoundRequestReachesOnSoundPlayed()
    {
        var played = new List<AudioClip>();
        using var subscription = Singletons.OnSoundPlayed.Subscribe(played.Add);
        var clip = new AudioClip();

        Injector.Resolve<IAudioService>().PlaySound(clip);

        Assert.Equal(new[] { clip }, played);
    }

    [Fact]
    public void InjectorGivesOneInstancePerConcreteType()
    {
        var audio = Injector.Resolve<IAudioService>();
        Assert.Same(audio, Injector.Resolve(typeof(IAudioService)));
        Assert.Same(audio, Assert.Single(Injector.ResolveAll<IAudioService>()));
    }

    [Fact]
    public void InjectorJoinsServicesThroughInjectedMembersAndFindsEveryImplementer()
    {
        Context.BuildConfiguration ??= new BuildConfiguration { AppName = "Connect", AppVersion = 1 };

        // [Inject] AppSettings and an [InjectOptional] Android plugin, which a desktop doesn't bind
        var updater = Injector.Resolve<Connect.AutoUpdater.IAutoUpdaterService>();
        Assert.Same(updater, Injector.Resolve<Connect.AutoUpdater.IAutoUpdaterService>());
        var update = Connect.AutoUpdater.UpdateType.Foreground;
        updater.Update.Subscribe(u => update = u);
        Assert.Equal(Connect.AutoUpdater.UpdateType.None, update);

        // [Inject] fields and an [Inject] method: the crypto service answers through its key repository
        TestEnvironment.StartBackgroundWorker();
        byte[] key = null;
        Injector.Resolve<Connect.Crypto.ICryptoService>().GetDevicePublicKey().Subscribe(k => key = k);
        TestEnvironment.RunFramesUntil(() => key != null, 30000);

        Assert.Contains(Injector.ResolveAll<Connect.Common.Interfaces.IAppUpdateListener>(), l => l.GetType().Name == "DatabaseConfiguration");
    }

    [Fact]
    public void ConfigYamlIsReadDefaultedAndWrittenBack()
    {
        var path = Path.Combine(TestEnvironment.DataPath, "yaml-" + Guid.NewGuid().ToString("N") + ".yaml");
        File.WriteAllText(path, "ConnectServer:\n  Port: 5080\nLogLevel: Warning\n");

        var yaml = new YAML(path);
        Assert.Equal(5080, yaml.Get<int>(new[] { "ConnectServer", "Port" }));
        Assert.Equal(LogLevel.Warning, yaml.Get<LogLevel>(new[] { "LogLevel" }));
        Assert.ThrowsAny<Exception>(() => yaml.Get<string>(new[] { "ConnectServer", "URL" }));

        yaml.Set("127.0.0.1", new[] { "ConnectServer", "URL" });
        var reread = new YAML(path);
        Assert.Equal("127.0.0.1", reread.Get<string>(new[] { "ConnectServer", "URL" }));
        Assert.Equal(5080, reread.Get<int>(new[] { "ConnectServer", "Port" }));
    }

    [Fact]
    public void GlobalConfigurationDefaultsAndWritesConfigYaml()
    {
        var cfg = Singleton<GlobalConfiguration>.Instance;
        var server = cfg.ConnectServer;
        Assert.Equal($"{server.Protocol.Get()}://{server.URL.Get()}:{server.Port.Get()}/x", server.MakeURL("x"));

        cfg.SelectedLanguage.Set("German");

        var written = new YAML(Storage.PersistentFilePath("config.yaml"));
        Assert.Equal("German", written.Get<string>(new[] { "SelectedLanguage" }));
        cfg.SelectedLanguage.Set("English");
    }

    class Page : StackedViewModel { }
    class Screen : ViewModel { }

    [Fact]
    public void ViewStackPushesStackedViewModelsAndPopsOnGoBack()
    {
        var stack = new ViewStack("test");
        var screen = new Screen();
        var page = new Page();

        stack.Load(screen);
        stack.Load(page);
        Assert.Same(page, stack.Value);

        page.GoBackCommand.Execute();
        Assert.Same(screen, stack.Value);

        stack.Load(new Screen());
        stack.Clear();
        Assert.Null(stack.Value);
    }

    [Fact]
    public void FormElementsSetAndRefuseValues()
    {
        var dropdown = new FormElementDropdown(new[] { "Low", "High" });
        Assert.True(dropdown.TrySetValue("High"));
        Assert.Equal("High", dropdown.Content.Value);
        Assert.True(dropdown.TrySetValue("0"));
        Assert.Equal(0, dropdown.SelectedOption.Value);
        Assert.False(dropdown.TrySetValue("Ultra"));
        Assert.False(dropdown.TrySetValue("2"));

        // a setting that holds none of its enum's values keeps it until an option is chosen
        if (Connect.Translation.Translator.Provider == null) Connect.TranslationImpl.JsonTranslator.Initialize();
        var setting = new ReactiveProperty<Connect.Persistence.Entities.LoadLevelLoadType>((Connect.Persistence.Entities.LoadLevelLoadType) 99);
        var enumDropdown = FormElementDropdown.FromEnum(setting);
        Assert.Equal("", enumDropdown.Content.Value);
        Assert.Equal(99, (int) setting.Value);
        Assert.True(enumDropdown.TrySetValue("1"));
        Assert.Equal(Connect.Persistence.Entities.LoadLevelLoadType.Active, setting.Value);

        var input = new FormElementInput("", "");
        Assert.True(input.TrySetValue("me@example.org"));
        Assert.Equal("me@example.org", input.Content.Value);

        var checkbox = new FormElementCheckbox(false);
        Assert.True(checkbox.TrySetValue("x"));
        Assert.True(checkbox.IsChecked.Value);

        Assert.False(new FormElementButton().TrySetValue("anything"));
        Assert.False(new FormElementProgressBar(new ReactiveProperty<float>(0.5f)).TrySetValue("1"));
    }

    class RecordingLogger : Connect.Logging.ILogger
    {
        public readonly List<string> Lines = new();
        public void Log(LogLevel logLevel, string message, params object[] args) => Lines.Add($"{logLevel} {message}");
    }

    [Fact]
    public void LogLevelsFilterAndFileLoggerWritesItsFile()
    {
        var recorder = new RecordingLogger();
        var (loggers, minimum) = (Log.Loggers, Log.MinimumLogLevel);
        try
        {
            Log.Loggers = new Connect.Logging.ILogger[] { recorder, Singleton<FileLogger>.Instance };
            Log.MinimumLogLevel = LogLevel.Warning;
            Log.Information("hidden");
            Log.Warning("shown {x}", 42);
        }
        finally
        {
            (Log.Loggers, Log.MinimumLogLevel) = (loggers, minimum);
        }

        Assert.Equal(new[] { "Warning shown {x}" }, recorder.Lines);
        var fileLogger = Singleton<FileLogger>.Instance;
        string text = null;
        fileLogger.PauseLoggingAndExecute(() => text = File.ReadAllText(fileLogger.LogFilePath));
        Assert.Contains("[Warning] shown 42", text);
        Assert.DoesNotContain("hidden", text);

        // two more starts within one minute write to one file: the first one's lines stay whole before the second one's
        string[] lines = null;
        fileLogger.PauseLoggingAndExecute(() =>
        {
            TestEnvironment.WaitUntil(() => DateTime.Now.Second < 59);
            FileLogger Run(string line)
            {
                var run = (FileLogger)Activator.CreateInstance(typeof(FileLogger), true);
                run.Log(LogLevel.Information, line);
                ((StreamWriter)typeof(FileLogger).GetField("logWriter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run)).Close();
                return run;
            }
            Run("the first run's line, longer than the second's");
            lines = File.ReadAllLines(Run("the second run").LogFilePath);
        });
        Assert.Equal(new[] { "[Information] the first run's line, longer than the second's", "[Information] the second run" }, lines[^2..]);
    }
}
