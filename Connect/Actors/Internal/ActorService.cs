/*
 * Resolves Router, then starts every auto-spawn actor under its ActorName. On login it sets the
 * local address that later PIDs carry.
 */
using System;
using System.Linq;
using Connect.Common.Interfaces;
using Connect.DependencyInjection;
using Connect.Shared.ProtoMessages;
using Connect.Utilities.Extensions;

namespace Connect.Actors.Internal
{
	internal class ActorService : IInitializePostLogin, IAccountLoginListener
	{
		public void Initialize()
		{
			Injector.Resolve<Router>();

			// ToList registers all actors before any of them receives Start, so Start handlers can
			// already reach the others by name.
			Injector.ResolveAll<IAutoSpawnActor>()
					.Select(actor => new ActorContext(actor, actor.ActorName))
					.ToList()
					.ForEach(ctx => ctx.Receive(new Start()));
		}

		public void OnLogin(Guid userID)
		{
			PID.LocalAddress = $"user:{userID}";
		}
	}
}
