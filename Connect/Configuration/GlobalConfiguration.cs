/*
 * Keeps application settings as typed properties backed by a YAML file in persistent storage,
 * reached through a singleton instance. Each Property reads its value from the YAML at a key path
 * when it is built and falls back to a given default if that read throws. Set updates both the
 * in-memory value and the YAML. The nested groups build their properties against the outer
 * instance passed to them. Graphics defaults come from a probe of video memory and platform rather
 * than from constants.
 */
using System;
using Connect.Utilities;
using Connect.Logging;

namespace Connect.Configuration
{
    public class GlobalConfiguration : Singleton<GlobalConfiguration>
    {
        public readonly ConnectServerT ConnectServer;
        public readonly ElasticSearchT ElasticSearch;
        public readonly SeqT Seq;
        public readonly GraphicsT Graphics;

        public readonly Property<String> SelectedLanguage;
        public readonly Property<LogLevel> LogLevel;
        public readonly Property<bool> HasEverOpenedLoadingOptions; // Yes, "ever" is here intentionally

        /// <summary>
        /// Field initializers run before the constructor body, so this YAML object already exists
        /// when each Property constructor below reads from it.
        /// </summary>
        readonly YAML YAML = new YAML(
            UnityBridge.Storage.PersistentFilePath("config.yaml"));

        /// <summary>
        /// Private, so instances come only through the Singleton base. Each group receives this
        /// instance and reads its own key paths independently of the others.
        /// </summary>
        private GlobalConfiguration()
        {
            this.ConnectServer = new ConnectServerT(this);
            this.ElasticSearch = new ElasticSearchT(this);
            this.Seq = new SeqT(this);
            this.Graphics = new GraphicsT(this);

            this.SelectedLanguage = new Property<String>(this, "English",
                new[] { "SelectedLanguage" });

            this.LogLevel = new Property<LogLevel>(this, Connect.Logging.LogLevel.Information,
                new[] { "LogLevel" });

            this.HasEverOpenedLoadingOptions = new Property<bool>(this, false,
                new[] { "HasEverOpenedLoadingOptions" });
        }

        // Server
        public class ConnectServerT
        {
            /// <summary>
            /// Port is kept as a string here, while the other groups use int. MakeURL formats it as
            /// text either way.
            /// </summary>
            public readonly Property<string> Protocol, URL, Port;
            public readonly Property<string> WebsocketProtocol;
            public readonly Property<bool> SimulateOfflineEnvironment;

            internal ConnectServerT(GlobalConfiguration cfg)
            {
                this.Protocol = new Property<string>(cfg, "https",
                    new[] { "ConnectServer", "Protocol" });

                this.URL = new Property<string>(cfg, "server03.vendor.example",
                    new[] { "ConnectServer", "URL" });

                this.Port = new Property<string>(cfg, "443",
                    new[] { "ConnectServer", "Port" });

                this.WebsocketProtocol = new Property<string>(cfg, "wss",
                    new[] { "ConnectServer", "WebsocketProtocol" });

                this.SimulateOfflineEnvironment = new Property<bool>(cfg, false,
                    new[] { "ConnectServer", "SimulateOfflineEnvironment" });
            }

            public String MakeURL(String subPath)
            {
                return String.Format("{0}://{1}:{2}/{3}",
                    this.Protocol, this.URL, this.Port, subPath);
            }
        }

        // ElasticSearch
        public class ElasticSearchT
        {
            public readonly Property<string> URL;
            /// <summary>
            /// Default 9200 is used only when no readable value exists at ElasticSearch/Port.
            /// </summary>
            public readonly Property<int> Port;

            internal ElasticSearchT(GlobalConfiguration cfg)
            {
                this.URL = new Property<string>(cfg, "server02.vendor.example",
                    new[] { "ElasticSearch", "URL" });

                this.Port = new Property<int>(cfg, 9200,
                    new[] { "ElasticSearch", "Port" });
            }
        }

        // Seq
        public class SeqT
        {
            public readonly Property<string> URL;
            public readonly Property<int> Port;

            internal SeqT(GlobalConfiguration cfg)
            {
                this.URL = new Property<string>(cfg, "localhost",
                    new[] { "Seq", "URL" });
                
                this.Port = new Property<int>(cfg, 5341,
                    new[] { "Seq", "Port" });
            }
        }

        // Graphics
        public class GraphicsT
        {
            public readonly Property<int> MasterTextureLimit;
            public readonly Property<bool> RealtimeReflections;
            public readonly Property<bool> PlanarReflections;
            public readonly Property<int> PlanarReflectionsUpdateNthFrame;
            
            public readonly Property<int> RecommendedMasterTextureLimit;
            public readonly Property<bool> RecommendedRealtimeReflections;
            public readonly Property<bool> RecommendedPlanarReflections;
            public readonly Property<int> RecommendedPlanarReflectionsUpdateNthFrame;

            /// <summary>
            /// Detection runs before any property is built, because the detected values serve as
            /// the defaults for all eight graphics properties.
            /// </summary>
            internal GraphicsT(GlobalConfiguration cfg)
            {
                RecommendedValues recommendedValues;
                this.DetectRecommendedValues(out recommendedValues);

                // A value already stored at this key takes precedence over the detected one.
                // Detection decides the value only when the key is missing or unreadable.
                this.MasterTextureLimit = new Property<int>(cfg, recommendedValues.masterTextureLimit,
                    new[] { "Graphics", "MasterTextureLimit" });

                this.RealtimeReflections = new Property<bool>(cfg, recommendedValues.useRealtimeReflections,
                    new[] { "Graphics", "RealtimeReflections" });

                this.PlanarReflections = new Property<bool>(cfg, recommendedValues.usePlanarReflections,
                    new[] { "Graphics", "PlanarReflections" });

                this.PlanarReflectionsUpdateNthFrame = new Property<int>(cfg, recommendedValues.planarReflectionsUpdateNthFrame,
                    new[] { "Graphics", "PlanarReflectionsUpdateNthFrame" });
                
                // The Recommended* properties start from the same detected values but live under
                // their own keys. Once written, they can diverge from the user-facing settings
                // above.
                this.RecommendedMasterTextureLimit = new Property<int>(cfg, recommendedValues.masterTextureLimit,
                    new[] { "Graphics", "RecommendedMasterTextureLimit" });
                
                this.RecommendedRealtimeReflections = new Property<bool>(cfg, recommendedValues.useRealtimeReflections,
                    new[] { "Graphics", "RecommendedRealtimeReflections" });
                
                this.RecommendedPlanarReflections = new Property<bool>(cfg, recommendedValues.usePlanarReflections,
                    new[] { "Graphics", "RecommendedPlanarReflections" });
                
                this.RecommendedPlanarReflectionsUpdateNthFrame = new Property<int>(cfg, recommendedValues.planarReflectionsUpdateNthFrame,
                    new[] { "Graphics", "RecommendedPlanarReflectionsUpdateNthFrame" });
            }
            
            /// <summary>
            /// Starts from fallback values (limit 1, no reflections, update every frame) and then
            /// picks the first memory tier that matches; graphicsMemorySize is in megabytes. For
            /// example, a mobile device with 1500 MB fails the first test and lands in the &gt;899
            /// tier: limit 0 with realtime reflections, and planar stays off. Any device with 199
            /// MB or less keeps limit 1. planarReflectionsUpdateNthFrame is 1 in every branch.
            /// </summary>
            private void DetectRecommendedValues(out RecommendedValues recommendedValues)
            {
                recommendedValues = new RecommendedValues();
                recommendedValues.masterTextureLimit = 1;
                recommendedValues.useRealtimeReflections = false;
                recommendedValues.usePlanarReflections = false;
                recommendedValues.planarReflectionsUpdateNthFrame = 1;
                
                int videoMemory = UnityEngine.SystemInfo.graphicsMemorySize;
                bool isMobile = UnityEngine.Application.isMobilePlatform;
                
                // Only this tier enables planar reflections, and it requires both more than 999 MB
                // and a non-mobile platform.
                if (videoMemory > 999 && !isMobile)
                {
                    recommendedValues.masterTextureLimit = 0;
                    recommendedValues.useRealtimeReflections = true;
                    recommendedValues.usePlanarReflections = true;
                }
                else if (videoMemory > 899)
                {
                    recommendedValues.masterTextureLimit = 0;
                    recommendedValues.useRealtimeReflections = true;
                }
                else if (videoMemory > 599)
                {
                    recommendedValues.masterTextureLimit = 1;
                    recommendedValues.useRealtimeReflections = false;
                }
                else if (videoMemory > 399)
                {
                    recommendedValues.masterTextureLimit = 2;
                    recommendedValues.useRealtimeReflections = false;
                }
                else if (videoMemory > 199)
                {
                    recommendedValues.masterTextureLimit = 3;
                    recommendedValues.useRealtimeReflections = false;
                }
            }
            
            /// <summary>
            /// Plain holder for the detected values, passed out of DetectRecommendedValues and read
            /// once by the GraphicsT constructor.
            /// </summary>
            internal class RecommendedValues
            {
                public int masterTextureLimit;
                public bool useRealtimeReflections;
                public bool usePlanarReflections;
                public int planarReflectionsUpdateNthFrame;
            }
        }
        
        /// <summary>
        /// Pairs a cached value with its key path in the owning configuration's YAML. Reads come
        /// from the cache, and writes go to both the cache and the YAML.
        /// </summary>
        public class Property<T>
        {
            private GlobalConfiguration Cfg;
            private T Value;
            /// <summary>
            /// Nested key names from the outermost to the innermost, for example Graphics then
            /// MasterTextureLimit. The same array is reused for every write.
            /// </summary>
            private String[] Path;

            internal Property(GlobalConfiguration cfg, T defaultValue, String[] path)
            {
                this.Cfg = cfg;
                this.Path = path;

                // Any exception from the read falls back to defaultValue, whatever its cause. The
                // default is kept only in memory and is not written back to the file.
                try
                {
                    this.Value = this.Cfg.YAML.Get<T>(path);
                }
                catch
                {
                    this.Value = defaultValue;
                }
            }

            public T Get()
            {
                return this.Value;
            }

            /// <summary>
            /// Memory is updated before the YAML write, so if that write throws, Get still returns
            /// the new value.
            /// </summary>
            public void Set(T value)
            {
                this.Value = value;

                this.Cfg.YAML.Set<T>(value, this.Path);
            }

            /// <summary>
            /// Lets a property be used directly as text, as MakeURL does. For a string property
            /// whose value is null, this call throws.
            /// </summary>
            public override String ToString()
            {
                return this.Value.ToString();
            }
        }
    }
}
