using System;

namespace Connect.Shared.ProtoMessages
{
	/// <summary>
	/// Address of an actor: Address names the host ("user:{userID}" for a client, "server" for the Connect server,
	/// "nohost" before login), Id the actor on that host. Messages are sent through the Tell/Request extensions
	/// of Connect.Actors.
	/// </summary>
	public sealed partial class PID
	{
		public const string ServerAddress = "server";

		/// <summary>Address of this client; set to "user:{userID}" on login.</summary>
		public static string LocalAddress { get; set; } = "nohost";

		/// <summary>
		/// LocalAddress is read at call time, so PIDs made before login keep "nohost" and do not
		/// follow a later change of address.
		/// </summary>
		public static PID Local(string name) => new PID { Address = LocalAddress, Id = name };

		public static PID User(Guid userID, string name) => new PID { Address = $"user:{userID}", Id = name };

		/// <summary>
		/// All server actors share the single ServerAddress host; only Id tells them apart.
		/// </summary>
		public static PID Server(string name) => new PID { Address = ServerAddress, Id = name };
	}
}
