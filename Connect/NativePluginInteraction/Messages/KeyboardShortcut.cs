using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>A shortcut button pressed on the native keyboard.</summary>
    [ProtoContract(Name = @"KeyboardShortcut")]
    public partial class KeyboardShortcut
    {
        /// <summary>
        /// Parsed by name into AndroidKeyboardPlugin.SpecialButton, so it must match a member name.
        /// </summary>
        [ProtoMember(1, Name = @"shortcut")]
        public string Shortcut { get; set; }
    }
}
