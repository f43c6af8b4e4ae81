/*
 * Protobuf contract carrying the native keyboard's two boolean settings: whether shortcuts are
 * shown and whether text is expanded.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The settings of the native keyboard.</summary>
    [ProtoContract(Name = @"KeyboardSettings")]
    public partial class KeyboardSettings
    {
        [ProtoMember(1, Name = @"showShortcuts")]
        public bool ShowShortcuts { get; set; }

        [ProtoMember(2, Name = @"expandText")]
        public bool ExpandText { get; set; }
    }
}
