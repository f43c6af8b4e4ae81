/*
 * Protobuf contract wrapping the list of phone-book contacts; the list has no setter and starts
 * empty, so it is never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>All phone-book contacts.</summary>
    [ProtoContract(Name = @"AndroidContacts")]
    public partial class AndroidContacts
    {
        [ProtoMember(1, Name = @"contacts")]
        public List<AndroidContact> Contacts { get; } = new List<AndroidContact>();
    }
}
