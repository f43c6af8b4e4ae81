/*
 * Process-wide map from actor id to context. It is used by Router to deliver local messages and by
 * ActorContext for registration.
 */
using System.Collections.Generic;
using Connect.Logging.Extensions;
using Connect.Shared.ProtoMessages;
using Connect.UnityBridge;
using Connect.Utilities.Assertions;
using Connect.Utilities.Extensions;
using Google.Protobuf;
using JetBrains.Annotations;

namespace Connect.Actors.Internal
{
	internal static class LocalActorRegistry
	{
		private static long _generatedID = 0;
		private static readonly Dictionary<string, ActorContext> _localActors = new Dictionary<string, ActorContext>();

		public static ActorContext Get(string id)
		{
			return _localActors.TryGetValue(id, out var ctx) ? ctx : null;
		}

		public static PID Register(ActorContext ctx, [CanBeNull] string id)
		{
			// When no id is given, a counter supplies one, producing "0", "1", "2" and so on.
			// Explicit names share the same dictionary.
			id = id ?? (_generatedID++).ToString();
			Assert.That(MainThread.IsCurrent);
			// A duplicate id, whether named or generated, fails this assertion instead of
			// replacing the existing actor.
			Assert.That(!_localActors.ContainsKey(id));
			_localActors[id] = ctx;

			return new PID { Address = PID.LocalAddress, Id = id };
		}

		public static void Unregister(PID pid)
		{
			_localActors.Remove(pid.Id);
		}
	}
}
