/*
 * Protobuf contract for one phone-book contact sent by the native plugin: its Android ID, its
 * display name and any number of phone numbers.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>A phone-book contact.</summary>
    [ProtoContract(Name = @"AndroidContact")]
    public partial class AndroidContact
    {
        [ProtoMember(1, Name = @"androidContactId")]
        public long AndroidContactId { get; set; }

        [ProtoMember(2, Name = @"localName")]
        public string LocalName { get; set; }

        /// <summary>
        /// Getter-only and created empty, so never null.
        /// </summary>
        [ProtoMember(3, Name = @"phoneNumber")]
        public List<string> PhoneNumber { get; } = new List<string>();
    }
}
