/*
 * Creates an actor of type T with a parameterless constructor, passes it to Injector.Inject,
 * registers it under a generated id through a new ActorContext, and returns the instance together
 * with its PID.
 */
using Connect.DependencyInjection;
using Connect.Shared.ProtoMessages;

namespace Connect.Actors
{
	public static class Actor
	{
		public struct Spawned<T>
		{
			public T Instance;
			public PID PID;
		}

		public static Spawned<T> Spawn<T>() where T : IActor, new()
		{
			var instance = new T();
			Injector.Inject(instance);

			var context = new Internal.ActorContext(instance);

			return new Spawned<T> { Instance = instance, PID = context.PID };
		}
	}
}
