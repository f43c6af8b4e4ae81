/*
 * Checks a server-published version number for the app on mobile release builds and drives the APK
 * update. The check runs once when the service is built, and its result is replayed to later
 * subscribers; Suspend pushes Background into the same stream. DownloadUpdate fetches the APK.
 * PreUpdate then records the running version and backs up the database before installation. After
 * the next start, CheckPostUpdate tells every update listener the old and new versions and removes
 * the leftover files.
 */
using System;
using System.IO;
using UniRx;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UnityBridge = Connect.UnityBridge;
using Connect.Networking;
using Connect.Configuration;
using Connect.NativePluginInteraction.Plugins;
using Connect.Settings;
using Connect.Logging;
using Connect.DependencyInjection;
using Connect.Common.Interfaces;
using Zenject;

namespace Connect.AutoUpdater.Internal
{
    internal class AutoUpdaterService : IAutoUpdaterService
    {
        /// <summary>
        /// A buffer of one keeps only the latest value, so a subscriber arriving after the check or
        /// after Suspend still gets the current state.
        /// </summary>
        private readonly ReplaySubject<UpdateType> _update = CheckForUpdates().ToReplaySubject(1);
        public IObservable<UpdateType> Update => _update;
        
        [Inject] AppSettings AppSettings;
        [InjectOptional] AndroidUpdatePlugin AndroidUpdatePlugin;

        public void Suspend()
        {
            _update.OnNext(UpdateType.Background);
        }
        
        
        /// <summary>
        /// Failures such as the five-second timeout, a non-numeric body or a network error are
        /// caught below and reported as None, so subscribers see None instead of an error.
        /// </summary>
        static IObservable<UpdateType> CheckForUpdates()
        {
            if (!UnityBridge.Device.IsMobile || UnityBridge.Context.BuildConfiguration.IsDebugBuild) //--- does not check for update on desktop platforms
                return UniRx.Observable.Return(UpdateType.None);
            
            
            return Networking.HttpRequest.Create(Singleton<GlobalConfiguration>.Instance.ConnectServer.MakeURL($"static/{UnityBridge.Context.BuildConfiguration.AppName}.apk_version"))
            .Timeout(TimeSpan.FromSeconds(5))
            .Select(response => int.Parse(new StreamReader(response.Body).ReadToEnd()))
            .Select(serverVersion => {
                Log.Information("Client Version: {v1}. Server Version: {v2}", UnityBridge.Context.BuildConfiguration.AppVersion, serverVersion);
                
                // Example: app version 41 with server version 42 gives Foreground; an equal or
                // lower server version gives None.
                return serverVersion > UnityBridge.Context.BuildConfiguration.AppVersion ? 
                    UpdateType.Foreground : UpdateType.None;
            })
            .Catch<UpdateType, Exception>(ex => {
                Log.Debug("Error in AutoUpdater: {ex}", ex.Message);
                return UniRx.Observable.Return(UpdateType.None);
            });
        }
        
        string UpdateAPKFilePath => UnityBridge.Storage.PersistentFilePath($"Updater/{UnityBridge.Context.BuildConfiguration.AppName}.apk");
        string PreUpdateVersionFilePath => UnityBridge.Storage.PersistentFilePath($"Updater/previousVersion");

        
        /// <summary>
        /// Must run before InstallAPK: the marker file written here is what CheckPostUpdate looks
        /// for once the new version starts.
        /// </summary>
        void PreUpdate()
        {
            System.IO.File.WriteAllText(PreUpdateVersionFilePath, UnityBridge.Context.BuildConfiguration.AppVersion.ToString());
            
            //--- backup database
            FileUtils.CopyDirectoryContents(UnityBridge.Storage.PersistentFilePath("Database/"), UnityBridge.Storage.PersistentFilePath($"Updater/Backups/{UnityBridge.Context.BuildConfiguration.AppVersion}/"));
        }

        public void CheckPostUpdate()
        {
            // No marker means no install was started by DownloadUpdate, or its migration has
            // already run.
            if (!System.IO.File.Exists(PreUpdateVersionFilePath)) 
                return;
            
            var previousVersion = int.Parse(System.IO.File.ReadAllText(PreUpdateVersionFilePath));
            var currentVersion = UnityBridge.Context.BuildConfiguration.AppVersion;
            
            Log.Information($"Applying Migration from {previousVersion} to {currentVersion}");

            Injector.ResolveAll<IAppUpdateListener>().ForEach(x => x.OnAppUpdated(previousVersion, currentVersion));

            // Deleting the marker after notifying the listeners makes the migration run once per
            // update.
            File.Delete(PreUpdateVersionFilePath);
            File.Delete(UpdateAPKFilePath);
        }
        
        public IObservable<FileDownload.Progress> DownloadUpdate()
        {
            var serverAddress = Singleton<GlobalConfiguration>.Instance.ConnectServer.MakeURL($"static/{UnityBridge.Context.BuildConfiguration.AppName}.apk");

            //--- conditionally allows download. if "wifi only" is turned off, skip wifi check
            var filter = NetworkStatus.HasWIFI.CombineLatest(AppSettings.DownloadOnlyWithWIFI, (hasWifi, onlyWifi) => hasWifi || !onlyWifi).ToReactiveProperty();

            // The filter property is disposed when the download completes or fails. On success the
            // database is backed up before the installer is launched, and errors are logged and
            // end the sequence without reaching subscribers.
            return FileDownload.Start(serverAddress, UpdateAPKFilePath, filter).DoOnTerminate(filter.Dispose).DoOnCompleted(() => {
                PreUpdate();
                AndroidUpdatePlugin.InstallAPK(UpdateAPKFilePath);
            }).CatchIgnore<FileDownload.Progress, Exception>(ex => Log.Error(ex)).ToReactiveProperty();            
        }
    }
}
