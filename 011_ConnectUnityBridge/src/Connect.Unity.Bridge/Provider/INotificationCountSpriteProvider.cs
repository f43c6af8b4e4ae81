using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public enum NotificationCountShape
    {
        Round,
        Square
    }

    public enum NotificationCountColor
    {
        Gray,
        Orange,
        Red
    }

	public interface INotificationCountSpriteProvider
	{
        IObservable<Sprite> GetNotificationCountSprite(NotificationCountShape shape, NotificationCountColor color);
    }
}
