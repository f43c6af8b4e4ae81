/*
 * Supplies the default notification sound as an observable AudioClip.
 */
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public interface IAudioClipProvider
    {
        IObservable<AudioClip> GetDefaultNotificationSound();
    }
}
