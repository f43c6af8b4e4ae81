using UniRx;

namespace Connect.UnityBridge.Provider
{
    public enum FocusObject
    {
        Unknown,
        Letter,
        OrganizerLeft,
        OrganizerRight,
        Games
    }

    public interface IFocusObjectProvider
    {
        void RequestFocus(FocusObject focusObject);

        void RequestLeaveZoomInMode();

        IReadOnlyReactiveProperty<FocusObject> CurrentFocusObject { get; }

        IReadOnlyReactiveProperty<bool> IsInZoomInMode { get; }
    }
}
