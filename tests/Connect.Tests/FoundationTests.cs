/*
 * Checks the foundation layers the rest of the app builds on: dependency injection, YAML
 * configuration, view stacks, form elements, logging, commands, and the reactive collections and
 * operators. Most tests drive synchronous subjects and assert straight after each step. Those that
 * depend on the background worker or on delivery in a later frame run frames until a condition
 * holds. Global state a test changes, such as the log settings and the selected language, is set
 * back before it ends.
 */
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
using Connect.Utilities.ExtensionMethods.Reactive;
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
        // Disposing the subscription at the end keeps later sounds out of this list.
        using var subscription = Singletons.OnSoundPlayed.Subscribe(played.Add);
        var clip = new AudioClip();

        // The equality right after shows that playing the clip raises OnSoundPlayed synchronously
        // and exactly once.
        Injector.Resolve<IAudioService>().PlaySound(clip);

        Assert.Equal(new[] { clip }, played);
    }

    [Fact]
    public void InjectorGivesOneInstancePerConcreteType()
    {
        // Resolving by generic type, by Type object and through ResolveAll all yield the same
        // object, and ResolveAll finds only that one implementer.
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
        // Foreground is only a starting value. The subscription replaces it at once with None, so
        // Update hands each new subscriber its current value on subscribe.
        var update = Connect.AutoUpdater.UpdateType.Foreground;
        updater.Update.Subscribe(u => update = u);
        Assert.Equal(Connect.AutoUpdater.UpdateType.None, update);

        // [Inject] fields and an [Inject] method: the crypto service answers through its key repository
        TestEnvironment.StartBackgroundWorker();
        // The key arrives through the background worker, so frames run until it is set, with the
        // limit raised to 30000.
        byte[] key = null;
        Injector.Resolve<Connect.Crypto.ICryptoService>().GetDevicePublicKey().Subscribe(k => key = k);
        TestEnvironment.RunFramesUntil(() => key != null, 30000);

        // Among all IAppUpdateListener implementers there is one whose type is named
        // DatabaseConfiguration; it is matched by name only.
        Assert.Contains(Injector.ResolveAll<Connect.Common.Interfaces.IAppUpdateListener>(), l => l.GetType().Name == "DatabaseConfiguration");
    }

    [Fact]
    public void ConfigYamlIsReadDefaultedAndWrittenBack()
    {
        // A unique file name keeps values from earlier runs out of the test.
        var path = Path.Combine(TestEnvironment.DataPath, "yaml-" + Guid.NewGuid().ToString("N") + ".yaml");
        File.WriteAllText(path, "ConnectServer:\n  Port: 5080\nLogLevel: Warning\n");

        var yaml = new YAML(path);
        // Get walks the key path through nested mappings, so ConnectServer then Port gives 5080. A
        // scalar also converts to an enum by its name, as Warning does.
        Assert.Equal(5080, yaml.Get<int>(new[] { "ConnectServer", "Port" }));
        Assert.Equal(LogLevel.Warning, yaml.Get<LogLevel>(new[] { "LogLevel" }));
        // A path with no value throws rather than returning a default.
        Assert.ThrowsAny<Exception>(() => yaml.Get<string>(new[] { "ConnectServer", "URL" }));

        // Set adds the missing key and writes the file. A new YAML read of the same path then sees
        // URL, and Port is still kept.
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

        // Setting a value writes config.yaml in persistent storage right away, so the fresh YAML
        // read below already sees "German".
        cfg.SelectedLanguage.Set("German");

        var written = new YAML(Storage.PersistentFilePath("config.yaml"));
        Assert.Equal("German", written.Get<string>(new[] { "SelectedLanguage" }));
        // Set back to English because the configuration singleton and its file are shared with the
        // other tests.
        cfg.SelectedLanguage.Set("English");
    }

    /// <summary>
    /// Minimal view models for the stack test: Page is a stacked view model, and Screen is a plain
    /// one.
    /// </summary>
    class Page : StackedViewModel { }
    class Screen : ViewModel { }

    [Fact]
    public void ViewStackPushesStackedViewModelsAndPopsOnGoBack()
    {
        var stack = new ViewStack("test");
        var screen = new Screen();
        var page = new Page();

        // The stacked page is pushed on top of the screen, so Value shows the page. Its
        // GoBackCommand then pops it and the screen returns.
        stack.Load(screen);
        stack.Load(page);
        Assert.Same(page, stack.Value);

        page.GoBackCommand.Execute();
        Assert.Same(screen, stack.Value);

        stack.Load(new Screen());
        // Clear leaves no view model at all, whatever was loaded before.
        stack.Clear();
        Assert.Null(stack.Value);
    }

    [Fact]
    public void FormElementsSetAndRefuseValues()
    {
        // TrySetValue takes either an option's text or its index as a string. With two options,
        // "2" is out of range and refused, just like unknown text.
        var dropdown = new FormElementDropdown(new[] { "Low", "High" });
        Assert.True(dropdown.TrySetValue("High"));
        Assert.Equal("High", dropdown.Content.Value);
        Assert.True(dropdown.TrySetValue("0"));
        Assert.Equal(0, dropdown.SelectedOption.Value);
        Assert.False(dropdown.TrySetValue("Ultra"));
        Assert.False(dropdown.TrySetValue("2"));

        // a setting that holds none of its enum's values keeps it until an option is chosen
        if (Connect.Translation.Translator.Provider == null) Connect.TranslationImpl.JsonTranslator.Initialize();
        // TrySetValue("1") writes the enum value of option 1, Active, back into the bound
        // property, which until then keeps the 99.
        var setting = new ReactiveProperty<Connect.Persistence.Entities.LoadLevelLoadType>((Connect.Persistence.Entities.LoadLevelLoadType) 99);
        var enumDropdown = FormElementDropdown.FromEnum(setting);
        Assert.Equal("", enumDropdown.Content.Value);
        Assert.Equal(99, (int) setting.Value);
        Assert.True(enumDropdown.TrySetValue("1"));
        Assert.Equal(Connect.Persistence.Entities.LoadLevelLoadType.Active, setting.Value);

        // The input keeps the given text as its content.
        var input = new FormElementInput("", "");
        Assert.True(input.TrySetValue("me@example.org"));
        Assert.Equal("me@example.org", input.Content.Value);

        // The checkbox takes "x" and becomes checked.
        var checkbox = new FormElementCheckbox(false);
        Assert.True(checkbox.TrySetValue("x"));
        Assert.True(checkbox.IsChecked.Value);

        // Neither a button nor a progress bar takes a value, so both refuse.
        Assert.False(new FormElementButton().TrySetValue("anything"));
        Assert.False(new FormElementProgressBar(new ReactiveProperty<float>(0.5f)).TrySetValue("1"));
    }

    /// <summary>
    /// Stores the level and the raw message template only, without formatting args, so assertions
    /// see "{x}" as written.
    /// </summary>
    class RecordingLogger : Connect.Logging.ILogger
    {
        public readonly List<string> Lines = new();
        public void Log(LogLevel logLevel, string message, params object[] args) => Lines.Add($"{logLevel} {message}");
    }

    [Fact]
    public void LogLevelsFilterAndFileLoggerWritesItsFile()
    {
        var recorder = new RecordingLogger();
        // Both global log settings are saved here and restored in finally, so the rest of the
        // suite logs as before even if a call throws.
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

        // The recorder got only the Warning, with its raw template. The file logger wrote the
        // formatted "[Warning] shown 42" and nothing for the Information call.
        Assert.Equal(new[] { "Warning shown {x}" }, recorder.Lines);
        var fileLogger = Singleton<FileLogger>.Instance;
        string text = null;
        // The log file is read only while logging is paused.
        fileLogger.PauseLoggingAndExecute(() => text = File.ReadAllText(fileLogger.LogFilePath));
        Assert.Contains("[Warning] shown 42", text);
        Assert.DoesNotContain("hidden", text);

        // two more starts within one minute write to one file: the first one's lines stay whole before the second one's
        string[] lines = null;
        fileLogger.PauseLoggingAndExecute(() =>
        {
            // Waiting until the clock is outside second 59 keeps both runs inside the same minute.
            TestEnvironment.WaitUntil(() => DateTime.Now.Second < 59);
            FileLogger Run(string line)
            {
                // Each run is a new FileLogger made through its non-public constructor. Closing
                // its private logWriter by reflection flushes it and frees the file before the
                // next run opens it.
                var run = (FileLogger)Activator.CreateInstance(typeof(FileLogger), true);
                run.Log(LogLevel.Information, line);
                ((StreamWriter)typeof(FileLogger).GetField("logWriter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run)).Close();
                return run;
            }
            Run("the first run's line, longer than the second's");
            lines = File.ReadAllLines(Run("the second run").LogFilePath);
        });
        // The first line is longer than the second. If the second run wrote from the start of the
        // file, part of the first line would be left after it, so the last two lines must be both
        // lines whole and in order.
        Assert.Equal(new[] { "[Information] the first run's line, longer than the second's", "[Information] the second run" }, lines[^2..]);
    }

    /// <summary>
    /// Collects whatever the source emits during Subscribe, so for a synchronous source the list is
    /// complete when it is returned.
    /// </summary>
    static List<T> Values<T>(IObservable<T> source)
    {
        var values = new List<T>();
        source.Subscribe(values.Add);
        return values;
    }

    [Fact]
    public void AnAsyncCommandIsEnabledAgainWhenItsWorkEndsWithoutAValueOrFails()
    {
        var work = new Subject<Unit>();
        // The factory reads the work variable at each Execute, so assigning a new subject below
        // gives the second run fresh work.
        var command = Command.Create(() => work);
        // Execute returns true when it starts the work, and CanExecute stays false until that work
        // ends. Completing without any value is enough to enable the command again.
        Assert.True(command.Execute());
        Assert.False(command.CanExecute.Value);
        work.OnCompleted();
        Assert.True(command.CanExecute.Value);

        work = new Subject<Unit>();
        command.Execute();
        // An error ends the work too and re-enables the command.
        work.OnError(new TimeoutException());
        Assert.True(command.CanExecute.Value);
    }

    [Fact]
    public void AFilteredSortedCollectionTakesItemsWithoutAFilterOrOrderAndReorders()
    {
        using (var plain = new SuperDuperReactiveCollection<int>())
        {
            // With no filter or order, items keep their insertion order: 2, then 1.
            plain.Add(2);
            plain.Add(1);
            Assert.Equal(new[] { 2, 1 }, plain);
        }

        var positive = new ReactiveProperty<Predicate<int>>(x => x > 0);
        var filtered = new SuperDuperReactiveCollection<int>(positive);
        // The predicate drops -1, leaving 3 and 1 in insertion order.
        foreach (var x in new[] { 3, -1, 1 }) filtered.Add(x);
        Assert.Equal(new[] { 3, 1 }, filtered);

        var order = new ReactiveProperty<Comparison<int>>((a, b) => a.CompareTo(b));
        var sorted = new SuperDuperReactiveCollection<int>(positive, order);
        foreach (var x in new[] { 1, 2, 3 }) sorted.Add(x);
        // Replacing the comparison reorders the items already held, turning 1, 2, 3 into 3, 2, 1.
        order.Value = (a, b) => b.CompareTo(a);
        Assert.Equal(new[] { 3, 2, 1 }, sorted);
    }

    [Fact]
    public void ReactiveHelpersPassOnEndsAndErrorsAndStartAfreshForEachSubscriber()
    {
        var source = new Subject<Unit>();
        var continued = false;
        // The subscription is disposed before the source completes, so the continuation factory
        // never runs.
        source.ContinueWith(() => { continued = true; return Observable.Return(1); }).Subscribe(_ => { }).Dispose();
        source.OnCompleted();
        Assert.False(continued);
        var failing = new Subject<Unit>();
        Exception failed = null;
        // An error from the source reaches the subscriber's error handler with its original type.
        failing.ContinueWith(() => Observable.Return(1)).Subscribe(_ => { }, e => failed = e);
        failing.OnError(new TimeoutException());
        Assert.IsType<TimeoutException>(failed);

        var completed = false;
        // With 1, 2, 3 the test fails at 2, and the sequence completes there.
        new[] { 1, 2, 3 }.ToObservable().TakeWhileInclusive(x => x < 2).Subscribe(_ => { }, () => completed = true);
        Assert.True(completed);

        // Count emits a running count starting at 0, so two items give 0, 1, 2. Running Values
        // twice gives the same list, so each subscriber's count starts again at 0.
        var counts = new[] { 'a', 'b' }.ToObservable().Count();
        Assert.Equal(new[] { 0, 1, 2 }, Values(counts));
        Assert.Equal(new[] { 0, 1, 2 }, Values(counts));
        // Only a key equal to the one before is dropped, so 1, 2, 1 passes whole, again for each
        // new subscriber.
        var keys = new[] { 1, 2, 1 }.ToObservable().DistinctUntilChangedBy(x => x);
        Assert.Equal(new[] { 1, 2, 1 }, Values(keys));
        Assert.Equal(new[] { 1, 2, 1 }, Values(keys));
    }

    [Fact]
    public void CollectionViewsFollowAReplacedItemAndAClear()
    {
        var list = new ReactiveCollection<string> { "a", "b" };
        // Both views are taken before the changes and follow them, so replacing index 1 updates
        // both the array and the last value.
        var array = list.AsReactiveArray();
        var last = list.ObserveLast();

        list[1] = "c";
        Assert.Equal(new[] { "a", "c" }, array.Value);
        Assert.Equal("c", last.Value);

        list.Clear();
        Assert.Empty(array.Value);
        Assert.Null(last.Value);
    }

    [Fact]
    public void BufferedValuesReachTheSubscriberWhole()
    {
        var numbers = new Subject<int>();
        var words = new Subject<string>();
        (List<int> Numbers, List<string> Words) got = default;
        // Even with a zero window, the combined lists arrive only once frames run. Each source's
        // values come as one list.
        using var subscription = ObservableUtils.CombineBuffered(TimeSpan.Zero, numbers, words, (n, w) => (n, w)).Subscribe(x => got = x);

        numbers.OnNext(1);
        words.OnNext("one");
        TestEnvironment.RunFramesUntil(() => got.Numbers != null);
        Assert.Equal(new[] { 1 }, got.Numbers);
        Assert.Equal(new[] { "one" }, got.Words);
    }

    [Fact]
    public void AFailedCacheEntryFailsItsSubscriberAndIsEvaluatedAgain()
    {
        var cache = new ReactiveCache<int, string>();
        Exception failed = null;
        // The factory's observable fails, and the failure reaches this subscriber as a
        // TimeoutException.
        cache.Lookup(1, () => Observable.Throw<string>(new TimeoutException())).Subscribe(_ => { }, e => failed = e);
        Assert.IsType<TimeoutException>(failed);

        // The same key is looked up again with a new factory, whose value comes back at once; the
        // failure was not kept for the key.
        Assert.Equal(new[] { "again" }, Values(cache.Lookup(1, () => Observable.Return("again"))));
    }
}
