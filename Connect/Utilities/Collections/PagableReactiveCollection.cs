/*
 * Splits a loaded array into windows of PageSize items, each page starting PageStepSize items
 * after the one before, and publishes the current window, the page index and the page count as
 * reactive properties. LoadItems must be called to supply the source; it recomputes the page count
 * and resets to page 0. The two commands step one page back or forward and are enabled only when
 * the current page is not the first, or is below the last.
 */
using System;
using Connect.Utilities.Assertions;
using UniRx;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Utilities.Collections
{
    public class PagableReactiveCollection<T>
    : IReadOnlyPagableReactiveCollection<T>
    {
        public int PageSize
        {
            get; private set;
        }

        public int PageStepSize
        {
            get; private set;
        }

        readonly ReactiveProperty<T[]> _allItems = new ReactiveProperty<T[]>(new T[0]);
        readonly ReactiveProperty<T[]> _pagedItems = new ReactiveProperty<T[]>(new T[0]);
        readonly ReactiveProperty<int> _currentPage = new ReactiveProperty<int>();
        readonly ReactiveProperty<int> _numPages = new ReactiveProperty<int>();

        public PagableReactiveCollection(int pageSize, int pageStepSize)
        {
            PageSize = pageSize;
            PageStepSize = pageStepSize;

            LoadPreviousPageCommand = Command.Create(
                _currentPage.IsNot(0), () => LoadPage(_currentPage.Value - 1));

            LoadNextPageCommand = Command.Create(
                _currentPage.CombineLatest(_numPages, (cur, num) => cur < num - 1), () => LoadPage(_currentPage.Value + 1));

        }

        public void LoadItems(T[] allItems)
        {
            _allItems.Value = allItems;

            // Only the items beyond the first full page need extra pages; with fewer items than
            // PageSize this is clamped to 0, giving a single page that holds every item.
            var pagableInnerCount = allItems.Length - PageSize;

            if (pagableInnerCount < 0)
            {
                pagableInnerCount = 0;
            }

            // For example, 10 items, PageSize 4 and PageStepSize 3 give 6 remaining items, 6 / 3 =
            // 2 extra steps, so 3 pages starting at offsets 0, 3 and 6.
            _numPages.Value = Mathi.CeilDiv(pagableInnerCount, PageStepSize) + 1;

            LoadPage(0);
        }

        void LoadPage(int page)
        {
            _currentPage.Value = page;

            var allItems = _allItems.Value;
            var fallbackSize = allItems.Length;

            var arrayOffset = page * PageStepSize;

            var arrayEndIndex = arrayOffset + PageSize;

            // The end is clamped to the array length, so the last page may hold fewer than
            // PageSize items.
            if (arrayEndIndex >= fallbackSize)
            {
                arrayEndIndex = fallbackSize;
            }

            var size = arrayEndIndex - arrayOffset;
            // A page whose offset lies past the end of the array would give a negative size here.
            Assert.That(size >= 0);

            var newArray = new T[size];

            Array.Copy(allItems, arrayOffset, newArray, 0, size);

            _pagedItems.Value = newArray;
        }

        public IReadOnlyReactiveProperty<T[]> AllItems
        {
            get
            {
                return _allItems;
            }
        }

        public IReadOnlyReactiveProperty<T[]> PagedItems
        {
            get
            {
                return _pagedItems;
            }
        }

        public IReadOnlyReactiveProperty<int> CurrentPage
        {
            get
            {
                return _currentPage;
            }
        }

        public IReadOnlyReactiveProperty<int> NumPages
        {
            get
            {
                return _numPages;
            }
        }

        public ReactiveCommand LoadPreviousPageCommand
        {
            get; private set;
        }

        public ReactiveCommand LoadNextPageCommand
        {
            get; private set;
        }
    }
}
