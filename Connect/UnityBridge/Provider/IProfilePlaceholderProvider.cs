/*
 * Supplies placeholder profile textures, one for other people and one for the user's own profile.
 */
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public interface IProfilePlaceholderProvider
    {
        IObservable<Texture2D> getProfilePlaceholder_Human();

        IObservable<Texture2D> getProfilePlaceholder_SelfProfile();
    }
}
