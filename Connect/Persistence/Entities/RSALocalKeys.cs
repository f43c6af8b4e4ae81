/*
 * Holds account and device RSA key pairs as raw bytes; the integer key is protected, so outside
 * code cannot set it.
 */
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class RSALocalKeys : Entity
	{
		[Key]
		protected int ID { get; set; }

		public byte[] AccountPublicKey { get; set; }
		public byte[] AccountPrivateKey { get; set; }

		public byte[] DevicePublicKey { get; set; }
		public byte[] DevicePrivateKey { get; set; }
	}
}
