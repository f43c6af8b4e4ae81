/*
 * Exposes all items, the current page's items, the page index and the page count as read-only
 * reactive properties, with commands to move between pages.
 */
using UniRx;

namespace Connect.Utilities.Collections
{
    public interface IReadOnlyPagableReactiveCollection<T>
    {
        IReadOnlyReactiveProperty<T[]> AllItems { get; }
        IReadOnlyReactiveProperty<T[]> PagedItems { get; }
        IReadOnlyReactiveProperty<int> CurrentPage { get; }
        IReadOnlyReactiveProperty<int> NumPages { get; }

        ReactiveCommand LoadPreviousPageCommand { get; }
        ReactiveCommand LoadNextPageCommand { get; }
    }
}
