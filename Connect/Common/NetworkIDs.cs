namespace Connect.Common
{
	/// <summary>
	/// Constants for protocol IDs of contact networks.
	/// </summary>
	public static class NetworkIDs
	{
		/// <summary>
		/// NetworkUser compares these with ordinal, case-sensitive equality, so the exact casing
		/// matters.
		/// </summary>
		public const string Connect = "CONNECT";
		public const string SMS = "SMS";
		public const string Email = "EMAIL";
		public const string Facebook = "FACEBOOK";
		public const string WhatsApp = "WHATSAPP";
	}
}
