using System.Diagnostics;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Connect.Tests;

/// <summary>The stand-in Connect server, in this process on a free loopback port, with its console captured.</summary>
sealed class ServerUnderTest : IDisposable
{
    readonly StringBuilder console = new();
    readonly WebApplication app;
    public readonly int Port;

    public ServerUnderTest()
    {
        // Port 0 lets the system choose a free port, and the real port is read back from Urls. The
        // writer is synchronized because the server may write from several threads.
        app = ConnectServer.ConnectServerHost.Start("http://127.0.0.1:0", TextWriter.Synchronized(new StringWriter(console)));
        Port = new Uri(app.Urls.First()).Port;
    }

    public string Console { get { lock (console) return console.ToString(); } }

    /// <summary>The activation code the server would have e-mailed to the address.</summary>
    public string ActivationCodeFor(string address)
    {
        string code = null;
        // LastOrDefault picks the newest code printed for the address.
        TestEnvironment.WaitUntil(() => (code = Console.Split('\n').LastOrDefault(l => l.StartsWith("Activation code for " + address + ":"))) != null);
        return code.Split(':')[1].Trim().Split(' ')[0];
    }

    /// <summary>How long the activation codes handed out from now on stay valid (a negative time: expired ones).</summary>
    public TimeSpan ActivationCodeLifetime
    {
        set { var state = app.Services.GetRequiredService<ConnectServer.ServerState>(); lock (state) state.ActivationCodeLifetime = value; }
    }

    /// <summary>Whether the user's socket is connected, by what the server printed.</summary>
    public bool IsOnline(Guid user)
    {
        var lines = Console.Split('\n').Where(l => l.StartsWith($"User {user} (")).ToList();
        // A line ending in " disconnected" does not end in " connected", because the character
        // before "connected" is 's', not a space. So the two counts stay apart.
        return lines.Count(l => l.EndsWith(" connected")) > lines.Count(l => l.EndsWith(" disconnected"));
    }

    public void Dispose() => app.StopAsync().Wait();
}

/// <summary>The player stand-in as a user runs it, on a data folder that points it at the server, driven through its console view.</summary>
sealed class PlayerUnderTest : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new();

    /// <param name="home">the user's home folder (its Pictures and Downloads hold the media gallery's albums), if not the real one</param>
    public PlayerUnderTest(string dataDir, int serverPort, string extraConfig = "", string home = null)
    {
        Directory.CreateDirectory(dataDir);
        var config = Path.Combine(dataDir, "config.yaml");
        // An existing config is kept, so a restart on the same folder ignores serverPort and
        // extraConfig.
        if (!File.Exists(config))
            File.WriteAllText(config, $"ConnectServer:\n  Protocol: http\n  URL: 127.0.0.1\n  Port: \"{serverPort}\"\n  WebsocketProtocol: ws\n{extraConfig}");
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Player.dll")}\" \"{dataDir}\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        if (home != null) (start.Environment["HOME"], start.Environment["XDG_PICTURES_DIR"]) = (home, Path.Combine(home, "Pictures"));
        process = Process.Start(start);
        // Both streams raise events on their own threads, hence the lock. Null data marks the end
        // of a stream.
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public void Send(string line) => process.StandardInput.WriteLine(line);

    /// <summary>Lists the view stacks until the listing of one stack satisfies the condition; returns that listing.</summary>
    public string WaitForStack(string stack, Func<string, bool> condition, int timeoutMs = 60000)
    {
        string listing = null;
        TestEnvironment.WaitUntil(() =>
        {
            // A new mark for each attempt keeps an earlier listing from being taken for this one.
            var mark = "> list #" + Guid.NewGuid().ToString("N");
            Send("list #" + mark);
            // A listing counts as complete once "[Sticker3d]" appears after the mark.
            TestEnvironment.WaitUntil(() => Output.Contains("[Sticker3d]", StringComparison.Ordinal) && Output.LastIndexOf(mark, StringComparison.Ordinal) >= 0
                && Output.IndexOf("[Sticker3d]", Output.LastIndexOf(mark, StringComparison.Ordinal), StringComparison.Ordinal) >= 0, 10000);
            var text = Output.Substring(Output.LastIndexOf(mark, StringComparison.Ordinal));
            var start = text.IndexOf("[" + stack + "]", StringComparison.Ordinal);
            var end = text.IndexOf("\n[", start + 1, StringComparison.Ordinal);
            // A stack that is missing gives an empty listing. A section ends at the next line that
            // starts with "[", or at the end of the text.
            listing = start < 0 ? "" : text.Substring(start, (end < 0 ? text.Length : end) - start);
            return condition(listing);
        }, timeoutMs, 500);
        return listing;
    }

    /// <summary>Ends the player with the console's quit line; returns its exit code.</summary>
    public int Quit()
    {
        Send("quit");
        Assert.True(process.WaitForExit(20000), "the player did not end");
        return process.ExitCode;
    }

    public void Dispose()
    {
        // Dispose quits politely, then kills the whole process tree after 10 s. Errors are
        // ignored, because the player may already have ended.
        try
        {
            Send("quit");
            if (!process.WaitForExit(10000)) process.Kill(true);
        }
        catch (Exception) { }
        process.Dispose();
    }
}
