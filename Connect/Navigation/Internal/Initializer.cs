/*
 * Handles hardware back-button presses: each press picks the active view stack and runs the
 * go-back command of its stacked view model, or else leaves zoom-in mode. Initialize must run
 * before presses are handled.
 */
using System;
using Connect.Common.Interfaces;
using Connect.Globals;
using Connect.GUISupport;
using Connect.UnityBridge.Provider;
using UniRx;
using Zenject;

namespace Connect.Navigation.Internal
{
    internal class Initializer : IInitializePreLogin
    {
        [Inject] private IHardwareButtonProvider HardwareButtonProvider;
        [Inject] private IFocusObjectProvider    FocusObjectProvider;

        /// <summary>
        /// A null stack, or a view model that is not a StackedViewModel, yields null here.
        /// </summary>
        public void Initialize() => this.HardwareButtonProvider.OnBackButtonPressed
          .Select(_                             => this.ActiveViewStack())
          .Select(viewStack                     => viewStack?.Value)
          .Select(viewModel                     => viewModel as StackedViewModel)
          .Subscribe(stackedViewModel =>
                     {
                         if (stackedViewModel != null) stackedViewModel.GoBackCommand.Execute();
                         else
                         {
                             // With no stacked view to go back from, a press only exits zoom-in
                             // mode, and otherwise does nothing.
                             if (this.FocusObjectProvider.IsInZoomInMode.Value) this.FocusObjectProvider.RequestLeaveZoomInMode();
                         }
                     });

        private ViewStack ActiveViewStack()
        {
            // A screen-space view takes precedence over whatever object is focused.
            if (ViewStacks.ScreenSpace.Value != null) return ViewStacks.ScreenSpace;
            switch (this.FocusObjectProvider.CurrentFocusObject.Value)
            {
                case FocusObject.None:          return null;
                case FocusObject.Letter:        return ViewStacks.Letter;
                case FocusObject.Organizer:     return ViewStacks.Organizer;
                // Both organizer focus objects share one stack, and None or unknown values fall
                // through to zoom handling.
                case FocusObject.OrganizerBook: return ViewStacks.Organizer;
                default:                        return null;
            }
        }
    }
}
