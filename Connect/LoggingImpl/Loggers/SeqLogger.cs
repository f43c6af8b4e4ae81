/*
 * Sends each log call as a JSON event to a Seq server's raw events endpoint, with the host and
 * port taken from GlobalConfiguration. Log adds fields to the caller's dictionary and builds a
 * RawEvent. It then serializes the event inside a one-element Events array and pushes the bytes to
 * a subject, which the constructor turned into HTTP requests. On mobile devices, and after any
 * error in the request pipeline, the disabled flag makes Log return at once.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Connect.Logging;
using Connect.Networking;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.UnityBridge;
using Newtonsoft.Json;
using System.Collections.Generic;
using UniRx;
using Connect.Configuration;

namespace Connect.LoggingImpl.Loggers
{
	/// <summary>
	/// This logger sends JSON-formatted messages to <see cref="GlobalConfiguration.Seq"/>.URL:<see cref="GlobalConfiguration.Seq"/>.Port
	/// To enable Seq logging you need to add rules along the lines of this to your GlobalConfiguration.json:
	/// "LoggingMinimumLevels": {
	///     "*": {
	///       "Seq": "Debug"
	/// </summary>
	public class SeqLogger : Singleton<SeqLogger>, ILogger
	{
	    private readonly Subject<byte[]> serializedLogMessages = new Subject<byte[]>();

        public SeqLogger()
        {
            if (Device.IsMobile)
            {
                // Returning here also leaves the subject with no subscriber, so nothing is posted
                // on mobile.
                disabled = true;
                return;
            }
            serializedLogMessages
                .Then(payload => HttpRequest
                    .Create(
                        $"http://{GlobalConfiguration.Instance.Seq.URL}:{GlobalConfiguration.Instance.Seq.Port}/api/events/raw",
                        payload))
                .Subscribe(result => { }, ex => { DisableLogger(ex); });
        }
		// Format sent to Seq
		class RawEvent
		{
			public DateTimeOffset Timestamp { get; set; }
			public string Level { get; set; }
			public string MessageTemplate { get; set; }
			public Dictionary<string, object> Properties { get; set; }
			public string Exception { get; set; }
		}
		
		// A list of RawEvents, can be serialised more easily later
		class RawEvents
		{
			public RawEvent[] Events { get; set; }
		}

		private int numEvent;
		private bool disabled = false;

        public void Log(LogLevel logLevel, string message, params object[] args)
        {
            Log(logLevel, message, PropertySerializer.AssignArgs(message, args));
        }

		public void Log(LogLevel logLevel, string message, Dictionary<string, object> properties)
		{
            if (disabled)
            {
                return;
            }

		    // Properties is the caller's dictionary itself, so the keys added below land in it,
		    // and Add throws if one of them is already present.
		    var logEvent = new RawEvent
			{
				Timestamp = DateTimeOffset.UtcNow,
				Level = logLevel.ToString(),
				MessageTemplate = message,
                Exception = null,
                Properties = properties
            };
            
			logEvent.Properties.Add("Application", "Client");
			// Picks the first stack frame type outside any namespace starting with
			// Connect.Logging, which skips this class as well.
			logEvent.Properties.Add("SourceContext",new StackTrace(false).GetFrames().Select(f => f.GetMethod().DeclaringType).FirstOrDefault(t => t?.Namespace?.StartsWith("Connect.Logging") != true)?.FullName);
			logEvent.Properties.Add("#Event", (++numEvent).ToString());

		    serializedLogMessages.OnNext(SerializeJSON(logEvent));
		}

        /// <summary>
        /// Values whose JSON exceeds the size limit or fails to serialize are swapped for the error
        /// text before the batch is encoded as UTF-8.
        /// </summary>
        private byte[] SerializeJSON(RawEvent rawEvent)
		{
            rawEvent.Properties = PropertySerializer.SerializeProperties(rawEvent.Properties);

		    return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new RawEvents
		    {
		        Events = new[] {rawEvent}
		    }));
		}

        private void DisableLogger(Exception ex)
        {
            var webEx = ex as WWWErrorException;
            if (!disabled)
            {
                disabled = true;
                var logError = $"Disabling SeqLogger due to Exception: {ex.Message}";
                // The status code and server text are only available when the failure is a
                // WWWErrorException.
                if (webEx != null)
                {
                    logError += $" {webEx.StatusCode} {webEx.RawErrorMessage} {webEx.Text}";
                }
                UniRx.Observable
                    .ReturnUnit()
                    .ObserveOnMainThread()
                    .Subscribe(_ => { Singleton<UnityLogger>.Instance.Log(LogLevel.Error, logError); });
            }
        }
    }
}
