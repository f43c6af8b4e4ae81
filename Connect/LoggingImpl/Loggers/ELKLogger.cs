/*
 * Turns each log call into a JSON event and posts it over HTTP to an ElasticSearch host whose
 * address and port come from GlobalConfiguration. Log adds fields to the caller's property
 * dictionary, builds a LogEvent, serializes it through PropertySerializer and pushes the bytes
 * into a subject. The pipeline wired in the constructor turns each payload into an HTTP request. A
 * WWWErrorException from a request sets the shared disabled flag through DisableLogger, after
 * which Log returns at once.
 */
using System.Linq;
using Connect.Logging;
using Connect.Networking;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UniRx;
using Connect.UnityBridge;
using Connect.Configuration;

namespace Connect.LoggingImpl.Loggers
{
	/// <summary>
	/// This logger sends JSON-formatted messages to <see cref="GlobalConfiguration.ElasticSearch"/>.URL:<see cref="GlobalConfiguration.ElasticSearch"/>.Port
	/// To enable ELK logging you need to add rules along the lines of this to your GlobalConfiguration.json:
	/// "LoggingMinimumLevels": {
    ///     "*": {
    ///       "ELK": "Warning"
	/// </summary>
	public class ELKLogger : Singleton<ELKLogger>, ILogger
	{
        protected ELKLogger()
        {
            // The index name is fixed when the singleton is built, so a session that runs past
            // midnight keeps posting to the earlier day's index.
            var index = $"logstash-{DateTime.Today:yyyy.MM.dd}";
		    // Subscribe is what attaches this pipeline to the subject; without it, values passed
		    // to OnNext would reach no request.
		    serializedLogMessages
                .Then(payload => HttpRequest
                    .Create(
                        $"http://{GlobalConfiguration.Instance.ElasticSearch.URL}:{GlobalConfiguration.Instance.ElasticSearch.Port}/{index}/logevent/", payload)
                    .CatchIgnore((WWWErrorException ex) =>
                    {
                        DisableLogger(ex);
                    }))
                .Subscribe();
        }
	
		// Format sent to logstash
		class LogEvent
		{
			[JsonProperty(PropertyName = "@timestamp")]
			public DateTimeOffset Timestamp { get; set; }
			[JsonProperty(PropertyName = "level")]
			public string Level { get; set; }
			[JsonProperty(PropertyName = "message")]
			public string Message { get; set; }
			[JsonProperty(PropertyName = "messageTemplate")]
			public string MessageTemplate { get; set; }
			[JsonProperty(PropertyName = "fields")]
			public Dictionary<string, object> Properties { get; set; }
		}

		private int numEvent;
		private bool disabled = false;

        public void Log(LogLevel logLevel, string message, params object[] args)
        {
            Log(logLevel, message, PropertySerializer.AssignArgs(message, args));
		}

        private readonly Subject<byte[]> serializedLogMessages = new Subject<byte[]>();

		public void Log(LogLevel logLevel, string message, Dictionary<string, object> properties)
		{
            if (disabled)
            {
                return;
            }

            // The caller's dictionary is changed in place, and Add throws if it already holds any
            // of these four keys.
            properties.Add("Application", "Client");
            properties.Add("DeviceID", Device.Identifier);
            // Types are skipped while their namespace starts with Connect.Logging, which also
            // matches Connect.LoggingImpl, so this logger's own frames are passed over; a type
            // with no namespace counts as the source.
            properties.Add("SourceContext", new StackTrace(false).GetFrames().Select(f => f.GetMethod().DeclaringType).FirstOrDefault(t => t?.Namespace?.StartsWith("Connect.Logging") != true)?.FullName);
            // Counts events per logger from "1" upward; calls made while disabled return earlier
            // and are not counted.
            properties.Add("#Event", (++numEvent).ToString());
            var log = new LogEvent
            {
                Timestamp = DateTimeOffset.UtcNow,
                Level = logLevel.ToString(),
                Message =  PropertySerializer.ExpandTemplate(message, properties.Select(x => x.Value).ToArray()),
                MessageTemplate = message,
                Properties = properties.ToDictionary(kv => kv.Key, kv => (object)JsonConvert.SerializeObject(kv.Value))
            };

		    serializedLogMessages.OnNext(SerializeJSON(log));
		}

        private static  byte[] SerializeJSON(LogEvent logEvent)
        {
		    logEvent.Properties = PropertySerializer.SerializeProperties(logEvent.Properties);
            
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(logEvent));
        }
        
        private void DisableLogger(WWWErrorException ex)
        {
            // Only the first failure is reported, and the message is handed to the main thread
            // before UnityLogger writes it.
            if (!disabled)
            {
                disabled = true;
                var logError = $"Disabling ELKLogger due to Exception: {ex.Message}";
                logError += $" {ex.StatusCode} {ex.RawErrorMessage} {ex.Text}";
                UniRx.Observable
                    .ReturnUnit()
                    .ObserveOnMainThread()
                    .Subscribe(_ => { Singleton<UnityLogger>.Instance.Log(LogLevel.Error, logError); });
            }
        }
    }
}
