/*
 * Converts RSAParameters to a flat byte array and back. Each of the eight fields is written as a
 * 4-byte length followed by its bytes, in a fixed order that FromBytes reads back the same way.
 * Absent fields, as in a public-only key, are written with length zero and read back as null, so
 * one format carries both public and private keys.
 */
using System.IO;
using System.Security.Cryptography;

namespace Connect.Crypto.Internal
{
	public static class RSAKeyFormatter
	{
		public static byte[] ToBytes(this RSAParameters parameters)
		{
			var memStream = new MemoryStream();
			var writer = new BinaryWriter(memStream);

			writer.WriteWithLength(parameters.D);
			writer.WriteWithLength(parameters.DP);
			writer.WriteWithLength(parameters.DQ);
			writer.WriteWithLength(parameters.Exponent);
			writer.WriteWithLength(parameters.InverseQ);
			writer.WriteWithLength(parameters.Modulus);
			writer.WriteWithLength(parameters.P);
			writer.WriteWithLength(parameters.Q);

			return memStream.ToArray();
		}

		public static RSAParameters FromBytes(byte[] formatted)
		{
			var memStream = new MemoryStream(formatted);
			var reader = new BinaryReader(memStream);

			// Initializer order matches the write order in ToBytes, and each ReadWithLength
			// consumes the next field.
			return new RSAParameters {
				D			= reader.ReadWithLength(),
				DP			= reader.ReadWithLength(),
				DQ			= reader.ReadWithLength(),
				Exponent	= reader.ReadWithLength(),
				InverseQ	= reader.ReadWithLength(),
				Modulus		= reader.ReadWithLength(),
				P			= reader.ReadWithLength(),
				Q			= reader.ReadWithLength()
			};
		}

		private static void WriteWithLength(this BinaryWriter @this, byte[] bytes)
		{
			if(bytes == null)
			{
				// Write(0) writes a 4-byte int32 zero, which is exactly what ReadInt32 expects.
				@this.Write(0);
			}
			else
			{
				@this.Write(bytes.Length);
				@this.Write(bytes);
			}
		}
		
		private static byte[] ReadWithLength(this BinaryReader @this)
		{
			int length = @this.ReadInt32();
			// Zero length maps to null, so an empty array also round-trips as null.
			return length == 0 ? null : @this.ReadBytes(length);
		}
	}
}
