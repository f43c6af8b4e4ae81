/*
 * Rebuilds a Guid from the UUID's bytes, the inverse of ToUUID.
 */
using System;

namespace Connect.Shared.ProtoMessages
{
	public sealed partial class UUID
	{
		public Guid ToGuid() => new Guid(Value.ToByteArray());
	}
}
