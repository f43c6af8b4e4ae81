/*
 * Supplies sprites for contact actions and a happy face, each delivered as an observable rather
 * than returned directly.
 */
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public interface IContactSpritesProvider
    {
        IObservable<Sprite> GetAddContactSprite();

        IObservable<Sprite> GetRemoveContactSprite();

        IObservable<Sprite> GetRequestContactSprite();

        IObservable<Sprite> GetHappyFaceSprite();
    }
}
