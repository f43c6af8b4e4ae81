/*
 * Supplies a notification count badge sprite for a chosen shape and color.
 */
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public enum NotificationCountShape
    {
        Round,
        Square,
        SingleCharacter
    }

    public enum NotificationCountColor
    {
        Gray,
        Orange,
        Red,
        Green,
        White
    }

	public interface INotificationCountSpriteProvider
	{
        /// <summary>
        /// The signature allows 15 shape and color combinations.
        /// </summary>
        IObservable<Sprite> GetNotificationCountSprite(NotificationCountShape shape, NotificationCountColor color);
    }
}
