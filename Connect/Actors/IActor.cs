using Connect.Shared.ProtoMessages;
using Google.Protobuf;
using System;

namespace Connect.Actors
{
	public interface IActor
	{
		void SetupContext(IActorContext ctx);
	}

	public interface IAutoSpawnActor : IActor
	{
		/// <summary>
		/// Used as the actor's registration id when auto-spawned.
		/// </summary>
		string ActorName { get; }
	}

	public interface IActorContext
	{
		PID PID { get; }

		/// <summary>
		/// Execute the provided action when a message of type T is processed. If T is an interface, messages implementing
		/// that interface will also trigger this handler.
		/// Don't capture variables, just grab them from within your Actor.
		/// </summary>
		void Handle<T>(Action<T> action) where T : class, IMessage;

		/// <summary>
		/// When true, messages no handler accepts are dropped without logging an error.
		/// </summary>
		bool AllowUnhandledMessages { get; set; }
	}
}
