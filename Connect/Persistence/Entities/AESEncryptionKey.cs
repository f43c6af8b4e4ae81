/*
 * Stores raw AES key bytes for each receiver, one row per ReceiverID, as the table's identifier.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class AESEncryptionKey : Entity
	{
		[Key] public Guid ReceiverID { get; set; }
		public byte[] Key { get; set; }
	}
}
