/*
 * Emits a Unit each time the hardware back button is pressed.
 */
using System;
using UniRx;

namespace Connect.UnityBridge.Provider
{
    public interface IHardwareButtonProvider
    {
        IObservable<Unit> OnBackButtonPressed { get; }
    }
}
