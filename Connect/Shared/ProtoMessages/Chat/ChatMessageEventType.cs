/*
 * Declares the chat message event states 0 to 5 as a protobuf enum, from sent through deleted. A
 * second set of non-preferred aliases reuses the same six numbers under event-style names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Chat {

  #region Enums
  /// <summary>
  ///all possible chat message event states defined by the server
  /// </summary>
  public enum ChatMessageEventType {
    [pbr::OriginalName("sent")] Sent = 0,
    [pbr::OriginalName("reached_server")] ReachedServer = 1,
    [pbr::OriginalName("reached_receiver")] ReachedReceiver = 2,
    [pbr::OriginalName("seen_by_receiver")] SeenByReceiver = 3,
    [pbr::OriginalName("edited")] Edited = 4,
    [pbr::OriginalName("deleted")] Deleted = 5,
    /// <summary>
    /// Each alias equals its counterpart above, for example ChatMessageDeleted == Deleted == 5, so
    /// a switch naming both for one value fails to compile.
    /// </summary>
    [pbr::OriginalName("ChatMessageAdded", PreferredAlias = false)] ChatMessageAdded = 0,
    [pbr::OriginalName("ChatMessageReceivedByServer", PreferredAlias = false)] ChatMessageReceivedByServer = 1,
    [pbr::OriginalName("ChatMessageReceivedByReceiver", PreferredAlias = false)] ChatMessageReceivedByReceiver = 2,
    [pbr::OriginalName("ChatMessageSeenByReceiver", PreferredAlias = false)] ChatMessageSeenByReceiver = 3,
    [pbr::OriginalName("ChatMessageUpdated", PreferredAlias = false)] ChatMessageUpdated = 4,
    [pbr::OriginalName("ChatMessageDeleted", PreferredAlias = false)] ChatMessageDeleted = 5,
  }

  #endregion

}

#endregion Designer generated code
