/*
 * Serializable record of build settings; Context exposes one shared instance of it as a static
 * field.
 */
using System;

namespace Connect.UnityBridge
{
    [Serializable]
    public class BuildConfiguration
    {
        public string AppName;

        public int AppVersion;

        public string GitBranch;

        public bool IsDebugBuild;

        public bool IsReleaseBuild;
    }
}
