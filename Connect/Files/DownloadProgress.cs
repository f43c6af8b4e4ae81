/*
 * Immutable snapshot of download progress: byte counts, transfer rate and an optional waiting
 * reason, with derived fractions and display strings. Callers fill it once through the
 * constructor, and the properties compute percentages and unit-scaled text from those values on
 * each read.
 */
using UnityEngine;

namespace Connect.Files
{
    public class DownloadProgress
    {
		/// <summary>
		/// WaitingForStart and WaitingForWIFI are aliases with the same underlying values as
		/// InQueue and NoWIFI, so comparing either name gives the same result.
		/// </summary>
		public enum ErrorType
		{
			InQueue,
			NoWIFI,
			NoInternet,
			WaitingForStart = InQueue,
			WaitingForWIFI = NoWIFI
		}

        public long BytesDownloaded { get; }
        public long BytesTotal { get; }
        public long BytesDownloadedPerSecond { get; }
		public ErrorType? DownloadError { get; }

		public DownloadProgress (long bytesDownloaded, long bytesTotal, long bytesDownloadedPerSecond, ErrorType? downloadError)
		{
			BytesDownloaded = bytesDownloaded;
			BytesTotal = bytesTotal;
			BytesDownloadedPerSecond = bytesDownloadedPerSecond;
			DownloadError = downloadError;
		}

		/// <summary>
		/// Float division, so a BytesTotal of zero yields NaN or infinity instead of throwing.
		/// </summary>
		public float NormalizedProgress => (float)BytesDownloaded / BytesTotal;
		/// <summary>
		/// Rounds to a whole percent, e.g. 0.456 becomes 45.6 and then "46%".
		/// </summary>
		public string FormattedProgressShort => Mathf.Round(NormalizedProgress * 100f) + "%";

		/// <summary>
		/// Picks one unit from the total size and scales both counts by it. Example: total
		/// 5,000,000 is above 1,048,576, so "MB" is used; 2,621,440 downloaded gives 2 and the
		/// total gives 4 through integer division, so the text starts "2/4 MB". A zero total drops
		/// the count part and leaves only the rate.
		/// </summary>
		public string FormattedProgressLong
		{
			get
			{
				string unitBytesDownloaded = "B";
				int unitDivisor = 1;

				if (BytesTotal > 1024 * 1024)
				{
					unitBytesDownloaded = "MB";
					unitDivisor = 1024 * 1024;
				}
				else if (BytesTotal > 1024)
				{
					unitBytesDownloaded = "kB";
					unitDivisor = 1024;
				}

				int bytesDownloaded = (int)(BytesDownloaded / unitDivisor);
				int bytesTotal = (int)(BytesTotal / unitDivisor);
				string progress = bytesTotal > 0 ? $"{bytesDownloaded}/{bytesTotal} {unitBytesDownloaded}" : "";
				// The rate is always in MB and truncated to two decimals: 1,572,864 B/s times 100,
				// divided by 1,048,576, gives 150, and dividing by 100.0 gives 1.5.
				double downloadRate = ((int)((100 * BytesDownloadedPerSecond) / (1024 * 1024))) / 100.0;
				return $"{progress} ({downloadRate} MB/s)";
			}
		}
    }
}
