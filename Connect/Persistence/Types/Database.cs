using System;
using System.Collections.Generic;
using System.Linq;
using Connect.DependencyInjection;
using Connect.Persistence.Contexts;
using Connect.Persistence.Internal;
using Connect.Utilities.ExtensionMethods.Reactive;
using NHibernate;
using NHibernate.Linq;
using UniRx;

namespace Connect.Persistence.Types {
    /// <summary>
    /// Everything revolving around the database of the client happens in this class.
    /// </summary>
    public static class Database {
        /// <summary>
        /// Resolved once, when the class is first touched, so the injector must be ready before any
        /// Database member is used.
        /// </summary>
        private static readonly DatabaseService DatabaseService = Injector.Resolve<DatabaseService>();


        /// <summary>
        /// Runs the specified database operations on the database using a read-only session.
        /// </summary>
        /// <remarks>
        /// The function is wrapped in an Rx Observable that will make sure the function is executed only once
        /// as soon as it is being subscribed to. In general, the result will be emitted through OnNext(), but in some
        /// cases, such as when an ObservableEntity is read, the result might be emitted through OnError() and OnComplete().
        /// </remarks>
        /// <typeparam name="T">the type returned from the transaction executed</typeparam>
        /// <param name="f">the database operation to execute on the database</param>
        /// <returns>Returns an observable that can be subscribed to</returns>
        public static IObservable<T> Read<T>(Func<ClientContext, T> f) {
            return DatabaseService.Read(s => f(new ClientContext {Session = s}));
        }

        /// <summary>
        /// The query is materialised with ToList while the session is still open. The session is
        /// closed before anything is emitted, and items are then emitted one by one.
        /// </summary>
        public static IObservable<T> Read<T>(Func<ClientContext, IQueryable<T>> f) {
            return DatabaseService.Read(s => f(new ClientContext {Session = s}).ToList()).Split();
        }

        public static IObservable<T> Read<T>(Func<ClientContext, IOrderedQueryable<T>> f) {
            return DatabaseService.Read(s => f(new ClientContext {Session = s}).ToList()).Split();
        }

        /// <summary>
        /// Handles lambdas that return a DbSet directly. The whole table is read and its rows are
        /// emitted one by one.
        /// </summary>
        public static IObservable<T> Read<T>(Func<ClientContext, ClientContext.DbSet<T>> f) where T : Entity {
            return
                DatabaseService.Read(
                    s => f(new ClientContext {Session = s}).ToList()
                ).Split();
        }

        /// <summary>
        /// Runs the specified database operations on the database using a writing session that is committed after
        /// execution, only if no error occurred.
        /// </summary>
        /// <remarks>
        /// The function is wrapped in an Rx Observable that will make sure the function is executed only once
        /// as soon as it is being subscribed to. When the transaction ran successfully, OnNext() will emit a value without
        /// content and then imediatly OnCompleted(). When an exception is thrown during execution, the erros will be emitted
        /// through OnError() and no other event will be emitted.
        /// </remarks>
        /// <typeparam name="T">the type returned from the transaction executed</typeparam>
        /// <param name="f">the database operation to execute on the database</param>
        /// <returns>Returns an observable that can be subscribed to</returns>
        public static IObservable<Unit> Write(Action<ClientContext> f) {
            // Emits Unit.Default once, and only after the commit has succeeded.
            return DatabaseService.Write(s => f(new ClientContext {Session = s}));
        }

        public static IObservable<T> Write<T>(Func<ClientContext, T> f) {
            return DatabaseService.Write(s => f(new ClientContext {Session = s}));
        }

        public static IObservable<T> Write<T>(Func<ClientContext, IQueryable<T>> f) {
            return DatabaseService.Write(s => f(new ClientContext {Session = s}).ToList()).Split();
        }

        public static IObservable<T> Write<T>(Func<ClientContext, IOrderedQueryable<T>> f) {
            return DatabaseService.Write(s => f(new ClientContext {Session = s}).ToList()).Split();
        }

        public static IObservable<T> Write<T>(Func<ClientContext, ClientContext.DbSet<T>> f) where T : Entity {
            return
                DatabaseService.Write(
                    s => f(new ClientContext {Session = s}).ToList()
                ).Split();
        }


        /// <summary>
        /// Executes the specified database operation and ignores the return value.
        /// </summary>
        /// <remarks>
        /// If only a Write is needed, it is recommend to also ignore the return value.
        /// Reads are usually much more cheap than writes and also don't impose a lock.
        /// </remarks>
        /// <param name="f"></param>
        public static void Alter(Action<ClientContext> f) {
            // Subscribing here is what starts the work, because nothing is queued until then. The
            // caller gets no completion or error signal.
            Write(f).Subscribe();
        }

        public static void Save(Entity entity) {
            Write(db => db.Add(entity)).Subscribe();
        }

        public static void Save(IEnumerable<Entity> entities) {
            // entities is enumerated later, on the database thread, so a lazy or changing sequence
            // is read at that point.
            Write(db => db.AddRange(entities)).Subscribe();
        }

        public static void Remove<T>(object key) {
            // The entity is loaded and deleted within one transaction.
            Write(db => db.Session.Delete(db.Session.Get<T>(key))).Subscribe();
        }

        public static IObservable<T> Get<T>(object key) where T : Entity {
            // Emits null when no row has the key.
            return Read(db => db.Session.Get<T>(key));
        }

        /// <summary>
        /// The lookup and the insert run in one transaction, and the database thread runs tasks one
        /// at a time. Two calls for the same key therefore run one after the other. factoryFunc
        /// runs on the database thread, and only when the key is missing.
        /// </summary>
        public static IObservable<T> GetOrCreate<T>(object key, Func<T> factoryFunc) where T : Entity {
            return
                Write(
                    db => {
                        var entity = db.Session.Get<T>(key);

                        if (entity != null) return entity;

                        entity = factoryFunc();
                        NHibernateSucks.Insert(db.Session, entity);
                        return entity;
                    });
        }
    }
}
