/*
 * Asset provider that also supplies the human profile placeholder texture.
 */
using System;
using UniRx;
using UnityEngine;

namespace Connect.UnityBridge.Provider
{
    public interface ITexturesAssetProvider : IAssetProvider
    {
        IObservable<Texture2D> getProfilePlaceholder_Human();
    }
}
