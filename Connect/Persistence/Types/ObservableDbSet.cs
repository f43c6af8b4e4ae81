using System;
using Connect.Persistence.Contexts;
using UniRx;

namespace Connect.Persistence.Types {
    /// <summary>
    /// The Observable Db Set is used to perform CRUD operations on a database.
    /// Side Effects are possible by subscribing to it
    /// </summary>
    /// <remarks>
    /// This type is not used within the database context itself,
    /// so all side effects will be properly triggered
    /// </remarks>
    /// <typeparam name="T">The entity type which is managed by the db set</typeparam>
    public class ObservableDbSet<T> : IObservable<T>
        where T : Entity {
        private readonly Subject<T> _subject = new Subject<T>();

        /// <summary>
        /// Entities are pushed from the database thread before the transaction commits. Subscribers
        /// receive them on the main thread.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer) => _subject.ObserveOnMainThread().Subscribe(observer);

        public void Alter(object key, Action<T> writeChanges) {
            Database.Alter(
                db => {
                    // entity is null when no row has the key, and writeChanges then receives null.
                    T entity = db.Session.Get<T>(key);
                    writeChanges(entity);
                    _subject.OnNext(entity);
                });
        }

        public IObservable<TR> Write<TR>(object key, Func<T, TR> writeChanges) {
            return Database.Write(
                db => {
                    T entity = db.Session.Get<T>(key);
                    var result = writeChanges(entity);
                    _subject.OnNext(entity);
                    return result;
                });
        }

        public void Alter(Func<System.Linq.IQueryable<T>, System.Collections.Generic.IEnumerable<T>> selector,
            Action<T> writeChanges) {
            Database.Alter(db => {
                // selector runs against the open session. Each selected entity is changed and then
                // emitted, and the changes are written when the transaction commits.
                var selection = selector(db.Query<T>());

                foreach (T t in selection) {
                    writeChanges(t);
                    _subject.OnNext(t);
                }
            });
        }
    }
}
