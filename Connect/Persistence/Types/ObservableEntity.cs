using System;
using System.Collections.Generic;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.Persistence.Types {
    /// <summary>
    /// Wraps an Entity and makes it observable so it can emit events if something changes.
    /// </summary>
    /// <remarks>
    /// The ObservableEntity needs to be disposed to stop emitting events
    /// if there are no subscribers anymore.
    /// </remarks>
    /// <typeparam name="T">A database entity</typeparam>
    public class ObservableEntity<T> : IObservable<T> where T : Entity {
        /// <summary>
        /// Replays the latest entity, so a late subscriber gets the current value at once.
        /// </summary>
        private readonly ReplaySubject<T> _entity = new ReplaySubject<T>(1);

        private ObservableEntity() {
        }

        /// <summary>
        /// Observes the entity with the given key; it is created with the factory and saved, if it is not in the database yet.
        /// </summary>
        public static ObservableEntity<T> ObserveOrCreate(object key, Func<T> factoryFunc) {
            var observableEntity = new ObservableEntity<T>();
            // Nothing is emitted until GetOrCreate has finished on the database thread.
            Database.GetOrCreate(key, factoryFunc).Subscribe(entity => observableEntity._entity.OnNext(entity));
            return observableEntity;
        }

        public IDisposable Subscribe(IObserver<T> observer) {
            return _entity.Subscribe(observer);
        }

        public ReactiveProperty<TR> BidirectionalBind<TR>(Func<T, TR> getter, Action<T, TR> setter) {
            var readableProperty = new ReactiveProperty<TR>();
            _entity.Select(getter).Subscribe(readableProperty);

            // Skip(1) drops the value the ReactiveProperty replays on subscription, so only values
            // set later are written back.
            readableProperty
                .Skip(1)
                .CombineLatest(_entity, (newPropertyValue, entity) => new {newPropertyValue, entity})
                .Subscribe(t => {
                    var oldPropertyValue = getter(t.entity);
                    // A value equal to the entity's current one is skipped. This also stops a
                    // value that just came from the entity from being saved straight back.
                    if (EqualityComparer<TR>.Default.Equals(oldPropertyValue, t.newPropertyValue)) return;
                    setter(t.entity, t.newPropertyValue);
                    // Writes the whole entity again in a new transaction.
                    Database.Save(t.entity);
                });

            return readableProperty;
        }
    }
}
