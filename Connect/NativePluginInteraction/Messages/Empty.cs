using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The result of an asynchronous plugin call that returns nothing.</summary>
    [ProtoContract(Name = @"Empty")]
    public partial class Empty
    {
    }
}
