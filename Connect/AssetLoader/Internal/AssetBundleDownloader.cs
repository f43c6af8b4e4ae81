/*
 * Downloads asset bundles and their transitive dependencies from the configured server into
 * persistent storage, and hands out locked bundle wrappers. Each requested path first resolves its
 * .manifest, reading the local copy or else fetching the server copy and saving it. The YAML
 * Dependencies list in that manifest is parsed into relative paths, which are resolved recursively
 * into wrappers looked up through _wrapperCache. DownloadAssetBundles gathers the whole tree,
 * keeps only the wrappers not yet started and downloads them as one batch. Each wrapper's status
 * moves from NotStarted to InProgress to Finished, and overall progress is published.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connect.Configuration;
using Connect.Networking;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.Assertions;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using YamlDotNet.RepresentationModel;
using static Connect.Networking.FileDownload;
using Log = Connect.Logging.Log;

namespace Connect.AssetLoader.Internal
{
  [Obsolete("Superceded by AssetBundleDownloader2 - still required for interaction with AssetBundleWrapper though :(")]
  class AssetBundleDownloader
  {
    readonly ReactiveCache<string, AssetBundleWrapper> _wrapperCache = new ReactiveCache<string, AssetBundleWrapper>();

    /// <summary>
    /// Holds the latest overall progress while a batch runs, and is reset to null when that batch
    /// is cancelled.
    /// </summary>
    public ReactiveProperty<Progress?> CurrentDownloadProgress { get; } = new ReactiveProperty<Progress?>();

    /// <param name="relativePaths">Paths of asset bundle in assets folder independent of config</param>
    public IObservable<Progress> DownloadAssetBundles(params string[] relativePaths)
    {
      // Distinct keeps a bundle shared by several requested paths from being downloaded twice.
      // Wrappers already InProgress or Finished are dropped, so a later call skips them.
      return relativePaths.Select(GetOrCreateWrapper)
          .WhenAll() // <- defer until all dependencies are resolved
          .Select(wrappers => wrappers.Flatten(w => w.Dependencies)
            .Distinct()
            .Where(wrapper => wrapper.DownloadStatus.Value == AssetBundleWrapper.DownloadStatusType.NotStarted)
            .ToList())
          .Then(AttemptDownload);
    }

    IObservable<Progress> AttemptDownload(List<AssetBundleWrapper> wrappers)
    {
      // Wrappers are marked InProgress before the download starts, so an overlapping
      // DownloadAssetBundles call filters them out.
      wrappers.ForEach(wrapper => wrapper.DownloadStatus.Value = AssetBundleWrapper.DownloadStatusType.InProgress);

      var pathPairs = wrappers
        .Select(wrapper => new PathPair {SourcePath = wrapper.CloudFilePath, DestinationPath = wrapper.LocalFilePath})
        .ToList();

      var downloadState = new Subject<SingleFileProgress>();

      // A wrapper becomes Finished as soon as its own file completes, not when the whole batch
      // ends. It is matched by destination path, and Single throws if two wrappers share a local
      // path.
      downloadState
        .Where(p => p.Finished)
        .Select(p => wrappers.Single(wrapper => wrapper.LocalFilePath == p.Paths.DestinationPath))
        .Subscribe(wrapper => wrapper.DownloadStatus.Value = AssetBundleWrapper.DownloadStatusType.Finished);

      return FileDownload.StartOrResumeMultiple(pathPairs, downloadState, null)
        .Do(p => CurrentDownloadProgress.Value = p)
        .DoOnCancel(() =>
        {
          // On cancellation only unfinished wrappers revert to NotStarted. Completed files stay
          // Finished, so a later call retries just the rest.
          wrappers.Where(wrapper => wrapper.DownloadStatus.Value == AssetBundleWrapper.DownloadStatusType.InProgress)
            .ForEach(wrapper => wrapper.DownloadStatus.Value = AssetBundleWrapper.DownloadStatusType.NotStarted);
          CurrentDownloadProgress.Value = null;
        });
    }


    static IObservable<byte[]> GetLocalManifestBytes(string relativePath)
    {
      // The local manifest is preferred. Otherwise the server copy is fetched and written to the
      // local path, so the next lookup reads it from disk.
      string localManifest = Manifest(Local(relativePath));
      if (File.Exists(localManifest))
          return File.ReadAllBytes(localManifest).YieldObservable();
      {
        string cloudManifest = Manifest(Cloud(relativePath));

        return ObservableWWW.GetAndGetBytes(cloudManifest)
            .DoOnError(error => Log.Error("Unable to access {manifestURL}", cloudManifest))
            .Do(bytes => File.WriteAllBytes(localManifest, bytes));
      }
    }

    IObservable<AssetBundleWrapper> GetOrCreateWrapper(string relativePath)
      => _wrapperCache.Lookup(relativePath, () =>
        GetLocalManifestBytes(relativePath)
          .Select(ParseDependencies)
          .Then(dependencyPaths => dependencyPaths.Select(GetOrCreateWrapper).WhenAll()
            .Select(deps => new AssetBundleWrapper(relativePath, deps))));

    public IObservable<IAssetBundle> LoadAssetBundle(string relPath, bool loadAllAssets)
    {
      // Resolving the wrapper also resolves its dependency wrappers before the bundle is locked;
      // loadAllAssets is passed through unchanged.
      return GetOrCreateWrapper(relPath).Then(ab => ab.Lock(loadAllAssets));
    }


    //
    // Path and URL utils
    //
    private static string Platform => Device.IsMobile ? "Android" : "Standalone";
    private static string GitBranch => Context.BuildConfiguration.GitBranch;
    
    /// <summary>
    /// Local and cloud paths share the branch/platform layout, so a relative path maps to the same
    /// suffix in both.
    /// </summary>
    static string Local(string relPath) => Storage.PersistentFilePath($"AssetBundles/{GitBranch}/{Platform}/{relPath}");
    static string Cloud(string relPath) => $"{Singleton<GlobalConfiguration>.Instance.ConnectServer.Protocol}://{Singleton<GlobalConfiguration>.Instance.ConnectServer.URL}:{Singleton<GlobalConfiguration>.Instance.ConnectServer.Port}/static/AssetBundles/{GitBranch}/{Platform}/{relPath}";
    static string Manifest(string path) => path + ".manifest";

    static string[] ParseDependencies(byte[] manifestBytes)
    {
      var yaml = new YamlStream();
      using (var ms = new MemoryStream(manifestBytes))
      using (var sr = new StreamReader(ms))
        yaml.Load(sr);

      var root = yaml.Documents[0].RootNode;
      var seq = (YamlSequenceNode) root["Dependencies"];

      return seq.Children.Select(child =>
      {
        var s = (YamlScalarNode) child;
        string assetPathInProject = s.Value;
        string[] split = assetPathInProject.Split(new []{ '/' });

        // A dependency looks like Assets/AssetBundles/x/Android/ui/menu. The loop finds
        // Assets/AssetBundles, checks the platform segment three places later and returns what
        // follows, here ui/menu. The bound Length-3 keeps split[i+3] in range.
        for (int i = 0; i < split.Length-3; i++)
        {
          if (split[i] == "Assets" && split[i+1] == "AssetBundles")
          {
            Assert.That(split[i+3] == "Android" || split[i+3] == "Standalone");
            return split.Skip(i+4).JoinStrings("/");
          }
        }

        // A dependency path without that layout throws, which fails the whole parse.
        throw new InvalidDataException();
      })
      .Where((string depPath) => depPath != "temp/notused_package")
      .ToArray();
    }

    public bool HasAssetBundles(string[] relativePaths)
    {
      // Only checks that each bundle file exists locally; manifests and dependencies are not
      // checked.
      return relativePaths.Select(Local).All(File.Exists);
    }
  }
}
