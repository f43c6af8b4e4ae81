/*
 * Moves actor messages between this process and the server over a websocket. Incoming frames are
 * parsed as RemotingMessage, unpacked, and delivered locally by receiver id. Outgoing messages
 * first pass through the registered redirections, then go either to a local actor or out to the
 * socket. The socket connects once the security level reports LOGGED_IN, using the session cookie.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Connect.Configuration;
using Connect.DependencyInjection;
using Connect.Logging;
using Connect.Logging.Extensions;
using Connect.Networking;
using Connect.ServerProxy._Generated;
using Connect.ServerProxy.Internal;
using Connect.Shared.ProtoMessages;
using Connect.Utilities;
using Connect.Utilities.Assertions;
using Connect.Utilities.Extensions;
using Google.Protobuf;
using UniRx;
using Zenject;
using Enums = Connect.ServerProxy._Generated.Enums;

namespace Connect.Actors.Internal
{
	public class Router
	{
		[Inject] WebApiClient WebApiClient;

		/// <summary>
		/// Resolved on first use and cached, so the static helpers share a single Router.
		/// </summary>
		private static Router Instance => _Instance ?? (_Instance = Injector.Resolve<Router>());
		private static Router _Instance = null;

		private readonly WebSocket _socket = new WebSocket(
			Singleton<GlobalConfiguration>.Instance.ConnectServer.WebsocketProtocol.Get(),
			Singleton<GlobalConfiguration>.Instance.ConnectServer.URL.Get(),
			Singleton<GlobalConfiguration>.Instance.ConnectServer.Port.Get());

		private readonly List<Func<PID, PID>> _redirections = new List<Func<PID, PID>>();

		[Inject]
		private void Init()
		{
			_socket.Messages.Select(RemotingMessage.Parser.ParseFrom)
				   .Subscribe(remoting =>
				   {
					   var message = Any.Unpack(remoting.Message);
					   SendLocal(remoting.Receiver, message);
				   });

			// if we already have a cookie on startup, connect the websocket
			WebApiClient
				.CurrentSecurityLevel
				.Where(x => x == Enums.SecurityLevel.LOGGED_IN)
				.Select(_ => WebApiClient.Cookie.Value)
				.Subscribe(cookie =>
				{
					Log.Verbose(string.Format("Creating websocket connection to {0}://{1}:{2}",
											  Singleton<GlobalConfiguration>.Instance.ConnectServer.WebsocketProtocol,
											  Singleton<GlobalConfiguration>.Instance.ConnectServer.URL,
											  Singleton<GlobalConfiguration>.Instance.ConnectServer.Port));

					// For example, "sid=abc; path=/" yields name "sid", value "abc" and path "/".
					// A cookie without "; path=" does not match, leaving all three values empty.
					var match = new Regex(@"(\w+)=(.+?); path=(.+)").Match(cookie);
					this._socket.AddCookie(new Cookie()
					{
						Name = match.Groups[1].Value,
						Value = match.Groups[2].Value,
						Path = match.Groups[3].Value,
						Domain = Singleton<GlobalConfiguration>.Instance.ConnectServer.URL.Get(),
						Port = "\"" + Singleton<GlobalConfiguration>.Instance.ConnectServer.Port + "\"",
					});
					this._socket.Connect();
				});
		}

		public static void RegisterRedirect(Func<PID, PID> redirection) => Instance._redirections.Add(redirection);

		public static void SendStatic(PID receiver, IMessage message, PID sender = null) =>
			Instance.Send(receiver, message, sender);

		public void Send(PID receiver, IMessage message, PID sender)
		{
			// check if we should return mirror actor
			foreach (var redirection in _redirections)
			{
				// Redirections are chained in registration order, each receiving the result of the
				// previous one.
				receiver = redirection(receiver);
			}

			// Local delivery looks up the receiver by Id only; the address serves just to choose
			// this branch.
			if (receiver.Address == "nohost" || receiver.Address == PID.LocalAddress)
			{
				SendLocal(receiver, message);
				return;
			}

			// A "nohost" sender cannot be reached from the remote side, so a remote request must
			// carry an addressed sender or none.
			Assert.That(sender == null || sender.Address != "nohost");

			var remoting = new RemotingMessage
			{
				Sender = sender, // if null, we don't care about response
				Receiver = receiver,
				Message = Any.Pack(message),
			};

			using (var writeStream = new MemoryStream())
			{
				"[{actorName}@{address}]> {type}{message}".Verbose(receiver.Id,
																   receiver.Address,
																   message.GetType().Name,
																   message);

				remoting.WriteTo(writeStream);

				_socket.Send(writeStream.ToArray());
			}
		}

		private void SendLocal(PID receiver, IMessage message) // use this for local messages
		{
			"[{actorName}]> {type}{message}".Verbose(receiver.Id, message.GetType().Name, message);
			// Messages for unregistered ids, such as a finished request, are silently dropped.
			LocalActorRegistry.Get(receiver.Id)?.Receive(message);
		}
	}
}
