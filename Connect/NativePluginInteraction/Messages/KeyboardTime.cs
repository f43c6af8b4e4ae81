using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The time setting of the native keyboard.</summary>
    [ProtoContract(Name = @"KeyboardTime")]
    public partial class KeyboardTime
    {
        /// <summary>
        /// A key into AndroidKeyboardPlugin's time map, not a duration itself.
        /// </summary>
        [ProtoMember(1, Name = @"time")]
        public int Time { get; set; }
    }
}
