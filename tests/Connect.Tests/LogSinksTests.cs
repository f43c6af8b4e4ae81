/*
 * Checks that the Seq and ELK log sinks post a logged event to a loopback HTTP listener and stop
 * sending once the listener refuses a request. Both tests go through LogUntilRefused. Each passes
 * it a callback that points its sink's host and port at the listener and a callback that logs
 * through the sink's singleton. The helper logs three lines: one accepted, one refused, and one
 * after the sink reports it is disabled. Each test then checks the request count and the body of
 * the first request in its sink's own JSON shape.
 */
using System.Text;
using Connect.Configuration;
using Connect.Logging;
using Connect.LoggingImpl.Loggers;
using Connect.Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Connect.Tests;

/// <summary>The Seq and ELK sinks, pointed by config.yaml at a loopback listener that stands in for the log server.</summary>
public class LogSinksTests
{
    /// <summary>Logs a line, then one that the listener refuses, then waits for the sink to say it is disabled and logs
    /// once more: returns the requests the listener saw.</summary>
    static List<(string Method, string Path, byte[] Body, System.Net.WebHeaderCollection Headers)> LogUntilRefused(
        Action<int> pointAt, Action<LogLevel, string, object[]> log, string disabledMessage)
    {
        // The listener's handler closes over this variable, so changing it later changes the reply
        // to every request after that point. It starts at 201 so the first post is accepted.
        var status = 201;
        using var listener = new LoopbackHttpServer(_ => (status, Array.Empty<byte>(), null));
        pointAt(new Uri(listener.Url).Port);
        var disabled = false;
        // The |= keeps the flag true once any Unity log message contains the text. The handler is
        // removed in the finally block because logMessageReceived is a static event and would
        // otherwise outlive the test.
        Application.LogCallback watch = (condition, _, _) => disabled |= condition.Contains(disabledMessage);
        Application.logMessageReceived += watch;
        try
        {
            log(LogLevel.Warning, "Disk {Drive} is full", new object[] { "C:" });
            // Wait for the first request before switching to 500, so that the first post is not
            // the one refused.
            TestEnvironment.RunFramesUntil(() => listener.Requests.Count == 1);
            status = 500;
            log(LogLevel.Error, "refused", new object[0]);
            TestEnvironment.RunFramesUntil(() => disabled);
            // This line is logged after the sink has disabled itself. The 20 frames give time for
            // any such post to reach the listener, so the count of 2 seen by the callers shows it
            // was not sent.
            log(LogLevel.Error, "not sent", new object[0]);
            for (var i = 0; i < 20; i++) FrameLoop.RunFrame();
            // Copies the request list while holding a lock on it, so the caller asserts against a
            // snapshot.
            lock (listener.Requests) return listener.Requests.ToList();
        }
        finally
        {
            Application.logMessageReceived -= watch;
        }
    }

    [Fact]
    public void SeqLoggerPostsRawEventsAndDisablesItselfWhenRefused()
    {
        var seq = Singleton<GlobalConfiguration>.Instance.Seq;
        var requests = LogUntilRefused(port => { seq.URL.Set("127.0.0.1"); seq.Port.Set(port); },
            (level, message, args) => Singleton<SeqLogger>.Instance.Log(level, message, args), "Disabling SeqLogger");

        // The two requests are the accepted warning and the refused error.
        Assert.Equal(2, requests.Count);
        Assert.Equal(("POST", "/api/events/raw"), (requests[0].Method, requests[0].Path));
        // Seq's body wraps events in an "Events" array. The warning is its first entry.
        var e = JObject.Parse(Encoding.UTF8.GetString(requests[0].Body))["Events"][0];
        Assert.Equal("Warning", (string) e["Level"]);
        Assert.Equal("Disk {Drive} is full", (string) e["MessageTemplate"]);
        Assert.Equal("C:", (string) e["Properties"]["Drive"]);
        // "Application" is not among the logged arguments, so the sink adds this property itself.
        Assert.Equal("Client", (string) e["Properties"]["Application"]);
    }

    [Fact]
    public void ElkLoggerPostsLogEventsToTheDaysIndexAndDisablesItselfWhenRefused()
    {
        var elk = Singleton<GlobalConfiguration>.Instance.ElasticSearch;
        var requests = LogUntilRefused(port => { elk.URL.Set("127.0.0.1"); elk.Port.Set(port); },
            (level, message, args) => Singleton<ELKLogger>.Instance.Log(level, message, args), "Disabling ELKLogger");

        Assert.Equal(2, requests.Count);
        // The index name carries the run day's date from DateTime.Today, formatted yyyy.MM.dd.
        Assert.Equal(("POST", $"/logstash-{DateTime.Today:yyyy.MM.dd}/logevent/"), (requests[0].Method, requests[0].Path));
        var e = JObject.Parse(Encoding.UTF8.GetString(requests[0].Body));
        Assert.Equal("Warning", (string) e["level"]);
        Assert.Equal("Disk {Drive} is full", (string) e["messageTemplate"]);
        // Unlike Seq, which keeps C: bare, ELK quotes the argument in the rendered message and in
        // fields.
        Assert.Equal("Disk \"C:\" is full", (string) e["message"]);
        Assert.Equal("\"C:\"", (string) e["fields"]["Drive"]);
    }
}
