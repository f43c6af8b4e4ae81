/*
 * Stores raw AES key bytes for each sender, one row per SenderID, as the table's identifier.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class AESDecryptionKey : Entity
	{
		[Key] public Guid SenderID { get; set; }
		public byte[] Key { get; set; }
	}
}
