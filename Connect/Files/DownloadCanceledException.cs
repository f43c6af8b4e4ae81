/*
 * Exception that signals a download was canceled before it finished.
 */
using System;

namespace Connect.Files
{
	public class DownloadCanceledException : Exception
	{
		public DownloadCanceledException () {}
	}
}
