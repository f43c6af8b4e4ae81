/*
 * Pairs a network ID with that network's user ID in an immutable value type whose equality
 * compares both strings ordinally. Connect users keep their Guid as a string, and
 * FromConnectUserID and ConnectUserID convert between the two forms.
 */
using System;

namespace Connect.Common
{
	/// <summary>
	/// Identifies a message recipient (contact) on a particular platform.
	/// </summary>
	public struct NetworkUser
	{
		public string NetworkID { get; }
		public string NetworkUserID { get; }

		public NetworkUser (string networkID, string networkUserID)
		{
			NetworkID = networkID;
			NetworkUserID = networkUserID;
		}

		public static NetworkUser FromConnectUserID (Guid connectUserID) =>
			new NetworkUser(NetworkIDs.Connect, connectUserID.ToString());

		/// <summary>
		/// Parses the stored string back; for a Connect network whose user ID is not a Guid, the
		/// Guid constructor throws instead of returning null.
		/// </summary>
		public Guid? ConnectUserID =>
			NetworkID == NetworkIDs.Connect ? new Guid(NetworkUserID) : (Guid?)null;

		/// <summary>
		/// A default NetworkUser has both strings null and is invalid.
		/// </summary>
		public bool IsValid => NetworkID != null && NetworkUserID != null;

		public bool Equals (NetworkUser other)
		{
			return string.Equals(NetworkID, other.NetworkID) && string.Equals(NetworkUserID, other.NetworkUserID);
		}

		public override bool Equals (object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is NetworkUser && Equals((NetworkUser)obj);
		}

		public override int GetHashCode ()
		{
			unchecked
			{
				return ((NetworkID != null ? NetworkID.GetHashCode() : 0) * 397) ^ (NetworkUserID != null ? NetworkUserID.GetHashCode() : 0);
			}
		}

		public static bool operator == (NetworkUser left, NetworkUser right) => left.Equals(right);
		public static bool operator != (NetworkUser left, NetworkUser right) => !left.Equals(right);
	}
}
