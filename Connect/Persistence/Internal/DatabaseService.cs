/*
 * Runs database work on DatabaseThread, opening a new session for each call and disposing it
 * afterwards. Read uses no transaction, while both Write overloads commit a transaction once the
 * delegate returns. Every returned observable is cold: nothing runs until it is subscribed, and
 * each subscription runs the delegate again.
 */
using System;
using NHibernate;
using UniRx;
using Zenject;

namespace Connect.Persistence.Internal
{
	internal class DatabaseService
	{
		[Inject] private DatabaseThread DatabaseThread;
		[Inject] private DatabaseConfiguration DatabaseConfiguration;
		#pragma warning restore 649

		private ISession GetSession()
		{
			return DatabaseConfiguration.GetSession();
		}

		public IObservable<T> Read<T>(Func<ISession, T> dbInteraction)
		{
			return DatabaseThread.Schedule(() =>
			{
				using (ISession session = GetSession())
					return dbInteraction(session);
			});
		}

		public IObservable<T> Write<T>(Func<ISession, T> dbInteraction)
		{
			return DatabaseThread.Schedule(() =>
			{
				using (ISession session = GetSession())
				using (ITransaction tx = session.BeginTransaction())
				{
					// If the delegate throws, Commit is skipped and the exception reaches the
					// subscriber through OnError.
					T result = dbInteraction(session);
					tx.Commit();
					return result;
				}
			});
		}

		public IObservable<Unit> Write(Action<ISession> dbInteraction)
		{
			return DatabaseThread.Schedule(() =>
			{
				using (ISession session = GetSession())
				using (ITransaction tx = session.BeginTransaction())
				{
					dbInteraction(session);
					tx.Commit();
				}
				return Unit.Default;
			});
		}
	}
}
