/*
 * Describes game play messages, reflection data for the whole set, and the full wire-format code
 * for PlayRequest. GamesReflection builds one FileDescriptor from embedded bytes when the class is
 * first used, which needs the Core descriptor for the UUID type. It then registers eight message
 * types in a fixed order. PlayRequest carries a play UUID, a game name, sender and receiver UUIDs,
 * and a sender game actor string. It converts to and from the wire format, leaving out null UUIDs
 * and empty strings.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Games {

  /// <summary>Holder for reflection information generated from Games.proto</summary>
  public static partial class GamesReflection {
    #region Descriptor
    /// <summary>
    /// Set once by the static constructor and only read afterwards through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>File descriptor for Games.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// Runs once, before the first access to Descriptor, so every message's Descriptor property can
    /// index MessageTypes without checking for null.
    /// </summary>
    static GamesReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgtHYW1lcy5wcm90bxIiQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5H",
            "YW1lcxoKQ29yZS5wcm90byLtAQoLUGxheVJlcXVlc3QSMwoHcGxheV9pZBgB",
            "IAEoCzIiLkNvbm5lY3QuU2hhcmVkLlByb3RvTWVzc2FnZXMuVVVJRBIRCgln",
            "YW1lX25hbWUYAiABKAkSOgoOc2VuZGVyX3VzZXJfaWQYAyABKAsyIi5Db25u",
            "ZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLlVVSUQSPAoQcmVjZWl2ZXJfdXNl",
            "cl9pZBgFIAEoCzIiLkNvbm5lY3QuU2hhcmVkLlByb3RvTWVzc2FnZXMuVVVJ",
            "RBIcChRzZW5kZXJfZ2FtZV9hY3Rvcl9pZBgEIAEoCSJKChNQbGF5UmVxdWVz",
            "dENhbmNlbGVkEjMKB3BsYXlfaWQYASABKAsyIi5Db25uZWN0LlNoYXJlZC5Q",
            "cm90b01lc3NhZ2VzLlVVSUQiSgoTUGxheVJlcXVlc3RSZWplY3RlZBIzCgdw",
            "bGF5X2lkGAEgASgLMiIuQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5V",
            "VUlEImEKE1BsYXlSZXF1ZXN0QWNjZXB0ZWQSMwoHcGxheV9pZBgBIAEoCzIi",
            "LkNvbm5lY3QuU2hhcmVkLlByb3RvTWVzc2FnZXMuVVVJRBIVCg1nYW1lX2Fj",
            "dG9yX2lkGAQgASgJIkkKElBsYXlSZXF1ZXN0U3RhcnRlZBIzCgdwbGF5X2lk",
            "GAEgASgLMiIuQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5VVUlEIoYB",
            "ChNQbGF5UmVxdWVzdEZpbmlzaGVkEjMKB3BsYXlfaWQYASABKAsyIi5Db25u",
            "ZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLlVVSUQSOgoOd2lubmVyX3VzZXJf",
            "aWQYAiABKAsyIi5Db25uZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLlVVSUQi",
            "TQoWSXNHYW1lQXZhaWxhYmxlUmVxdWVzdBIzCgd1c2VyX2lkGAEgASgLMiIu",
            "Q29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5VVUlEIjQKF0lzR2FtZUF2",
            "YWlsYWJsZVJlc3BvbnNlEhkKEWdhbWVfaXNfYXZhaWxhYmxlGAEgASgIYgZw",
            "cm90bzM="));
      // The dependency array lets field types that refer to UUID resolve against the Core
      // descriptor; the order of the type-info entries must match the message order in the
      // descriptor bytes, because messages look themselves up by index, e.g. PlayRequest at 0.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Connect.Shared.ProtoMessages.CoreReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.PlayRequest), global::Connect.Shared.ProtoMessages.Games.PlayRequest.Parser, new[]{ "PlayId", "GameName", "SenderUserId", "ReceiverUserId", "SenderGameActorId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.PlayRequestCanceled), global::Connect.Shared.ProtoMessages.Games.PlayRequestCanceled.Parser, new[]{ "PlayId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.PlayRequestRejected), global::Connect.Shared.ProtoMessages.Games.PlayRequestRejected.Parser, new[]{ "PlayId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.PlayRequestAccepted), global::Connect.Shared.ProtoMessages.Games.PlayRequestAccepted.Parser, new[]{ "PlayId", "GameActorId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.PlayRequestStarted), global::Connect.Shared.ProtoMessages.Games.PlayRequestStarted.Parser, new[]{ "PlayId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.PlayRequestFinished), global::Connect.Shared.ProtoMessages.Games.PlayRequestFinished.Parser, new[]{ "PlayId", "WinnerUserId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.IsGameAvailableRequest), global::Connect.Shared.ProtoMessages.Games.IsGameAvailableRequest.Parser, new[]{ "UserId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Games.IsGameAvailableResponse), global::Connect.Shared.ProtoMessages.Games.IsGameAvailableResponse.Parser, new[]{ "GameIsAvailable" }, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  public sealed partial class PlayRequest : pb::IMessage<PlayRequest> {
    /// <summary>
    /// Shared parser whose factory creates an empty PlayRequest for MergeFrom(CodedInputStream) to
    /// fill.
    /// </summary>
    private static readonly pb::MessageParser<PlayRequest> _parser = new pb::MessageParser<PlayRequest>(() => new PlayRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PlayRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is the first entry registered in GamesReflection, the PlayRequest type info.
      get { return global::Connect.Shared.ProtoMessages.Games.GamesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayRequest(PlayRequest other) : this() {
      // UUID fields are cloned, while the string fields are assigned directly because strings
      // cannot be changed after creation.
      PlayId = other.playId_ != null ? other.PlayId.Clone() : null;
      gameName_ = other.gameName_;
      SenderUserId = other.senderUserId_ != null ? other.SenderUserId.Clone() : null;
      ReceiverUserId = other.receiverUserId_ != null ? other.ReceiverUserId.Clone() : null;
      senderGameActorId_ = other.senderGameActorId_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PlayRequest Clone() {
      return new PlayRequest(this);
    }

    /// <summary>Field number for the "play_id" field.</summary>
    public const int PlayIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID playId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.UUID PlayId {
      get { return playId_; }
      set {
        playId_ = value;
      }
    }

    /// <summary>Field number for the "game_name" field.</summary>
    public const int GameNameFieldNumber = 2;
    /// <summary>
    /// Starts as the empty string, never null, so Length checks elsewhere are safe without a null
    /// test.
    /// </summary>
    private string gameName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string GameName {
      get { return gameName_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, so the empty string is the only way
        // to express "no game name".
        gameName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "sender_user_id" field.</summary>
    public const int SenderUserIdFieldNumber = 3;
    private global::Connect.Shared.ProtoMessages.UUID senderUserId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.UUID SenderUserId {
      get { return senderUserId_; }
      set {
        senderUserId_ = value;
      }
    }

    /// <summary>Field number for the "receiver_user_id" field.</summary>
    public const int ReceiverUserIdFieldNumber = 5;
    /// <summary>
    /// Field number 5 although declared before field 4; WriteTo emits fields in number order, while
    /// CalculateSize uses declaration order, and the sum is the same either way.
    /// </summary>
    private global::Connect.Shared.ProtoMessages.UUID receiverUserId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.UUID ReceiverUserId {
      get { return receiverUserId_; }
      set {
        receiverUserId_ = value;
      }
    }

    /// <summary>Field number for the "sender_game_actor_id" field.</summary>
    public const int SenderGameActorIdFieldNumber = 4;
    private string senderGameActorId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SenderGameActorId {
      get { return senderGameActorId_; }
      set {
        senderGameActorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PlayRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PlayRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in declaration order and the first mismatch returns false; UUIDs use
      // object.Equals so two nulls count as equal.
      if (!object.Equals(PlayId, other.PlayId)) return false;
      if (GameName != other.GameName) return false;
      if (!object.Equals(SenderUserId, other.SenderUserId)) return false;
      if (!object.Equals(ReceiverUserId, other.ReceiverUserId)) return false;
      if (SenderGameActorId != other.SenderGameActorId) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (playId_ != null) hash ^= PlayId.GetHashCode();
      // Empty strings and null UUIDs are left out of the hash, mirroring which fields WriteTo
      // omits.
      if (GameName.Length != 0) hash ^= GameName.GetHashCode();
      if (senderUserId_ != null) hash ^= SenderUserId.GetHashCode();
      if (receiverUserId_ != null) hash ^= ReceiverUserId.GetHashCode();
      if (SenderGameActorId.Length != 0) hash ^= SenderGameActorId.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 10 is (1 << 3) | 2; each present field writes a one-byte tag followed by its
      // length-delimited body.
      if (playId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(PlayId);
      }
      if (GameName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(GameName);
      }
      if (senderUserId_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(SenderUserId);
      }
      if (SenderGameActorId.Length != 0) {
        // Tag 34 is field 4, (4 << 3) | 2, written before field 5 so the output stays in ascending
        // field order.
        output.WriteRawTag(34);
        output.WriteString(SenderGameActorId);
      }
      if (receiverUserId_ != null) {
        // Tag 42 is (5 << 3) | 2 for the receiver UUID.
        output.WriteRawTag(42);
        output.WriteMessage(ReceiverUserId);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (playId_ != null) {
        // One tag byte plus the length-prefixed body for each present field; for example, a game
        // name of 3 ASCII characters adds 1 + 1 + 3 = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PlayId);
      }
      if (GameName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GameName);
      }
      if (senderUserId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SenderUserId);
      }
      if (receiverUserId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReceiverUserId);
      }
      if (SenderGameActorId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SenderGameActorId);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PlayRequest other) {
      if (other == null) {
        return;
      }
      // UUIDs are merged into existing instances rather than replaced, creating an empty UUID
      // first when ours is null.
      if (other.playId_ != null) {
        if (playId_ == null) {
          playId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        PlayId.MergeFrom(other.PlayId);
      }
      // An empty string in the other message never clears a non-empty value here, because empty
      // counts as unset.
      if (other.GameName.Length != 0) {
        GameName = other.GameName;
      }
      if (other.senderUserId_ != null) {
        if (senderUserId_ == null) {
          senderUserId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        SenderUserId.MergeFrom(other.SenderUserId);
      }
      if (other.receiverUserId_ != null) {
        if (receiverUserId_ == null) {
          receiverUserId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        ReceiverUserId.MergeFrom(other.ReceiverUserId);
      }
      if (other.SenderGameActorId.Length != 0) {
        SenderGameActorId = other.SenderGameActorId;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            // Reusing an existing UUID means repeated tag-10 occurrences merge into one value.
            if (playId_ == null) {
              playId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(playId_);
            break;
          }
          case 18: {
            // Goes through the setter; ReadString never yields null, so CheckNotNull does not
            // throw here.
            GameName = input.ReadString();
            break;
          }
          case 26: {
            if (senderUserId_ == null) {
              senderUserId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(senderUserId_);
            break;
          }
          case 34: {
            SenderGameActorId = input.ReadString();
            break;
          }
          // Case 42 reads field 5; cases are matched by tag value, so their order in the switch
          // does not matter.
          case 42: {
            if (receiverUserId_ == null) {
              receiverUserId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(receiverUserId_);
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
