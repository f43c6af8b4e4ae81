// Small replacement of UniRx's API written for this project (not UniRx's code): disposables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UniRx
{
    /// <summary>A disposable that tells whether it has been disposed.</summary>
    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new EmptyDisposable();

        /// <summary>Runs the action on the first Dispose only.</summary>
        public static IDisposable Create(Action disposeAction)
        {
            if (disposeAction == null) throw new ArgumentNullException(nameof(disposeAction));
            return new AnonymousDisposable(disposeAction);
        }

        sealed class EmptyDisposable : IDisposable
        {
            public void Dispose() { }
        }

        sealed class AnonymousDisposable : ICancelable
        {
            Action action;
            public AnonymousDisposable(Action action) { this.action = action; }
            public bool IsDisposed => Volatile.Read(ref action) == null;
            public void Dispose() { Interlocked.Exchange(ref action, null)?.Invoke(); }
        }
    }

    public sealed class BooleanDisposable : ICancelable
    {
        volatile bool isDisposed;
        public bool IsDisposed => isDisposed;
        public void Dispose() { isDisposed = true; }
    }

    /// <summary>Disposes everything it holds together; what is added after Dispose is disposed at once.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        readonly object gate = new object();
        readonly List<IDisposable> items = new List<IDisposable>();
        bool isDisposed;

        public bool IsDisposed { get { lock (gate) return isDisposed; } }
        public int Count { get { lock (gate) return items.Count; } }
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            lock (gate)
            {
                if (!isDisposed) { items.Add(item); return; }
            }
            item.Dispose();
        }

        /// <summary>Removes and disposes the item.</summary>
        public bool Remove(IDisposable item)
        {
            bool removed;
            // A null item just gives false here, unlike UniRx, which throws ArgumentNullException.
            lock (gate) removed = !isDisposed && items.Remove(item);
            if (removed) item.Dispose();
            return removed;
        }

        /// <summary>Disposes and removes every item; the composite stays usable.</summary>
        public void Clear()
        {
            IDisposable[] old;
            lock (gate) { old = items.ToArray(); items.Clear(); }
            foreach (var d in old) d.Dispose();
        }

        public void Dispose()
        {
            IDisposable[] old;
            lock (gate)
            {
                if (isDisposed) return;
                isDisposed = true;
                old = items.ToArray();
                items.Clear();
            }
            foreach (var d in old) d.Dispose();
        }

        public bool Contains(IDisposable item) { lock (gate) return items.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { lock (gate) items.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { lock (gate) return ((IEnumerable<IDisposable>)items.ToArray()).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A fixed group of disposables, disposed together once.</summary>
    public static class StableCompositeDisposable
    {
        /// <summary>
        /// Null arguments are accepted and then skipped on Dispose in this stub, unlike UniRx,
        /// which throws ArgumentNullException.
        /// </summary>
        public static ICancelable Create(IDisposable disposable1, IDisposable disposable2) =>
            new Group(new[] { disposable1, disposable2 });

        sealed class Group : ICancelable
        {
            IDisposable[] items;
            public Group(IDisposable[] items) { this.items = items; }
            public bool IsDisposed => Volatile.Read(ref items) == null;
            public void Dispose()
            {
                var old = Interlocked.Exchange(ref items, null);
                if (old == null) return;
                foreach (var d in old) d?.Dispose();
            }
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Adds the disposable to the container and returns it.</summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }
    }
}
