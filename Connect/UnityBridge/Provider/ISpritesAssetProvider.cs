/*
 * Asset provider that also supplies notification count sprites, with the same signature as
 * INotificationCountSpriteProvider.
 */
using System;
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public interface ISpritesAssetProvider : IAssetProvider
    {
        IObservable<Sprite> GetNotificationCountSprite(NotificationCountShape shape, NotificationCountColor color);
    }
}
