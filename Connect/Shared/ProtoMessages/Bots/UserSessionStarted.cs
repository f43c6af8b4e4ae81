/*
 * Defines the protobuf message UserSessionStarted, which carries one nested UUID, user_id, as
 * field 1. It also defines BotsReflection, which builds the descriptor that the message's
 * Descriptor property indexes into. Serialization runs through CalculateSize and WriteTo. Parsing
 * goes through Parser, which creates an empty instance and fills it with
 * MergeFrom(CodedInputStream). An unset UserId writes nothing, so such a message encodes to zero
 * bytes.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Bots {

  /// <summary>Holder for reflection information generated from Bots.proto</summary>
  public static class BotsReflection {

    #region Descriptor
    /// <summary>File descriptor for Bots.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once before Descriptor is first read: it decodes the embedded descriptor bytes, links
    /// them to the Core descriptor they depend on, and maps the single field to the property named
    /// "UserId", which must match the property below.
    /// </summary>
    static BotsReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgpCb3RzLnByb3RvEiFDb25uZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLkJv",
            "dHMaCkNvcmUucHJvdG8iSQoSVXNlclNlc3Npb25TdGFydGVkEjMKB3VzZXJf",
            "aWQYASABKAsyIi5Db25uZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLlVVSURi",
            "BnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Connect.Shared.ProtoMessages.CoreReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Bots.UserSessionStarted), global::Connect.Shared.ProtoMessages.Bots.UserSessionStarted.Parser, new[]{ "UserId" }, null, null, null)
          }));
    }
    #endregion

  }

  #region Messages
  public sealed class UserSessionStarted : pb::IMessage<UserSessionStarted> {
    private static readonly pb::MessageParser<UserSessionStarted> _parser = new pb::MessageParser<UserSessionStarted>(() => new UserSessionStarted());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<UserSessionStarted> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0, because UserSessionStarted is the only message type registered in the Bots file
      // descriptor.
      get { return global::Connect.Shared.ProtoMessages.Bots.BotsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserSessionStarted() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserSessionStarted(UserSessionStarted other) : this() {
      // Clones the nested UUID so the copy and the source never share one mutable instance; a null
      // source field stays null.
      UserId = other.userId_ != null ? other.UserId.Clone() : null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserSessionStarted Clone() {
      return new UserSessionStarted(this);
    }

    /// <summary>Field number for the "user_id" field.</summary>
    public const int UserIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID userId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.UUID UserId {
      get { return userId_; }
      set {
        userId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UserSessionStarted);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UserSessionStarted other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two null UserIds as equal and otherwise defers to UUID's own Equals.
      if (!object.Equals(UserId, other.UserId)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Starts at 1 and mixes in the UUID hash only when set, so every message without UserId
      // hashes to 1, consistent with Equals.
      if (userId_ != null) hash ^= UserId.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (userId_ != null) {
        // Tag 10 is (field 1 << 3) | wire type 2, the length-delimited form used for nested
        // messages.
        output.WriteRawTag(10);
        output.WriteMessage(UserId);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (userId_ != null) {
        // One byte for tag 10 plus the UUID's length-prefixed size; this must stay in step with
        // WriteTo.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UserId);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UserSessionStarted other) {
      if (other == null) {
        return;
      }
      if (other.userId_ != null) {
        if (userId_ == null) {
          // Merges into the existing UUID rather than replacing it, so fields that other leaves
          // unset keep their current values.
          UserId = new global::Connect.Shared.ProtoMessages.UUID();
        }
        UserId.MergeFrom(other.UserId);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop; unknown tags are skipped and not
      // kept, so re-serializing drops them.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            if (userId_ == null) {
              // If tag 10 appears more than once, each occurrence merges into the same UUID
              // instance.
              UserId = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(UserId);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
