/*
 * Contract for providers that take an injected loader and name an asset bundle context.
 */
using System;
using UniRx;

namespace Connect.UnityBridge.Provider
{
    public interface IAssetProvider
    {
        void SetLoader(Func<IAssetProvider, string, IObservable<object>> loaderFunc);

        string AssetBundleContext { get; }
    }
}
