/*
 * Wraps an actor, registers it in LocalActorRegistry, and dispatches incoming messages to the
 * handlers the actor declares in SetupContext. Each Handle call appends a type-test closure.
 * Receive tries these closures in registration order and logs anything left unhandled, except
 * Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Logging;
using Connect.Shared.ProtoMessages;
using Google.Protobuf;
using JetBrains.Annotations;

namespace Connect.Actors.Internal
{
	internal class ActorContext : IActorContext
	{
		public IActor Actor { get; }

		public PID PID { get; }

		public bool AllowUnhandledMessages { get; set; } = false;

		private readonly List<Func<IMessage, bool>> _messageActions = new List<Func<IMessage, bool>>();

		public ActorContext(IActor actor, [CanBeNull] string id = null)
		{
			// Registration happens before SetupContext, so the PID already exists while the actor
			// is setting up its handlers.
			this.PID = LocalActorRegistry.Register(this, id);
			this.Actor = actor;
			this.Actor.SetupContext(this);
		}

		public void Handle<T>(Action<T> action) where T : class, IMessage
		{
			_messageActions.Add(msg =>
				{
					if (!(msg is T typedMessage)) return false;

					action(typedMessage);

					return true;
				});
		}

		public void Receive(IMessage message)
		{
			try
			{
				// Any stops at the first closure that returns true. For example, with handlers for
				// an interface and then a concrete type, a message matching both runs only the
				// interface handler.
				if (_messageActions.Any(action => action(message))) return;

				switch (message)
				{
					// Start needs no handler, so actors without one are not reported.
					case Start _:
						break;

					default:
						if (!AllowUnhandledMessages)
						{
							Log.Error("Unhandled message in {name}: {message}", PID, message);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions from handlers are logged and not rethrown, so one faulty message does
				// not stop later deliveries.
				Log.Error("{name} Error processing {type} {message}: {ex}", PID, message.GetType().Name, message, ex);
			}
		}
	}
}
