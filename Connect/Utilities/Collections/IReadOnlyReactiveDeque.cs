/*
 * Read-only indexed deque that reports count changes, additions and removals as observables and
 * can be disposed.
 */
using System;
using Connect.Utilities.Collections.Interfaces;
using UniRx;

namespace Connect.Utilities.Collections
{
    public interface IReadOnlyReactiveDeque<T> : IReadOnlyList<T>, IDisposable
    {
        IObservable<int> ObserveCount();
        IObservable<AddEvent<T>> ObserveAdd();
        IObservable<RemoveEvent<T>> ObserveRemove();
    }
}
