using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Connect.Configuration;
using Connect.DependencyInjection;
using Connect.Translation;
using Connect.TranslationImpl;
using Connect.UnityBridge;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using UniRx;
using UnityEngine;

namespace Connect.Tests;

/// <summary>
/// This test process is a phone, as the player's mobile mode is: Application.isMobilePlatform is set before anything reads
/// it; the phone stand-in holds the device state below (and Gallery/ pictures); the stand-in server runs in process and the configuration points
/// at it; the scene's providers the phone jobs use are handed to the Injector as the start does.
/// </summary>
static class Mobile
{
    public static ServerUnderTest Server;

    public const string AnnasNumber = "+4917011111111";

    /// <summary>
    /// Runs when the test assembly loads, before any test or static constructor can read the
    /// platform flag, the device file or the server configuration.
    /// </summary>
    [ModuleInitializer]
    internal static void Initialize()
    {
        // Set before everything else, so no reader ever sees the flag false.
        Application.isMobilePlatform = true;
        TestEnvironment.Initialize();
        // The phone tests depend on this number: they expect Germany, the prefix +49 and the field
        // text 17012345678, and the activation code is issued for it.
        File.WriteAllText(Path.Combine(TestEnvironment.DataPath, "device.json"), JsonSerializer.Serialize(new
        {
            PhoneNumber = "+4917012345678",
            Locale = "English",
            Contacts = new object[]
            {
                new { Id = 1, Name = "Anna Berg", PhoneNumbers = new[] { AnnasNumber }, Photo = "anna.png" },
                new { Id = 2, Name = "Ben Kurz", PhoneNumbers = new[] { "+4917022222222" } }
            },
            Sms = new[] { new { Partner = AnnasNumber, Messages = new[] { new { Body = "Are you coming tonight?", Date = new DateTime(2024, 5, 1, 18, 0, 0, DateTimeKind.Utc), Read = true } } } },
            Messengers = new
            {
                FACEBOOK = new
                {
                    Users = new[] { new { Id = "1001", Name = "Carla Diaz", Image = "https://example.org/carla.jpg" } },
                    Conversations = new[] { new { Id = "t1", Users = new[] { "1001" }, Messages = new[] { new { Sender = "1001", Body = "Hi there", Date = new DateTime(2024, 5, 2, 9, 0, 0, DateTimeKind.Utc), Unread = true } } } }
                }
            }
        }));
        File.WriteAllBytes(Path.Combine(TestEnvironment.DataPath, "anna.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
        // Holidays gets two pictures and Pets gets one. The gallery test asserts exactly these
        // counts per album.
        foreach (var picture in new[] { "Gallery/Holidays/beach.png", "Gallery/Holidays/sea.png", "Gallery/Pets/cat.png" })
        {
            // CreateDirectory does nothing if the album folder already exists, so a rerun in the
            // same data path does not fail.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(TestEnvironment.DataPath, picture)));
            File.WriteAllBytes(Path.Combine(TestEnvironment.DataPath, picture), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
        }

        // The server is started before its Port is copied into the configuration. The client then
        // reaches it over plain http and ws on loopback.
        Server = new ServerUnderTest();
        var server = Singleton<GlobalConfiguration>.Instance.ConnectServer;
        server.Protocol.Set("http");
        server.URL.Set("127.0.0.1");
        server.Port.Set(Server.Port.ToString());
        server.WebsocketProtocol.Set("ws");
        // an older phone build than the server offers (static/Connect.apk_version), so the auto-updater has an update
        Context.BuildConfiguration = new BuildConfiguration { AppName = "Connect", AppVersion = 0, GitBranch = "master" };
        Translator.Provider = new JsonTranslator();
        TestEnvironment.StartBackgroundWorker();

        // the player's stand-ins of the scene's providers, as it hands them to the start
        foreach (var type in Assembly.Load("Player").GetTypes().Where(t => t.GetInterfaces().Any(IsProvider)))
        {
            // Non-public constructors are allowed. One instance is registered under every provider
            // interface the type has, so all of those contracts share it.
            var provider = Activator.CreateInstance(type, true);
            foreach (var contract in type.GetInterfaces().Where(IsProvider))
                typeof(Injector).GetMethod("RegisterInstance").MakeGenericMethod(contract).Invoke(null, new[] { provider });
        }
    }

    /// <summary>
    /// A provider contract is any interface in the same namespace as IFocusObjectProvider.
    /// </summary>
    static bool IsProvider(Type contract) => contract.Namespace == typeof(IFocusObjectProvider).Namespace;

    /// <summary>What the phone was asked to do since the given count of records.</summary>
    public static List<string> RecordsSince(int count)
    {
        // The copy is taken under the lock on Records, so it does not change while the caller
        // reads it. A count past the end gives an empty list.
        lock (AndroidDevice.Phone.Records) return AndroidDevice.Phone.Records.Skip(count).ToList();
    }

    /// <summary>
    /// Read this before an action and pass it to RecordsSince to see only what that action
    /// recorded.
    /// </summary>
    public static int RecordCount { get { lock (AndroidDevice.Phone.Records) return AndroidDevice.Phone.Records.Count; } }
}
