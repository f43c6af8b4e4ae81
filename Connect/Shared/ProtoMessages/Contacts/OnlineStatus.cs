/*
 * Defines two protobuf messages for presence. OnlineStatus holds an online flag and an optional
 * last-online UnixTime; OnlineStatusUpdate pairs a user UUID with an OnlineStatus. Because
 * OnlineStatusUpdate nests OnlineStatus, its write, size, merge and parse methods delegate to the
 * nested message's own methods. Fields at their proto3 default (false or null) are not written,
 * and they are not counted in the size or the hash; a null message field means the field is
 * absent. Parsing creates nested messages on demand and merges repeated occurrences of the same
 * field into them.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Contacts {

  /// <summary>
  /// Encodes IsOnline as field 1 (varint) and LastOnline as field 2 (length-delimited); WriteTo,
  /// CalculateSize and both MergeFrom overloads must keep those tags in step.
  /// </summary>
  public sealed class OnlineStatus : pb::IMessage<OnlineStatus> {
    private static readonly pb::MessageParser<OnlineStatus> _parser = new pb::MessageParser<OnlineStatus>(() => new OnlineStatus());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<OnlineStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 4 is this message's position in the contacts descriptor's MessageTypes list.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OnlineStatus() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OnlineStatus(OnlineStatus other) : this() {
      isOnline_ = other.isOnline_;
      // Clones the nested time so the copy and the source do not share one mutable UnixTime; a
      // null stays null.
      LastOnline = other.lastOnline_ != null ? other.LastOnline.Clone() : null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OnlineStatus Clone() {
      return new OnlineStatus(this);
    }

    /// <summary>Field number for the "isOnline" field.</summary>
    public const int IsOnlineFieldNumber = 1;
    private bool isOnline_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool IsOnline {
      get { return isOnline_; }
      set {
        isOnline_ = value;
      }
    }

    /// <summary>Field number for the "lastOnline" field.</summary>
    public const int LastOnlineFieldNumber = 2;
    /// <summary>
    /// Null means no last-online time was set; the setter stores the assigned object as is, so the
    /// caller's instance is shared with this message.
    /// </summary>
    private global::Connect.Shared.ProtoMessages.UnixTime lastOnline_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Connect.Shared.ProtoMessages.UnixTime LastOnline {
      get { return lastOnline_; }
      set {
        lastOnline_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as OnlineStatus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(OnlineStatus other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IsOnline != other.IsOnline) return false;
      // object.Equals treats two nulls as equal, and a null against a set value as unequal, before
      // it calls the nested Equals.
      if (!object.Equals(LastOnline, other.LastOnline)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Skipping default values keeps the hash the same for instances that Equals treats as equal.
      if (IsOnline != false) hash ^= IsOnline.GetHashCode();
      if (lastOnline_ != null) hash ^= LastOnline.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 8 is field 1 with wire type 0 (1 << 3 | 0). False is the default and is left off the
      // wire, so a reader sees false either way.
      if (IsOnline != false) {
        output.WriteRawTag(8);
        output.WriteBool(IsOnline);
      }
      if (lastOnline_ != null) {
        // Tag 18 is field 2 with wire type 2 (2 << 3 | 2 = 18); WriteMessage writes the length
        // prefix and then the body.
        output.WriteRawTag(18);
        output.WriteMessage(LastOnline);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (IsOnline != false) {
        // One byte for tag 8 plus one byte for the bool varint, so a true flag costs 2 bytes.
        size += 1 + 1;
      }
      if (lastOnline_ != null) {
        // One tag byte plus ComputeMessageSize, which includes the length prefix; for example, a
        // 6-byte body gives 1 + 1 + 6 = 8.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastOnline);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(OnlineStatus other) {
      if (other == null) {
        return;
      }
      // A false flag in other counts as unset, so merging can set IsOnline to true but never clear
      // it back to false.
      if (other.IsOnline != false) {
        IsOnline = other.IsOnline;
      }
      if (other.lastOnline_ != null) {
        // Merges field by field into an existing LastOnline instead of replacing it, and creates
        // one only when this side has none.
        if (lastOnline_ == null) {
          lastOnline_ = new global::Connect.Shared.ProtoMessages.UnixTime();
        }
        LastOnline.MergeFrom(other.LastOnline);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 8: {
            IsOnline = input.ReadBool();
            break;
          }
          case 18: {
            // A second field-18 occurrence in the stream merges into the existing UnixTime rather
            // than replacing it, which matches MergeFrom(OnlineStatus).
            if (lastOnline_ == null) {
              lastOnline_ = new global::Connect.Shared.ProtoMessages.UnixTime();
            }
            input.ReadMessage(lastOnline_);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Reports one user's presence: field 1 is the user UUID and field 2 is the nested OnlineStatus;
  /// either may be null, and a null field is omitted.
  /// </summary>
  public sealed class OnlineStatusUpdate : pb::IMessage<OnlineStatusUpdate> {
    private static readonly pb::MessageParser<OnlineStatusUpdate> _parser = new pb::MessageParser<OnlineStatusUpdate>(() => new OnlineStatusUpdate());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<OnlineStatusUpdate> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 5 is this message's position in the contacts descriptor's MessageTypes list.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OnlineStatusUpdate() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OnlineStatusUpdate(OnlineStatusUpdate other) : this() {
      // Clones both nested messages so the copy can be edited without affecting the source.
      UserId = other.userId_ != null ? other.UserId.Clone() : null;
      OnlineStatus = other.onlineStatus_ != null ? other.OnlineStatus.Clone() : null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public OnlineStatusUpdate Clone() {
      return new OnlineStatusUpdate(this);
    }

    /// <summary>Field number for the "userId" field.</summary>
    public const int UserIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID userId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Connect.Shared.ProtoMessages.UUID UserId {
      get { return userId_; }
      set {
        userId_ = value;
      }
    }

    /// <summary>Field number for the "onlineStatus" field.</summary>
    public const int OnlineStatusFieldNumber = 2;
    private global::Connect.Shared.ProtoMessages.Contacts.OnlineStatus onlineStatus_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Connect.Shared.ProtoMessages.Contacts.OnlineStatus OnlineStatus {
      get { return onlineStatus_; }
      set {
        onlineStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as OnlineStatusUpdate);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(OnlineStatusUpdate other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Both nested comparisons delegate to the nested messages' own Equals, so two updates match
      // only when the user and every presence field match.
      if (!object.Equals(UserId, other.UserId)) return false;
      if (!object.Equals(OnlineStatus, other.OnlineStatus)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (userId_ != null) hash ^= UserId.GetHashCode();
      if (onlineStatus_ != null) hash ^= OnlineStatus.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (userId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(UserId);
      }
      if (onlineStatus_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(OnlineStatus);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (userId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UserId);
      }
      if (onlineStatus_ != null) {
        // The nested size call recurses into OnlineStatus.CalculateSize. For example, an
        // OnlineStatus with only IsOnline set to true is 2 bytes, so this adds 1 + 1 + 2 = 4.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OnlineStatus);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(OnlineStatusUpdate other) {
      if (other == null) {
        return;
      }
      if (other.userId_ != null) {
        if (userId_ == null) {
          userId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        UserId.MergeFrom(other.UserId);
      }
      // Creates an empty OnlineStatus when one is missing and merges into it, so the nested flag
      // follows the same never-clear-to-false rule.
      if (other.onlineStatus_ != null) {
        if (onlineStatus_ == null) {
          onlineStatus_ = new global::Connect.Shared.ProtoMessages.Contacts.OnlineStatus();
        }
        OnlineStatus.MergeFrom(other.OnlineStatus);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            // ReadMessage reads the length prefix and parses only that many bytes into the
            // existing or newly created UUID.
            if (userId_ == null) {
              userId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(userId_);
            break;
          }
          case 18: {
            if (onlineStatus_ == null) {
              onlineStatus_ = new global::Connect.Shared.ProtoMessages.Contacts.OnlineStatus();
            }
            input.ReadMessage(onlineStatus_);
            break;
          }
        }
      }
    }

  }

}
