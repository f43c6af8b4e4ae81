/*
 * Writes each message to the console with its placeholders filled from the arguments, prefixed by
 * its level in brackets.
 */
using System;
using Connect.Logging;
using Connect.Utilities;
using Connect.UnityBridge;

namespace Connect.LoggingImpl.Loggers
{
	public class UnitTestLogger : Singleton<UnitTestLogger>, ILogger
	{
		public void Log(LogLevel logLevel, string message, params object[] args)
		{
			message = PropertySerializer.ExpandTemplate(message, args);
			Console.WriteLine(  $"[{logLevel}] {message}");
		}
	}
}
