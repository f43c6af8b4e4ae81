/*
 * Decides which asset bundles and their dependencies must be fetched from the cloud, and hands
 * them to the file service. For each requested relative path it compares the local manifest with
 * the cloud manifest, records an InitProbe in a static cache keyed by path, and recurses into
 * every dependency listed in either manifest. Once every probe completes, the whole cache is
 * folded into one InitAllResult. That result either aborts with CriticalFailureException or yields
 * the paths whose bundle and manifest are downloaded. Because the cache is static, all instances
 * share the probes and reuse them across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Files;
using Connect.Logging;
using Connect.Utilities;
using Connect.Utilities.Collections;
using UniRx;
using Unit = UniRx.Unit;
using YamlDotNet.RepresentationModel;
using Zenject;
using Observable = UniRx.Observable;

namespace Connect.AssetLoader.Internal
{
    internal class AssetBundleDownloader2
    {
        /// <summary>
        /// Keyed by relative path and filled by Init, then read in full by CaptureInitAllResult, so
        /// every path probed by any earlier call also takes part in later results.
        /// </summary>
        private static readonly Dictionary<string, IObservable<InitProbe>> _initProbes = new Dictionary<string, IObservable<InitProbe>>();

        /// <summary>
        /// Set by Zenject field injection after construction; DownloadAssetBundles needs it before
        /// its download step runs.
        /// </summary>
        [Inject]
        private IFileService FileService;

        public List<string> ExistingPrefabs { get; }
        /// <summary>
        /// Receives only the top-level relative paths of a finished download, not the dependencies
        /// found while probing; paths listed here are dropped from later download lists.
        /// </summary>
        public ReactiveList<string> DownloadedPrefabs { get; } = new ReactiveList<string>();

        public AssetBundleDownloader2()
        {
            // Lists local files under the local root, keeping bundles and dropping their .manifest
            // companions.
            ExistingPrefabs = FileUtils.GetFilesInDirectoryRecursive(Paths.Local(""), true)
                .Where(relPath => !relPath.EndsWith(".manifest"))
                .ToList();
        }

        /// <summary>
        /// Probes first, then downloads; each path to fetch yields two transfers, the bundle and
        /// its manifest, each mapped from its cloud location to its local one.
        /// </summary>
        public IObservable<DownloadProgress> DownloadAssetBundles(IEnumerable<string> relativePaths, bool forceDownload)
        {
            return InitAll(relativePaths)
                .Then(result =>
                {
                    // Aborts the whole batch when some path still needs a download and some probe
                    // failed to reach the server, even if those are different paths.
                    if (result.CriticalFailure)
                    {
                        throw new CriticalFailureException();
                    }

                    Connect.Files.Paths[] paths = result.RelPathsToDownload
                        .Where(relPath => !DownloadedPrefabs.Value.Contains(relPath))
                        .SelectMany(relPath => new[] { new Connect.Files.Paths(Paths.Cloud(relPath), Paths.Local(relPath)),
                                                       new Connect.Files.Paths(Paths.Manifest(Paths.Cloud(relPath)),
                                                                               Paths.Manifest(Paths.Local(relPath)))})
                        .ToArray();
                    
                    return FileService.DownloadFiles(paths, forceDownload);
                })
                .DoOnCompleted(() => DownloadedPrefabs.Append(relativePaths));
        }
        
        private IObservable<InitAllResult> InitAll(IEnumerable<string> relPaths)
        {
            // Waits for every requested path and, through Init, all of its dependencies before the
            // cache is summarised.
            return Observable.WhenAll(relPaths.Select(Init))
                .Then(_ => CaptureInitAllResult());
        }

        private IObservable<InitAllResult> CaptureInitAllResult()
        {
            // Pairs each cached probe with its path; ToDictionary below meets no duplicate key
            // because the cache holds one entry per path.
            return Observable.WhenAll(_initProbes.Select(kv => kv.Value.Select(ip => new {relPath = kv.Key, initProbe = ip})))
                .Select(all =>
                {
                    var result = new InitAllResult
                                 {
                                     LocalDependencies = all.ToDictionary(a => a.relPath, a => a.initProbe.LocalDependencies ),
                                     CloudDependencies = all.ToDictionary(a => a.relPath, a => a.initProbe.CloudDependencies)
                                 };

                    IEnumerable<InitializationState> allStates = all.Select(a => a.initProbe.State);

                    // Example: one NeedsDownload probe plus an unrelated MaybeOutdatedButFailure
                    // probe makes both flags true, so CriticalFailure is set.
                    var atLeastOneNeedsDownload = allStates.Any(s => s == InitializationState.NeedsDownload || s == InitializationState.NeedsDownloadButFailure);
                    var atLeastOneFailure = allStates.Any(s => s == InitializationState.NeedsDownloadButFailure || s == InitializationState.MaybeOutdatedButFailure);
                
                    result.CriticalFailure = atLeastOneNeedsDownload && atLeastOneFailure;

                    // Only missing or changed bundles are fetched; UpToDate bundles and both
                    // failure states are left alone.
                    result.RelPathsToDownload = all
                        .Where(a => a.initProbe.State == InitializationState.NeedsDownload || a.initProbe.State == InitializationState.CanUpdate)
                        .Select(a => a.relPath)
                        .ToArray();

                    return result;
                });
        }
        
        private IObservable<Unit> Init(string relPath)
        {
            // A cached path returns only its own probe result, without waiting on its dependencies
            // again, since the first call already started them.
            if (_initProbes.TryGetValue(relPath, out IObservable<InitProbe> probeObs))
            {
                return probeObs.SelectUnit();
            }
            
            // The probe is cached before its dependencies are visited, so a repeated or cyclic
            // dependency stops at the lookup above instead of recursing forever.
            probeObs = ParseInitializationStateAndDependencies(relPath).ToAsyncSubject();
            _initProbes[relPath] = probeObs;

            // Recurses into the union of local and cloud dependencies, so a dependency dropped
            // from the cloud manifest is still probed.
            return probeObs
                .Select(pr => pr.LocalDependencies.Concat(pr.CloudDependencies))
                .SelectEach(Init)
                .Then(observables => Observable.WhenAll(observables));
        }
        
        private static IObservable<InitProbe> ParseInitializationStateAndDependencies(string relPath)
        {
            var cloudPath = Paths.Cloud(relPath);
            var localPath = Paths.Local(relPath);
            
            var cloudManifestPath = Paths.Manifest(cloudPath);
            var localManifestPath = Paths.Manifest(localPath);

            // prefabs can have .unity3d as an extension, so just check if assetbundle file exists
            bool hasLocal = File.Exists(localManifestPath) && File.Exists(localPath);
            // localBytes stays null when either file is missing; ParseDependencies then returns an
            // empty array instead of throwing.
            byte[] localBytes = hasLocal ? File.ReadAllBytes(localManifestPath) : null;
            string[] localDependencies = new string[0];
            try
            {
                localDependencies = ParseDependencies(localBytes);
            }
            catch (Exception)
            {
                // A manifest that fails to parse is deleted and the bundle treated as absent, so
                // the state below becomes NeedsDownload or NeedsDownloadButFailure.
                Log.Error("Corrupted AssetBundle {relPath}, deleting it", relPath);
                File.Delete(localManifestPath);
                hasLocal = false;
                localBytes = null;
            }

            // Any failure fetching the cloud manifest becomes null, which marks the cloud copy as
            // unavailable rather than failing the probe.
            return ObservableWWW.GetAndGetBytes(cloudManifestPath)
                .Catch((Exception ex) => Observable.Return((byte[])null))
                .Select(cloudBytes =>
                        {
                            bool hasCloud = cloudBytes != null;
                            InitializationState state;
                            
                            // No local and no cloud gives NeedsDownloadButFailure, local only
                            // gives MaybeOutdatedButFailure, cloud only gives NeedsDownload; with
                            // both, byte-identical manifests give UpToDate and any difference
                            // gives CanUpdate.
                            if (!hasLocal && !hasCloud)
                            {
                                Log.Warning("Can't download {relPath} from server", relPath);
                                state = InitializationState.NeedsDownloadButFailure;
                            }
                            else if (hasLocal && !hasCloud)
                            {
                                Log.Warning("Has local {relPath} but can't download version from server", relPath);
                                state = InitializationState.MaybeOutdatedButFailure;
                            }
                            else if (!hasLocal && hasCloud)
                            {
                                Log.Information("Hasn't local {relPath} but can download from server", relPath);
                                state = InitializationState.NeedsDownload;
                            }
                            else if (localBytes.SequenceEqual(cloudBytes))
                            {
                                Log.Information("Has {relPath} and uptodate", relPath);
                                state = InitializationState.UpToDate;
                            }
                            else
                            {
                                state = InitializationState.CanUpdate;
                            }

                            // Cloud dependencies are parsed here, so a malformed cloud manifest
                            // errors this observable and is logged below.
                            return new InitProbe
                                   {
                                       State               = state,
                                       LocalDependencies   = localDependencies,
                                       CloudDependencies   = ParseDependencies(cloudBytes)
                                   };
                        })
                .DoOnError(ex => Log.Error("Error parsing {relPath}: {error}", relPath, ex));
        }

        /// <summary>
        /// Reads the Dependencies sequence from the root mapping of the manifest's first YAML
        /// document and turns each absolute entry into a path relative to the bundle root.
        /// </summary>
        private static string[] ParseDependencies(byte[] manifestBytes)
        {
            if (manifestBytes == null)
            {
                return new string[0];
            }

            var yaml = new YamlStream();
            using (MemoryStream ms = new MemoryStream(manifestBytes))
            using (StreamReader sr = new StreamReader(ms))
            {
                yaml.Load(sr);
            }

            var mapping = (YamlMappingNode)yaml.Documents[0].RootNode;
            var sequence = (YamlSequenceNode)mapping["Dependencies"];
            
            return sequence.Children.Select(child =>
                                            {
                                                var scalar = (YamlScalarNode)child;

                                                var value = scalar.Value;
                                                var parts = value.Split('/');

                                                // The bound keeps parts[i + 3] in range. Example:
                                                // /x/Assets/AssetBundles/b/Android/ui/menu splits
                                                // into eight parts, matches at i = 2, checks that
                                                // parts[5] is Android and returns ui/menu.
                                                for (int i = 0; i < parts.Length - 3; i++)
                                                {
                                                    if (parts[i] == "Assets" && parts[i + 1] == "AssetBundles")
                                                    {
                                                        Assert.That(parts[i + 3] == "Android" || parts[i + 3] == "Standalone");
                                                        string depPath = parts.Skip(i + 4).JoinStrings("/");
                                                        // Rejects rooted results and any .. segment, either
                                                        // of which would let the path leave the directory it
                                                        // is later joined to.
                                                        if (Path.IsPathRooted(depPath) || depPath.Split('/', '\\').Contains(".."))
                                                        {
                                                            throw new InvalidDataException();
                                                        }
                                                        return depPath;
                                                    }
                                                }
                        
                                                // An entry without an Assets/AssetBundles pair in a
                                                // usable position fails the whole manifest.
                                                throw new InvalidDataException();
                                            })
                .Where(depPath => depPath != "temp/notused_package")
                .ToArray();
        }

        /// <summary>
        /// Summary of the whole probe cache; CriticalFailure and RelPathsToDownload drive
        /// DownloadAssetBundles.
        /// </summary>
        private struct InitAllResult
        {
            public bool CriticalFailure;
            public string[] RelPathsToDownload;
            public Dictionary<string, string[]> LocalDependencies;
            public Dictionary<string, string[]> CloudDependencies;
        }
        
        /// <summary>
        /// One path's comparison result plus the dependencies named by each manifest, empty when
        /// that manifest is absent.
        /// </summary>
        private struct InitProbe
        {
            public InitializationState State;
            public string[] LocalDependencies;
            public string[] CloudDependencies;
        }
        
        /// <summary>
        /// Only the two ButFailure states count as failures, and only NeedsDownload and CanUpdate
        /// lead to a download.
        /// </summary>
        private enum InitializationState
        {
            NeedsDownloadButFailure,
            MaybeOutdatedButFailure,
            NeedsDownload,
            CanUpdate,
            UpToDate,
        }
    }
}
