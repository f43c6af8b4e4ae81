/*
 * Describes staged asset bundle loading by level, with progress reports and a way to pause
 * loading.
 */
using System;
using UniRx;

namespace Connect.UnityBridge.Provider
{
    public enum LoadLevel
    {
        Nothing,
        Basic,
        Media,
        Home,
        /// <summary>
        /// MainMenu and Content alias Basic (1) and Media (2).
        /// </summary>
        MainMenu = Basic,
        Content = Media
    }

    public struct PrefabLoadingProgress
    {
        public LoadLevel CurrentLoadLevel;
        public int NumPrefabsLoadedInLoadLevel;
        public int NumPrefabsTotalInLoadLevel;
        public string NextPrefabToLoad;
    }

    public interface ILoadLevelAssetBundleProvider
    {
        /// <summary>
        /// Pausing is tied to a disposable handle returned to the caller.
        /// </summary>
        IDisposable PauseAssetLoading();

        IObservable<bool> IsAssetLoadingPaused { get; }

        IObservable<PrefabLoadingProgress> LoadingProgress { get; }

        string[] GetAssetBundles(LoadLevel loadLevel);
    }
}
