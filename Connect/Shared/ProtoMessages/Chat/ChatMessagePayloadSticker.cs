/*
 * Defines the chat sticker payload as a protobuf message with five fields: a deprecated
 * StickerType and asset context and path string pairs for 2D and 3D. Each field is written, sized,
 * hashed and merged only when it differs from its default, Sticker2D or the empty string, so a
 * default instance serializes to zero bytes. Parsing goes through Parser, which builds an empty
 * instance and fills it with MergeFrom(CodedInputStream). Its descriptor is entry 11 of the Chat
 * file descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Chat {

  #region Messages
  /// <summary>
  ///chats sticker
  /// </summary>
  public sealed class ChatMessagePayloadSticker : pb::IMessage<ChatMessagePayloadSticker> {
    private static readonly pb::MessageParser<ChatMessagePayloadSticker> _parser = new pb::MessageParser<ChatMessagePayloadSticker>(() => new ChatMessagePayloadSticker());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ChatMessagePayloadSticker> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 11 in ChatReflection's message list; it must match this type's position in that
      // list.
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ChatMessagePayloadSticker() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ChatMessagePayloadSticker(ChatMessagePayloadSticker other) : this() {
      // Strings are immutable in .NET, so copying references yields an independent copy; the enum
      // is copied by value.
      oBSOLETEStickerType_ = other.oBSOLETEStickerType_;
      assetContext2D_ = other.assetContext2D_;
      assetPath2D_ = other.assetPath2D_;
      assetContext3D_ = other.assetContext3D_;
      assetPath3D_ = other.assetPath3D_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ChatMessagePayloadSticker Clone() {
      return new ChatMessagePayloadSticker(this);
    }

    /// <summary>Field number for the "OBSOLETE_sticker_type" field.</summary>
    public const int OBSOLETEStickerTypeFieldNumber = 1;
    /// <summary>
    /// Defaults to Sticker2D, value 0, which proto3 treats as unset; only non-zero values such as
    /// Sticker3D (1) reach the wire.
    /// </summary>
    private global::Connect.Shared.ProtoMessages.Chat.StickerType oBSOLETEStickerType_ = global::Connect.Shared.ProtoMessages.Chat.StickerType.Sticker2D;
    /// <summary>
    ///deprecated
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.Chat.StickerType OBSOLETEStickerType {
      get { return oBSOLETEStickerType_; }
      set {
        oBSOLETEStickerType_ = value;
      }
    }

    /// <summary>Field number for the "asset_context_2d" field.</summary>
    public const int AssetContext2DFieldNumber = 2;
    /// <summary>
    /// The empty string is both the default and "absent" on the wire, so an empty context cannot be
    /// told from an unset one.
    /// </summary>
    private string assetContext2D_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssetContext2D {
      get { return assetContext2D_; }
      set {
        // Rejects null with ArgumentNullException; assign the empty string to clear the field, and
        // the other three string setters behave the same way.
        assetContext2D_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "asset_path_2d" field.</summary>
    public const int AssetPath2DFieldNumber = 3;
    private string assetPath2D_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssetPath2D {
      get { return assetPath2D_; }
      set {
        assetPath2D_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "asset_context_3d" field.</summary>
    public const int AssetContext3DFieldNumber = 4;
    private string assetContext3D_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssetContext3D {
      get { return assetContext3D_; }
      set {
        assetContext3D_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "asset_path_3d" field.</summary>
    public const int AssetPath3DFieldNumber = 5;
    private string assetPath3D_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssetPath3D {
      get { return assetPath3D_; }
      set {
        assetPath3D_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadSticker);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ChatMessagePayloadSticker other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares all five fields by value; string != in C# is ordinal.
      if (OBSOLETEStickerType != other.OBSOLETEStickerType) return false;
      if (AssetContext2D != other.AssetContext2D) return false;
      if (AssetPath2D != other.AssetPath2D) return false;
      if (AssetContext3D != other.AssetContext3D) return false;
      if (AssetPath3D != other.AssetPath3D) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Default-valued fields are left out of the hash, so an empty sticker hashes to 1.
      if (OBSOLETEStickerType != global::Connect.Shared.ProtoMessages.Chat.StickerType.Sticker2D) hash ^= OBSOLETEStickerType.GetHashCode();
      if (AssetContext2D.Length != 0) hash ^= AssetContext2D.GetHashCode();
      if (AssetPath2D.Length != 0) hash ^= AssetPath2D.GetHashCode();
      if (AssetContext3D.Length != 0) hash ^= AssetContext3D.GetHashCode();
      if (AssetPath3D.Length != 0) hash ^= AssetPath3D.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (OBSOLETEStickerType != global::Connect.Shared.ProtoMessages.Chat.StickerType.Sticker2D) {
        // Tag 8 is field 1 with wire type 0 (varint), the encoding used for enums.
        output.WriteRawTag(8);
        output.WriteEnum((int) OBSOLETEStickerType);
      }
      if (AssetContext2D.Length != 0) {
        // Tags 18, 26, 34 and 42 are fields 2 to 5 with wire type 2, length-delimited; for example
        // (2 << 3) | 2 = 18 and (5 << 3) | 2 = 42.
        output.WriteRawTag(18);
        output.WriteString(AssetContext2D);
      }
      if (AssetPath2D.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(AssetPath2D);
      }
      if (AssetContext3D.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(AssetContext3D);
      }
      if (AssetPath3D.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(AssetPath3D);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (OBSOLETEStickerType != global::Connect.Shared.ProtoMessages.Chat.StickerType.Sticker2D) {
        // Each present field costs one tag byte, since field numbers up to 15 fit in a single
        // byte, plus its varint or length-prefixed string size; this must agree with WriteTo.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) OBSOLETEStickerType);
      }
      if (AssetContext2D.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssetContext2D);
      }
      if (AssetPath2D.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssetPath2D);
      }
      if (AssetContext3D.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssetContext3D);
      }
      if (AssetPath3D.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssetPath3D);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ChatMessagePayloadSticker other) {
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so merging can set fields but can never clear one back
      // to empty or Sticker2D.
      if (other.OBSOLETEStickerType != global::Connect.Shared.ProtoMessages.Chat.StickerType.Sticker2D) {
        OBSOLETEStickerType = other.OBSOLETEStickerType;
      }
      if (other.AssetContext2D.Length != 0) {
        AssetContext2D = other.AssetContext2D;
      }
      if (other.AssetPath2D.Length != 0) {
        AssetPath2D = other.AssetPath2D;
      }
      if (other.AssetContext3D.Length != 0) {
        AssetContext3D = other.AssetContext3D;
      }
      if (other.AssetPath3D.Length != 0) {
        AssetPath3D = other.AssetPath3D;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Tags for fields this class does not declare are skipped and not retained.
          default:
            input.SkipLastField();
            break;
          case 8: {
            // Writes the backing field with a plain cast, so numbers outside StickerType are kept
            // as they are and round-trip.
            oBSOLETEStickerType_ = (global::Connect.Shared.ProtoMessages.Chat.StickerType) input.ReadEnum();
            break;
          }
          case 18: {
            // A repeated tag overwrites the earlier string, so the last value in the stream wins.
            AssetContext2D = input.ReadString();
            break;
          }
          case 26: {
            AssetPath2D = input.ReadString();
            break;
          }
          case 34: {
            AssetContext3D = input.ReadString();
            break;
          }
          case 42: {
            AssetPath3D = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
