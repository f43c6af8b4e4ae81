/*
 * Stores one RSA public key per user as raw bytes, with an integer version.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class RSAPublicKey : Entity
	{
		[Key]
		public Guid UserID { get; set; }

		public byte[] PublicKey { get; set; }

		public int Version { get; set; }
	}
}
