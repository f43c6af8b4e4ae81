/*
 * Subscribes at pre-login startup to the update-check result. Foreground shows the
 * update-in-progress screen, whose builder starts the download, and None runs the post-update
 * migration check; Background is ignored here.
 */
using Connect.Common.Interfaces;
using Connect.AutoUpdater.ViewModels;
using Connect.ScreenSpace;
using UniRx;
using Zenject;

namespace Connect.AutoUpdater.Internal
{
    internal class Initializer : IInitializePreLogin
    {
        [Inject] AutoUpdaterService AutoUpdaterService;
        [Inject] ScreenSpaceViewStack ScreenSpaceViewStack; 
        [Inject] UpdateInProgress.Builder UpdateInProgressBuilder;
        
        public void Initialize() 
        {
            AutoUpdaterService.Update.Subscribe(t =>
            {
                if(t == UpdateType.Foreground)
                    ScreenSpaceViewStack.Load(UpdateInProgressBuilder.Build());
                
                if(t == UpdateType.None)
                    AutoUpdaterService.CheckPostUpdate();
            });
        }
    }    
}
