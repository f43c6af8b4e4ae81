/*
 * Runs the start-up sequence of the ScreenSpace view stack once application settings are loaded.
 * It loads a media module query, then a home module query, then the loading screen, each from the
 * completion callback of the step before. On a mobile first start both queries get true, and the
 * first-start flag is cleared after both are answered. On any other first start they get false,
 * both load levels are set to download on boot, and the flag is cleared at once.
 */
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.ScreenSpace
{
    using System;
    using Connect.DependencyInjection;
    using Connect.GUISupport;
    using Connect.Settings;
    using Connect.Startup.ViewModels;
    using Connect.ScreenSpace.ViewModels;

    using Zenject;

    public class ScreenSpaceViewStack : ViewStack
    {   
        /// <summary>
        /// Zenject fills these fields before it calls the [Inject] method Init, so both builders
        /// are ready there.
        /// </summary>
        [Inject]
        LoadingScreen.Builder LoadingScreenBuilder;
        
        [Inject]
        OptionalModuleLoadingQuery.Builder OptionalModuleLoadingQueryBuilder;
        
        public ScreenSpaceViewStack() : base("ScreenSpace")
        {
        }
                
        [Inject]
        void Init()
        {
            var appSettings = Injector.Resolve<AppSettings>();
            
            // Nothing is loaded until the settings report loaded, because the branches below read
            // IsFirstStart and write settings.
            appSettings.SettingsAreLoaded.FirstTrue().Subscribe(() =>
            {
                // On a mobile first start the flag stays set until both queries have called back
                // and the loading screen has been loaded.
                if(appSettings.IsFirstStart.Value && UnityBridge.Device.IsMobile)
                {
                    Load(OptionalModuleLoadingQueryBuilder.BuildMediaLoadingQueryVM(true, () => {
                        Load(OptionalModuleLoadingQueryBuilder.BuildHomeLoadingQueryVM(true, () => {
                            Load(LoadingScreenBuilder.Build());
                            
                            if(appSettings.IsFirstStart.Value)
                            {
                                appSettings.IsFirstStart.Value = false;
                            }
                        }));
                    }));
                }
                else if(appSettings.IsFirstStart.Value && !UnityBridge.Device.IsMobile)
                {
                    Load(OptionalModuleLoadingQueryBuilder.BuildMediaLoadingQueryVM(false, () => {
                        Load(OptionalModuleLoadingQueryBuilder.BuildHomeLoadingQueryVM(false, () => {
                            Load(LoadingScreenBuilder.Build());
                        }));
                    }));
                    
                    // This runs right after the first Load call returns, not from a callback. Both
                    // load levels are therefore ON_BOOT_DOWNLOAD and the flag is false before the
                    // user answers either query.
                    if(appSettings.IsFirstStart.Value)
                    {
                        appSettings.LoadLevelHome.Value = Connect.Persistence.Entities.LoadLevelLoadType.ON_BOOT_DOWNLOAD;
                        appSettings.LoadLevelMedia.Value = Connect.Persistence.Entities.LoadLevelLoadType.ON_BOOT_DOWNLOAD;
                        appSettings.IsFirstStart.Value = false;
                    } 
                }
                else
                    Load(OptionalModuleLoadingQueryBuilder.BuildMediaLoadingQueryVM(false, () => 
                        Load(OptionalModuleLoadingQueryBuilder.BuildHomeLoadingQueryVM(false, () =>  
                            Load(LoadingScreenBuilder.Build())))));
            });
            
        }
    }
}
