using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>A log line of a native plugin.</summary>
    [ProtoContract(Name = @"LogMessage")]
    public partial class LogMessage
    {
        /// <summary>
        /// Written to the Unity log at debug level by the dispatcher.
        /// </summary>
        [ProtoMember(1, Name = @"message")]
        public string Message { get; set; }
    }
}
