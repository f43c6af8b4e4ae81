/*
 * Focus targets for the UI and a contract to request and observe focus.
 */
using UniRx;

namespace Connect.UnityBridge.Provider
{
    public enum FocusObject
    {
        Unknown,
        Letter,
        OrganizerLeft,
        OrganizerRight,
        Games,
        /// <summary>
        /// Aliases share values: None is Unknown (0), CONTACTS is Letter (1), GamesDisplay is Games
        /// (4).
        /// </summary>
        None = Unknown,
        CONTACTS = Letter,
        GamesDisplay = Games,
        /// <summary>
        /// Numbering resumes after Games, giving 5.
        /// </summary>
        Organizer,
        OrganizerBook,
        MessengerTab,
        MessagingDisplay,
        ChatBar
    }

    public interface IFocusObjectProvider
    {
        void RequestFocus(FocusObject focusObject);

        void RequestLeaveZoomInMode();

        IReadOnlyReactiveProperty<FocusObject> CurrentFocusObject { get; }

        IReadOnlyReactiveProperty<bool> IsInZoomInMode { get; }
    }
}
