/*
 * Implicit conversions between UnixTime and DateTime, with nullable forms that map null to null in
 * both directions.
 */
using System;

namespace Connect.Shared.ProtoMessages
{
	/// <summary>
	/// A point in time as milliseconds since 1970-01-01 UTC; converts to and from DateTime (UTC).
	/// </summary>
	public sealed partial class UnixTime
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static implicit operator UnixTime(DateTime dateTime)
		{
			// Local times are shifted to UTC; Unspecified ones are taken as already UTC.
			var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
			// Integer division drops ticks below a millisecond, e.g. 15,000 ticks past the epoch
			// give 1 ms.
			return new UnixTime { Milliseconds = (utc.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond };
		}

		public static implicit operator UnixTime(DateTime? dateTime) => dateTime.HasValue ? (UnixTime) dateTime.Value : null;

		public static implicit operator DateTime(UnixTime unixTime) =>
			new DateTime(Epoch.Ticks + unixTime.Milliseconds * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);

		public static implicit operator DateTime?(UnixTime unixTime) => unixTime is null ? (DateTime?) null : (DateTime) unixTime;
	}
}
