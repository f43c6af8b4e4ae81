/*
 * Defines two chat message contents for log files: one holding the ID of an uploaded log file, and
 * one asking the chat partner to send theirs. The request's builder binds a command to
 * SendLogFile. When that command runs, it scans the active conversation, queues the logger's file
 * for upload while logging is paused, and sends a log file payload with the new file ID through
 * the conversation's special payload command.
 */
using System;
using Connect.Files;
using Connect.GUISupport;
using Connect.LoggingImpl.Loggers;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Models;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Utilities;
using Connect.Utilities.Assertions;
using ModestTree;
using UniRx;
using Zenject;
using Message = Connect.MessengerNetwork.Models.Message;

namespace Connect.MessengerNetwork.Connect.MessageContents
{
	/// <summary>
	/// This MessageContent contains a logfile. The user has sent to fix a problem.
	/// </summary>
	public class MessageContentLogFile : IMessageContent
	{
		public Guid FileID { get; set; }

		public string GetDescription()
		{
			return Translation.Translator.tr("R.MsgContentLogfileSent");
		}
	}

	/// <summary>
	/// This MessageContent contains a logfile request. The user request the other person to send a logfile to fix a problem.
	/// </summary>
	public class MessageContentLogFileRequest : IMessageContent
	{
		public string GetDescription()
		{
			return Translation.Translator.tr("R.MsgContentLogfileRequest");
		}

		public ReactiveCommand SendLogFileCommand { get; }


		public MessageContentLogFileRequest(ReactiveCommand sendLogFileCommand)
		{
			SendLogFileCommand = sendLogFileCommand;
		}

		internal class Builder
		{
			[Inject] private IMessengerNetworkService MessengerNetworkService = null;
			[Inject] private IFileService FileService = null;

			public MessageContentLogFileRequest Build()
			{
				// Each built request gets its own command, bound to this builder's SendLogFile and
				// injected services.
				return new MessageContentLogFileRequest(Command.CreateSingleUse(SendLogFile));
			}

			void SendLogFile()
			{
				var conversation = MessengerNetworkService.ActiveConversation.Value;
				Assert.That(conversation != null);

				// Walks from the newest message back. Reaching a request first means no log file
				// has been sent since it, so sending goes on. Reaching a log file first ends
				// without sending. If neither is found, a file is sent.
				foreach(Message message in conversation.Messages.Reversed())
				{
					if(message.Content is MessageContentLogFileRequest)
						break;

					if(message.Content is MessageContentLogFile)
						return;
				}

				Guid fileId = default(Guid);

				// fileId is assigned only inside the delegate and read right after, so
				// PauseLoggingAndExecute must run the delegate before returning, or the payload
				// carries the empty Guid.
				Singleton<FileLogger>.Instance.PauseLoggingAndExecute(delegate {
					fileId = FileService.AddFileToUpload(Singleton<FileLogger>.Instance.LogFilePath.ToURL());
				});

				// Create the message.
				var messagePayloadLog = new ChatMessagePayloadLogFile();
				messagePayloadLog.FileId = fileId.ToUUID();

				// Send the message.
				conversation.SendSpecialPayloadCommand.Execute(messagePayloadLog);
			}
		}
	}
}
