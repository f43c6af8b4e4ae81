// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): it answers only what
// the client calls. Plain http/ws on one port, state in memory for the lifetime of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ConnectServer
{
    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>Starts the server on DefaultUrl, or on the URL given with --urls, and runs until Ctrl+C.</summary>
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            var url = i >= 0 && i + 1 < args.Length ? args[i + 1] : DefaultUrl;
            var app = ConnectServerHost.Start(url);
            Console.WriteLine("Connect server stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }

    public static class ConnectServerHost
    {
        /// <summary>Builds and starts the server on url (e.g. http://127.0.0.1:0 picks a free port; app.Urls then holds it).
        /// What the server would e-mail or text, and what it is told, is printed on console (default Console.Out).</summary>
        public static WebApplication Start(string url, TextWriter console = null)
        {
            console = TextWriter.Synchronized(console ?? Console.Out);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var state = new ServerState(console);
            builder.Services.AddSingleton(state); // for the tests
            var app = builder.Build();

            var hub = new ActorHub(state);
            app.UseWebSockets();
            app.Use((HttpContext context, Func<Task> next) => context.WebSockets.IsWebSocketRequest && context.Request.Path == "/"
                ? hub.Accept(context)
                : next());

            app.MapGet("/connectivityCheck", () => Results.Ok());
            app.UseStaticFiles(new StaticFileOptions
            {
                RequestPath = "/static",
                FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "static")),
                ServeUnknownFileTypes = true,
                DefaultContentType = "application/octet-stream",
            });
            WebServices.Map(app, state);

            app.Start();
            state.Url = app.Urls.First();
            return app;
        }
    }

    partial class User
    {
        public Guid ID;
        public string EmailAddress, PhoneNumber, FirebaseToken, Locale;
        public DateTime LastModified;
        public bool Activated;
        public byte[] PublicKey;
        public int PublicKeyVersion;

        public string Name => !string.IsNullOrEmpty(Nickname) ? Nickname : !string.IsNullOrEmpty(EmailAddress) ? EmailAddress.Split('@')[0] : PhoneNumber;
    }

    class Session
    {
        public Guid ID;
        public User User;
        public bool Confirmed;
        public string ActivationCode;
        public DateTime ActivationCodeValidUntil;
        public byte[] PendingPublicKey;
    }

    /// <summary>Users, sessions and the cookies issued for them; every cookie stays valid while the process lives.
    /// Callers lock the instance.</summary>
    partial class ServerState
    {
        public const string CookieName = "ConnectSession";

        public readonly TextWriter Console;
        public readonly List<User> Users = new List<User>();
        public readonly Dictionary<Guid, Session> Sessions = new Dictionary<Guid, Session>();
        public TimeSpan ActivationCodeLifetime = TimeSpan.FromMinutes(10);
        readonly Dictionary<string, Session> _cookies = new Dictionary<string, Session>();

        public ServerState(TextWriter console)
        {
            Console = console;
        }

        public string IssueCookie(Session session)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            _cookies[token] = session;
            return $"{CookieName}={token}; path=/";
        }

        public void RevokeCookie(string cookieHeader)
        {
            var token = CookieToken(cookieHeader);
            if (token != null) _cookies.Remove(token);
        }

        /// <summary>The session of a Cookie header, as the web client replays it ("ConnectSession=..; path=/") or as the
        /// WebSocket sends it (also RFC 2965 style, "$Version=1; ConnectSession=..; $Path=/").</summary>
        public Session SessionOf(string cookieHeader)
        {
            var token = CookieToken(cookieHeader);
            return token != null && _cookies.TryGetValue(token, out var session) ? session : null;
        }

        static string CookieToken(string cookieHeader)
        {
            return (cookieHeader ?? "").Split(';', ',')
                .Select(part => part.Trim().Split('=', 2))
                .Where(kv => kv.Length == 2 && kv[0] == CookieName)
                .Select(kv => kv[1].Trim('"'))
                .FirstOrDefault();
        }
    }
}
