/*
 * Streams requests to open the mobile keyboard, carrying initial text and an emoji flag, and
 * requests to close it.
 */
using UniRx;

namespace Connect.UnityBridge.Provider
{
	public struct MobileKeyboardOpenContext
	{
		public string InputText;
		public bool HideEmojis;
	}

	public interface IMobileKeyboardProvider
	{
        IObservable<MobileKeyboardOpenContext> OnKeyboardOpenRequest { get; }

        IObservable<Unit> OnKeyboardCloseRequest { get; }
    }
}
