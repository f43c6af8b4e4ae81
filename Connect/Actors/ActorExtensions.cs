/*
 * Extension methods that form the messaging API for actors. Self and Mirror build PIDs from an
 * auto-spawn actor's name, locally or for a given user. Tell and Request hand messages to
 * Router.SendStatic. Request<T> turns a single reply into an observable.
 */
using System;
using Connect.Actors.Internal;
using Connect.Logging;
using Connect.Shared.ProtoMessages;
using Google.Protobuf;
using UniRx;

namespace Connect.Actors
{
	public static class Extensions
	{
		public static PID Self(this IAutoSpawnActor @this) => PID.Local(@this.ActorName);

		public static PID Mirror(this IAutoSpawnActor @this, Guid userID) => PID.User(userID, @this.ActorName);

		public static void Tell(this PID @this, IMessage message) => Router.SendStatic(@this, message);

		public static void Request(this PID @this, IMessage message, PID sender) => Router.SendStatic(@this, message, sender);

		/// <summary>
		/// Each subscription creates its own temporary RequestActor, registered under a generated
		/// id, and sends that PID as the sender. The first reply of type T is emitted and completes
		/// the stream.
		/// </summary>
		public static IObservable<T> Request<T>(this PID @this, IMessage message) where T : class, IMessage =>
			Observable.Create<T>(observer =>
			{
				var subject = new Subject<T>();
				var sender = new Internal.ActorContext(new Internal.RequestActor<T>(subject)).PID;
				var subscription = subject.DoOnCompleted(() => LocalActorRegistry.Unregister(sender)).Subscribe(observer);
				@this.Request(message, sender);
				// The registration is removed either on completion or on disposal. Removing an id
				// that is already gone leaves the dictionary unchanged, so doing both is harmless.
				return StableCompositeDisposable.Create(subscription, Disposable.Create(() => LocalActorRegistry.Unregister(sender)));
			});
	}
}
