/*
 * Pairs a remote URL with its final local path and derives the temporary download path.
 */
namespace Connect.Files
{
	public struct Paths
	{
		public string RemoteURL { get; }
		public string LocalFilePath { get; }

		public Paths (string remoteURL, string localFilePath)
		{
			RemoteURL = remoteURL;
			LocalFilePath = localFilePath;
		}

		/// <summary>
		/// For example, "data.bin" downloads first into "data.bin.download".
		/// </summary>
		internal string LocalTempPath => this.LocalFilePath + ".download";
	}
}
