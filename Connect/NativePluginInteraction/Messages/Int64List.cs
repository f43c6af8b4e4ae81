/*
 * Protobuf contract wrapping a list of longs; the getter-only list starts empty, so it is never
 * null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>A list of 64 bit integers.</summary>
    [ProtoContract(Name = @"Int64List")]
    public partial class Int64List
    {
        [ProtoMember(1, Name = @"values")]
        public List<long> Values { get; } = new List<long>();
    }
}
