/*
 * Supplies happy and sad face sprites for games as observables.
 */
using System;
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public interface IGameSpritesProvider
    {
        IObservable<Sprite> GetHappyFace();

        IObservable<Sprite> GetSadFace();
    }
}
