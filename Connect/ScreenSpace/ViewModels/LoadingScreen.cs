/*
 * Builds the view model for the loading screen, which shows either asset download status or level
 * loading progress. Build creates four boolean ReactiveProperties (force download, is downloading,
 * check for downloads, download failed) and passes the same instances to every helper. A change
 * made in one place, such as a click on the force-patch button, is therefore seen by the download
 * trigger, the progress text and the progress bar. GetDownloadProgress turns those flags into a
 * DownloadProgress stream that the text, the no-WIFI check and the bar all read. The background
 * texture and overlay text depend on a configuration flag that OpenOptionsCommand sets.
 */
using System;
using Connect.AssetLoader;
using Connect.Configuration;
using Connect.Files;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Networking;
using Connect.Startup;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;
using Extensions = UniRx.Extensions;
using Translator = Connect.Translation.Translator;

namespace Connect.ScreenSpace.ViewModels
{
    public partial class LoadingScreen : ViewModel
    {
        public ReactiveCommand OpenOptionsCommand { get; }
        public IReadOnlyReactiveProperty<Texture2D> BackgroundTexture { get; }
        public IReadOnlyReactiveProperty<string> ProgressText { get; }
        public FormElementProgressBar ProgressBar { get; }
        public FormElementLabelButton ForcePatchButton { get; }
        public IObservable<string> TextureOverlayLocalizedText { get; }
        public IObservable<string> SettingsButtonText { get; }

        /// <summary>
        /// Only stores the parts it is given; all reactive wiring between them is done by Builder
        /// before this constructor runs.
        /// </summary>
        public LoadingScreen(ReactiveCommand openOptionsCommand,
                             IReadOnlyReactiveProperty<Texture2D> backgroundTexture,
                             IReadOnlyReactiveProperty<string> progressText,
                             FormElementProgressBar progressBar,
                             FormElementLabelButton forcePatchButton,
                             IObservable<string> textureOverlayLocalizedText,
                             IObservable<string> settingsButtonText)
        {
            OpenOptionsCommand = openOptionsCommand;
            BackgroundTexture = backgroundTexture;
            ProgressText = progressText;
            ProgressBar = progressBar;
            ForcePatchButton = forcePatchButton;
            TextureOverlayLocalizedText = textureOverlayLocalizedText;
            SettingsButtonText = settingsButtonText;
        }

        internal partial class Builder
        {
            /// <summary>
            /// Zenject fills these fields after the Builder is constructed, so a Builder created
            /// with new has null services and Build fails when it first uses them.
            /// </summary>
            [Inject]
            private ILoadLevelAssetBundleProvider LoadLevelAssetBundleProvider;

            [Inject]
            private IAssetLoaderService AssetLoaderService;

            [Inject]
            private ScreenSpaceViewStack ScreenSpaceViewStack;

            [Inject]
            private LoadingOptions.Builder LoadingOptionsBuilder;

            public LoadingScreen Build()
            {
                // checkForDownloads starts as true, so a download check runs one frame after Build
                // without any outside trigger; the other flags start false.
                var forceDownload = new ReactiveProperty<bool>(false);
                var isDownloading = new ReactiveProperty<bool>(false);
                var checkForDownloads = new ReactiveProperty<bool>(true);
                var downloadFailed = new ReactiveProperty<bool>(false);
                var downloadProgress = GetDownloadProgress(forceDownload, checkForDownloads, isDownloading, downloadFailed);
                // ToReactiveProperty subscribes to the progress Subject at once, so no
                // WaitingForWIFI report pushed later is missed; it reads false until the first
                // progress value arrives.
                var noWIFIError = downloadProgress.Select(p => p.DownloadError == DownloadProgress.ErrorType.WaitingForWIFI)
                                                  .ToReactiveProperty(false);
                return new LoadingScreen(OpenOptionsCommand(),
                                         BackgroundTextureProvider(),
                                         GetProgressText(downloadProgress, downloadFailed, isDownloading, checkForDownloads),
                                         GetProgressBar(isDownloading, downloadProgress),
                                         GetForcePatchButton(noWIFIError, checkForDownloads, forceDownload),
                                         TextureOverlayLocalizedText(),
                                         SettingsButtonText());
            }

            /// <summary>
            /// Each invocation builds a fresh LoadingOptions view model and loads it onto the view
            /// stack, then sets the configuration flag that BackgroundTextureProvider and
            /// TextureOverlayLocalizedText read the next time a LoadingScreen is built.
            /// </summary>
            private ReactiveCommand OpenOptionsCommand()
            {
                return Command.Create(() =>
                {
                    ScreenSpaceViewStack.Load(LoadingOptionsBuilder.Build());
                    Singleton<GlobalConfiguration>.Instance.HasEverOpenedLoadingOptions.Set(true);
                });
            }

            /// <summary>
            /// The flag is read once with Get() and not observed, so the background is chosen at
            /// build time only. For example, on mobile with the flag false the settings hint
            /// texture is shown, and it stays until the screen is rebuilt.
            /// </summary>
            internal static IReadOnlyReactiveProperty<Texture2D> BackgroundTextureProvider()
            {
                if (Connect.UnityBridge.Device.IsMobile)
                {
                    if (Singleton<GlobalConfiguration>.Instance.HasEverOpenedLoadingOptions.Get())
                        return PhoneBackground.Texture;
                    else
                        return Connect.GUISupport.TextureUtils.LoadFromAsset("DefaultTextures/settings_hint_screen").ToReactiveProperty();
                }
                else
                {
                    if (Singleton<GlobalConfiguration>.Instance.HasEverOpenedLoadingOptions.Get())
                        return NotebookBackground.Texture;
                    else
                        return Connect.GUISupport.TextureUtils.LoadFromAsset("DefaultTextures/settings_hint_screen").ToReactiveProperty();
                }
            }

            /// <summary>
            /// Returns an empty string once options have been opened, otherwise the translated
            /// hint; like the background, this is decided once when the screen is built.
            /// </summary>
            internal static IObservable<string> TextureOverlayLocalizedText()
                => Singleton<GlobalConfiguration>.Instance.HasEverOpenedLoadingOptions.Get()
                       ? "".YieldObservable<string>()
                       : Translator.rtr("R.OpenOptionsOverlayText");

            /// <summary>
            /// rtr yields the translation as an observable. The mobile check here is
            /// Application.isMobilePlatform, not the Device.IsMobile check used for the background.
            /// </summary>
            internal static IObservable<string> SettingsButtonText()
                => Application.isMobilePlatform
                       ? Translator.rtr("R.SettingsBackButton")
                       : Translator.rtr("R.SettingsEscButton");

            internal IObservable<DownloadProgress> GetDownloadProgress(ReactiveProperty<bool> forceDownload,
                                                                       ReactiveProperty<bool> checkForDownloads,
                                                                       ReactiveProperty<bool> isDownloading,
                                                                       ReactiveProperty<bool> downloadFailed)
            {
                // A Subject only delivers values pushed after a subscriber attaches, so the
                // consumers set up in Build must subscribe before the first download starts one
                // frame later.
                var progressSubject = new Subject<DownloadProgress>();

                // Forcing a download raises the check flag, which feeds the start trigger below.
                forceDownload.WhereTrue().Subscribe(_ => checkForDownloads.Value = true);

                // Emits true only when a check is requested and no download is running. For
                // example, if check is true and downloading is false, StartDownload runs one frame
                // later. DelayFrame(1) keeps that call out of the notification that changed the
                // flags.
                checkForDownloads.CombineLatest(isDownloading, (check, downloading) => check && !downloading)
                                 .WhereTrue()
                                 .DelayFrame(1)
                                 .Subscribe(_ => StartDownload(forceDownload, checkForDownloads, isDownloading, downloadFailed, progressSubject));

                // Whenever the asset service reports that relevant assets are not downloaded, the
                // check flag is raised again, so a new download starts as soon as none is running.
                AssetLoaderService.HasDownloadedRelevantAssets().WhereFalse().Subscribe(i => checkForDownloads.Value = true);

                return progressSubject;
            }

            internal IReadOnlyReactiveProperty<string> GetProgressText(IObservable<DownloadProgress> downloadProgress,
                                                                       IReadOnlyReactiveProperty<bool> downloadFailed,
                                                                       IReadOnlyReactiveProperty<bool> isDownloading,
                                                                       IReadOnlyReactiveProperty<bool> checkForDownloads)
            {
                // A null DownloadError means no error and shows the formatted progress. Any enum
                // value not listed throws inside Select, which ends this stream with OnError.
                var downloadProgressText = downloadProgress.Select(p =>
                                                           {
                                                               switch (p.DownloadError)
                                                               {
                                                                   case DownloadProgress.ErrorType.WaitingForStart:
                                                                       return Translator.tr("R.WaitingForDownloadToStart");
                                                                   case DownloadProgress.ErrorType.WaitingForWIFI:
                                                                       return Translator.tr("R.WaitingForWIFI");
                                                                   case DownloadProgress.ErrorType.NoInternet:
                                                                       return Translator.tr("R.WaitingForInternetConnection");
                                                                   case null:
                                                                       return Translator.tr("R.DownloadingAssets") + " .. " + p.FormattedProgressLong;
                                                                   default:
                                                                       throw new ArgumentOutOfRangeException();
                                                               }
                                                           })
                                                           .ToReactiveProperty("");

                // Names the next prefab to load, for the phase after downloading.
                var loadingProgressText =
                    LoadLevelAssetBundleProvider
                        .LoadingProgress
                        .Select(p => Translator.tr("R.Loading", p.NextPrefabToLoad))
                        .ToReactiveProperty("");

                // Both text properties start as "", so CombineLatest can emit before any progress
                // arrives. Failure wins over everything; then checking or downloading shows the
                // download text. For example, fail=false, check=false and downloading=false show
                // the loading text.
                return Observable.CombineLatest(downloadFailed,
                                                 checkForDownloads,
                                                 isDownloading,
                                                 downloadProgressText,
                                                 loadingProgressText,
                                                 (fail, check, downloading, downloadText, loadingText) =>
                                                 {
                                                     if (fail)
                                                     {
                                                         return Translator.tr("R.FailedToDownloadAssets");
                                                     }
                                                     else if (check || downloading)
                                                     {
                                                         return downloadText;
                                                     }
                                                     else
                                                         return loadingText;
                                                 })
                                 .ToReactiveProperty("");
            }

            internal FormElementLabelButton GetForcePatchButton(IReadOnlyReactiveProperty<bool> noWIFIError,
                                                                IReadOnlyReactiveProperty<bool> checkForDownloads,
                                                                ReactiveProperty<bool> forceDownload)
            {
                // Clicking hides the button and sets forceDownload, which raises checkForDownloads
                // through the subscription in GetDownloadProgress.
                var labelButton = new FormElementLabelButton(Translator.tr("R.DownloadUsingMobileData"));
                labelButton.ClickCommand.Subscribe(() =>
                           {
                               labelButton.Hide();
                               forceDownload.Value = true;
                           });

                // Starts hidden so the button is not shown before the visibility stream first
                // emits.
                labelButton.Hide();

                // The button is visible only while the latest progress reports WaitingForWIFI, the
                // server is reachable and no download has been forced.
                ObservableUtils
                    .AllTrue(noWIFIError, NetworkStatus.IsServerReachable, forceDownload.IsFalse())
                    .Subscribe(labelButton.IsVisible);

                return labelButton;
            }

            /// <summary>
            /// Gives the progress bar one value in 0 to 1 for both phases: download progress while
            /// downloading, level loading progress otherwise.
            /// </summary>
            internal IReadOnlyReactiveProperty<float> GetProgressBarNormalizedValue(IReactiveProperty<bool> isDownloading,
                                                                                    IObservable<DownloadProgress> downloadProgress)
            {
                var normalizedDownloadProgress = downloadProgress.Select(p => p.NormalizedProgress);

                // 1f * forces float division. For example, 3 of 12 prefabs gives 0.25 instead of
                // the integer result 0. A total of 0 yields NaN or infinity.
                var normalizedLoadingProgress = LoadLevelAssetBundleProvider
                                                .LoadingProgress
                                                .Select(p => 1f * p.NumPrefabsLoadedInLoadLevel / p.NumPrefabsTotalInLoadLevel);

                // Switch drops the previous source whenever isDownloading changes, so only the
                // active phase drives the bar.
                return isDownloading
                       .Select(downloading => downloading ? normalizedDownloadProgress : normalizedLoadingProgress)
                       .Switch()
                       .ToReactiveProperty();
            }
        }
    }
}
