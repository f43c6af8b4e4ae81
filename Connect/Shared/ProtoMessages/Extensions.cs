/*
 * Converts a Guid to a UUID message by its bytes and back; a null UUID gives a null Guid.
 */
using System;
using Google.Protobuf;

namespace Connect.Shared.ProtoMessages
{
	public static class Extensions
	{
		public static UUID ToUUID(this Guid guid) => new UUID { Value = ByteString.CopyFrom(guid.ToByteArray()) };

		public static Guid? ToGuidMaybe(this UUID uuid) => uuid?.ToGuid();
	}
}
