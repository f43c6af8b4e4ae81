/*
 * Builds the local storage path and the server URL for an asset bundle from the build's git branch
 * and platform folder, Android on mobile and Standalone otherwise. The matching manifest path is
 * made by appending .manifest.
 */
using UniRx;
using Connect.Utilities;
using Connect.Configuration;
using Connect.Networking;
using Connect.UnityBridge;

namespace Connect.AssetLoader.Internal
{
	static class Paths
	{
		public static string Platform => Device.IsMobile ? "Android" : "Standalone";
		public static string GitBranch => Context.BuildConfiguration.GitBranch;

		public static string Local(string relPath) { return Storage.PersistentFilePath($"AssetBundles/{GitBranch}/{Platform}/{relPath}"); }
		public static string Cloud(string relPath) { return Singleton<GlobalConfiguration>.Instance.ConnectServer.MakeURL($"static/AssetBundles/{GitBranch}/{Platform}/{relPath}"); }
		public static string Manifest(string path) { return path + ".manifest"; }
	}
}
