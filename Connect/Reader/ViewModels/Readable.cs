/*
 * View model for reading a readable as two-page spreads that can be opened, closed and turned
 * forward or back. Builder copies sizes and envelope data from the entity and creates the
 * commands. Each command can execute only as the private isOpen, isAtStart and isAtEnd properties
 * allow. Every open or turn reloads the visible pair of pages through ReaderController. The
 * position is kept only in _pageNumberRight, which moves in steps of two.
 */
using System;
using UniRx;
using Zenject;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Reader.Internal;
using Connect.Reader.Types;
using Entity = Connect.Persistence.Entities;

namespace Connect.Reader.ViewModels
{
    public class Readable : GUISupport.ViewModel
    {
        public Entity.Readable.ReadableType Type { get; private set; }
        public int NumPages { get; private set; }
        public float PageWidthInMeters { get; private set; }
        public float PageHeightInMeters { get; private set; }
        public Envelope Envelope { get; private set; }
        public IReadOnlyReactiveProperty<bool> IsOpen { get; private set; }
        public IReadOnlyReactiveProperty<Page[]> CurrentlyVisiblePages { get; private set; }

        public ReactiveCommand OpenCommand { get; private set; }
        public ReactiveCommand CloseCommand { get; private set; }
        public ReactiveCommand TurnToPreviousPageCommand { get; private set; }
        public ReactiveCommand TurnToNextPageCommand { get; private set; }

        /// <summary>
        /// This is the page on the right of the spread. It starts at 1, so the first spread is
        /// pages 0 and 1, and because it moves by two it stays odd.
        /// </summary>
        int _pageNumberRight = 1;

        internal class Builder
        {
            [Inject] ReaderController ReaderController;

            public Readable Build(Entity.Readable entity)
            {
                // These writable properties stay inside Build. The model exposes them only as
                // read-only views and as the can-execute conditions of its commands.
                ReactiveProperty<bool> isOpen = new ReactiveProperty<bool>(false);
                ReactiveProperty<bool> isAtStart = new ReactiveProperty<bool>(true);
                ReactiveProperty<bool> isAtEnd = new ReactiveProperty<bool>(false);
                ReactiveProperty<Page[]> currentlyVisiblePages = new ReactiveProperty<Page[]>(new Page[] {} );

                Readable model = new Readable
                {
                    Type = entity.Type,
                    NumPages = entity.NumPages,
                    PageWidthInMeters = entity.PageWidthInMeters,
                    PageHeightInMeters = entity.PageHeightInMeters,
                    Envelope = new Envelope
                    {
                        ImageURL = entity.EnvelopeImageURL,
                        FrontPageWidthInMeters = entity.FrontPageWidthInMeters
                    },

                    IsOpen = isOpen,
                    CurrentlyVisiblePages = currentlyVisiblePages,
                    OpenCommand = new ReactiveCommand(isOpen.IsFalse()),
                    CloseCommand = new ReactiveCommand(isOpen),
                    TurnToPreviousPageCommand = new ReactiveCommand(isOpen.And(isAtStart.IsFalse())),
                    TurnToNextPageCommand = new ReactiveCommand(isOpen.And(isAtEnd.IsFalse()))
                };

                // The spread is pages right-1 and right. Reading _pageNumberRight at call time
                // means each load shows the current position.
                Action loadPages = () =>
                {
                    currentlyVisiblePages.Value = new Page[]
                    {
                        ReaderController.GetRenderedPage(entity, model._pageNumberRight - 1),
                        ReaderController.GetRenderedPage(entity, model._pageNumberRight)
                    };
                };

                // loadPages is subscribed before the handler that sets isOpen, so the pages are
                // requested as the readable opens.
                model.OpenCommand.Subscribe(loadPages);
                model.OpenCommand.Subscribe(() => isOpen.Value = true);
                // Closing empties the pages but keeps the position, so reopening shows the same
                // spread.
                model.CloseCommand.Subscribe(() => currentlyVisiblePages.Value = new Page[] {});
                model.CloseCommand.Subscribe(() => isOpen.Value = false);

                model.TurnToPreviousPageCommand.Subscribe(() =>
                {
                    // isAtStart is true only at exactly 1, which re-enables turning forward and
                    // disables turning back.
                    model._pageNumberRight -= 2;
                    isAtStart.Value = model._pageNumberRight == 1;
                    // isAtEnd starts false whatever NumPages is, and it is checked only after a
                    // turn. With NumPages 5, turning forward goes 1, then 3, then 5, and at 5 the
                    // spread is pages 4 and 5 and next is disabled.
                    isAtEnd.Value = model._pageNumberRight >= model.NumPages;
                    loadPages();
                });

                model.TurnToNextPageCommand.Subscribe(() =>
                {
                    // This is the same update as turning back, with the position moved forward by
                    // two before the flags are recomputed.
                    model._pageNumberRight += 2;
                    isAtStart.Value = model._pageNumberRight == 1;
                    isAtEnd.Value = model._pageNumberRight >= model.NumPages;
                    loadPages();
                });

                return model;
            }
        }
    }
}
