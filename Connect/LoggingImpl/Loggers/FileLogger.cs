/*
 * Writes expanded log lines to a per-launch file under persistent storage, flushing after each
 * line, and can release the file while a caller's action runs.
 */
using System.Collections.Generic;
using Connect.Logging;
using System.IO;
using Connect.UnityBridge;
using System;
using Connect.Utilities;

namespace Connect.LoggingImpl.Loggers
{
	public class FileLogger : Singleton<FileLogger>, ILogger
	{
		public string LogFilePath { get; private set; }
		protected FileLogger()
		{
			// Named by local time to the minute and opened in append mode, so two starts within
			// the same minute share one file.
			LogFilePath = Storage.PersistentFilePath($"Logs/{DateTime.Now:yy-MM-dd-HH-mm}.log");
			
		logWriter = new StreamWriter(File.Open(LogFilePath, FileMode.Append));
		}
		
		StreamWriter logWriter;
		
		bool paused = false;
		List<string> pausedBuffer = new List<string>();
		
		public void Log(LogLevel logLevel, string message, params object[] args)
		{
            message = PropertySerializer.ExpandTemplate(message, args);

		if (paused) {
				pausedBuffer.Add($"[{logLevel}] {message}");
				return;
			}

			logWriter.WriteLine($"[{logLevel}] {message}");
			logWriter.Flush();
		}

		/// <summary>
		/// Lines logged while paused are kept in order and written after the file is reopened.
		/// </summary>
		public void PauseLoggingAndExecute(Action action) {
			paused = true;
			
			logWriter.Close();
			
			action();

			logWriter = new StreamWriter(File.Open(LogFilePath, FileMode.Append, FileAccess.Write));
			
			foreach (var item in pausedBuffer) {
				logWriter.WriteLine(item);
			}
			
			logWriter.Flush();
			
			pausedBuffer.Clear();
			
			paused = false;
		}
	}
}
