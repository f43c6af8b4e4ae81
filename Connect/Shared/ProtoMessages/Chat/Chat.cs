#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Chat {
  #region Messages
  /// <summary>
  /// Image payload that refers to a stored file by UUID and carries an inline thumbnail and pixel
  /// size. DebuggerNonUserCode makes the debugger step over these members.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ChatMessagePayloadImage : pb::IMessage<ChatMessagePayloadImage> {
    /// <summary>
    /// The factory lambda hands the parser a fresh, all-default instance for each parse, so parsed
    /// messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<ChatMessagePayloadImage> _parser = new pb::MessageParser<ChatMessagePayloadImage>(() => new ChatMessagePayloadImage());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ChatMessagePayloadImage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this type's entry from the shared file descriptor by position; JsonFormatter, and so
      // ToString, reads field names from it.
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadImage() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadImage(ChatMessagePayloadImage other) : this() {
      // FileId is deep-copied through Clone, so later edits to the copy's UUID leave the original
      // alone; ByteString is immutable, so the thumbnail reference can be shared.
      FileId = other.fileId_ != null ? other.FileId.Clone() : null;
      thumbnailBytes_ = other.thumbnailBytes_;
      width_ = other.width_;
      height_ = other.height_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadImage Clone() {
      return new ChatMessagePayloadImage(this);
    }

    /// <summary>Field number for the "file_id" field.</summary>
    public const int FileIdFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent; the public setter accepts null, which removes it from the
    /// next serialization.
    /// </summary>
    private global::Connect.Shared.ProtoMessages.UUID fileId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Connect.Shared.ProtoMessages.UUID FileId {
      get { return fileId_; }
      set {
        fileId_ = value;
      }
    }

    /// <summary>Field number for the "thumbnailBytes" field.</summary>
    public const int ThumbnailBytesFieldNumber = 2;
    /// <summary>
    /// Never null: it starts as Empty and the setter rejects null, so Length checks elsewhere need
    /// no null guard.
    /// </summary>
    private pb::ByteString thumbnailBytes_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString ThumbnailBytes {
      get { return thumbnailBytes_; }
      set {
        // CheckNotNull throws ArgumentNullException for null and otherwise returns the value
        // unchanged.
        thumbnailBytes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "width" field.</summary>
    public const int WidthFieldNumber = 3;
    /// <summary>
    /// Zero is indistinguishable from "not set": a width of 0 is never written and never overrides
    /// another value in MergeFrom.
    /// </summary>
    private int width_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Width {
      get { return width_; }
      set {
        width_ = value;
      }
    }

    /// <summary>Field number for the "height" field.</summary>
    public const int HeightFieldNumber = 4;
    private int height_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Height {
      get { return height_; }
      set {
        height_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadImage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ChatMessagePayloadImage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and one null as unequal, then defers to the UUID's
      // own value comparison.
      if (!object.Equals(FileId, other.FileId)) return false;
      // ByteString's != operator compares contents, so two distinct buffers holding the same bytes
      // count as equal.
      if (ThumbnailBytes != other.ThumbnailBytes) return false;
      if (Width != other.Width) return false;
      if (Height != other.Height) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, so a default field leaves the
      // hash unchanged, just as it never affects Equals.
      int hash = 1;
      if (fileId_ != null) hash ^= FileId.GetHashCode();
      if (ThumbnailBytes.Length != 0) hash ^= ThumbnailBytes.GetHashCode();
      if (Width != 0) hash ^= Width.GetHashCode();
      if (Height != 0) hash ^= Height.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      // Produces the JSON diagnostic form, using the descriptor to name fields.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each tag is (field number << 3) | wire type: file_id gives (1<<3)|2 = 10, with 2 meaning a
      // length-delimited nested message.
      if (fileId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(FileId);
      }
      if (ThumbnailBytes.Length != 0) {
        // Field 2 with wire type 2 (length-delimited bytes) gives (2<<3)|2 = 18.
        output.WriteRawTag(18);
        output.WriteBytes(ThumbnailBytes);
      }
      if (Width != 0) {
        // Field 3 with wire type 0 (varint) gives (3<<3)|0 = 24; height below gives (4<<3)|0 = 32.
        output.WriteRawTag(24);
        // A negative Int32 is sign-extended to 64 bits and so takes ten varint bytes on the wire.
        output.WriteInt32(Width);
      }
      if (Height != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Height);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Must match WriteTo byte for byte. Each tag costs one byte because field numbers up to 15
      // fit in a single tag byte; for example, Width = 300 adds 1 + 2 = 3 bytes.
      int size = 0;
      if (fileId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FileId);
      }
      if (ThumbnailBytes.Length != 0) {
        // Bytes cost a varint length prefix plus the data: a 200-byte thumbnail adds 1 (tag) + 2
        // (length 200) + 200 = 203.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ThumbnailBytes);
      }
      if (Width != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Width);
      }
      if (Height != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Height);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ChatMessagePayloadImage other) {
      // Merging from null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // The nested UUID is merged field by field into any existing instance rather than replaced,
      // and a fresh empty UUID is created first when this side has none.
      if (other.fileId_ != null) {
        if (fileId_ == null) {
          fileId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        FileId.MergeFrom(other.FileId);
      }
      // Only non-empty values overwrite, so a merge can never clear a thumbnail, width or height
      // back to its default.
      if (other.ThumbnailBytes.Length != 0) {
        ThumbnailBytes = other.ThumbnailBytes;
      }
      if (other.Width != 0) {
        Width = other.Width;
      }
      if (other.Height != 0) {
        Height = other.Height;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; every tag read must be
      // consumed by one of the cases.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags are skipped and discarded, so those fields are lost if this
            // instance is written out again.
            input.SkipLastField();
            break;
          case 10: {
            // If field 1 occurs more than once, later occurrences merge into the same UUID, as
            // protobuf requires for message fields.
            if (fileId_ == null) {
              fileId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(fileId_);
            break;
          }
          case 18: {
            // For scalar and bytes fields a repeated occurrence simply overwrites, so the last
            // value on the wire wins.
            ThumbnailBytes = input.ReadBytes();
            break;
          }
          case 24: {
            Width = input.ReadInt32();
            break;
          }
          case 32: {
            Height = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Image payload that points to an image by URL instead of a stored file.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ChatMessagePayloadExternalImage : pb::IMessage<ChatMessagePayloadExternalImage> {
    private static readonly pb::MessageParser<ChatMessagePayloadExternalImage> _parser = new pb::MessageParser<ChatMessagePayloadExternalImage>(() => new ChatMessagePayloadExternalImage());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ChatMessagePayloadExternalImage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Entry at position 6 of the shared file descriptor's message list.
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadExternalImage() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadExternalImage(ChatMessagePayloadExternalImage other) : this() {
      // Strings are immutable, so copying the reference is a full copy.
      url_ = other.url_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadExternalImage Clone() {
      return new ChatMessagePayloadExternalImage(this);
    }

    /// <summary>Field number for the "url" field.</summary>
    public const int UrlFieldNumber = 1;
    /// <summary>
    /// Never null: it defaults to the empty string and the setter rejects null.
    /// </summary>
    private string url_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string Url {
      get { return url_; }
      set {
        url_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadExternalImage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ChatMessagePayloadExternalImage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String != compares ordinally, character by character, so differences in case make two
      // messages unequal.
      if (Url != other.Url) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // An empty URL leaves the hash at 1, matching an instance that was never set.
      if (Url.Length != 0) hash ^= Url.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Url.Length != 0) {
        output.WriteRawTag(10);
        // Written as a varint byte length followed by the UTF-8 bytes under tag (1<<3)|2 = 10.
        output.WriteString(Url);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (Url.Length != 0) {
        // The size counts UTF-8 bytes, not characters: a URL of the single character "é" costs 1
        // (tag) + 1 (length) + 2 (bytes) = 4.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Url);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ChatMessagePayloadExternalImage other) {
      if (other == null) {
        return;
      }
      // An empty URL in the source never erases a URL already present here.
      if (other.Url.Length != 0) {
        Url = other.Url;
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
            // ReadString decodes the length-prefixed bytes as UTF-8.
            Url = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Holds an initialization vector and a ciphertext as opaque bytes; this class only carries them
  /// and performs no encryption or decryption itself.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ChatMessagePayloadEncrypted : pb::IMessage<ChatMessagePayloadEncrypted> {
    private static readonly pb::MessageParser<ChatMessagePayloadEncrypted> _parser = new pb::MessageParser<ChatMessagePayloadEncrypted>(() => new ChatMessagePayloadEncrypted());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ChatMessagePayloadEncrypted> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadEncrypted() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadEncrypted(ChatMessagePayloadEncrypted other) : this() {
      // Both byte fields are immutable ByteStrings, so sharing them gives an independent copy.
      initializationVector_ = other.initializationVector_;
      cipherText_ = other.cipherText_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadEncrypted Clone() {
      return new ChatMessagePayloadEncrypted(this);
    }

    /// <summary>Field number for the "initializationVector" field.</summary>
    public const int InitializationVectorFieldNumber = 1;
    /// <summary>
    /// Starts empty; an empty vector is treated as absent and is not serialized.
    /// </summary>
    private pb::ByteString initializationVector_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString InitializationVector {
      get { return initializationVector_; }
      set {
        initializationVector_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cipherText" field.</summary>
    public const int CipherTextFieldNumber = 2;
    /// <summary>
    /// Starts empty; never null because the setter checks its value.
    /// </summary>
    private pb::ByteString cipherText_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString CipherText {
      get { return cipherText_; }
      set {
        cipherText_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadEncrypted);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ChatMessagePayloadEncrypted other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Both buffers must match by content for the payloads to be equal.
      if (InitializationVector != other.InitializationVector) return false;
      if (CipherText != other.CipherText) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (InitializationVector.Length != 0) hash ^= InitializationVector.GetHashCode();
      if (CipherText.Length != 0) hash ^= CipherText.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Field 1 (tag 10) is written before field 2 (tag 18); both are length-delimited bytes.
      if (InitializationVector.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(InitializationVector);
      }
      if (CipherText.Length != 0) {
        output.WriteRawTag(18);
        output.WriteBytes(CipherText);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (InitializationVector.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(InitializationVector);
      }
      if (CipherText.Length != 0) {
        // Each field present costs tag + length prefix + data; a 16-byte vector adds 1 + 1 + 16 =
        // 18.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(CipherText);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ChatMessagePayloadEncrypted other) {
      if (other == null) {
        return;
      }
      // The two fields merge independently: merging a source that has only a ciphertext keeps this
      // instance's existing vector next to the new ciphertext.
      if (other.InitializationVector.Length != 0) {
        InitializationVector = other.InitializationVector;
      }
      if (other.CipherText.Length != 0) {
        CipherText = other.CipherText;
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
            // A later tag 10 in the same input replaces an earlier vector completely.
            InitializationVector = input.ReadBytes();
            break;
          }
          case 18: {
            CipherText = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Request payload that carries only a play id.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ChatMessagePayloadPlayRequest : pb::IMessage<ChatMessagePayloadPlayRequest> {
    private static readonly pb::MessageParser<ChatMessagePayloadPlayRequest> _parser = new pb::MessageParser<ChatMessagePayloadPlayRequest>(() => new ChatMessagePayloadPlayRequest());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ChatMessagePayloadPlayRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadPlayRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadPlayRequest(ChatMessagePayloadPlayRequest other) : this() {
      // The UUID is deep-cloned, or stays null when absent.
      PlayId = other.playId_ != null ? other.PlayId.Clone() : null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadPlayRequest Clone() {
      return new ChatMessagePayloadPlayRequest(this);
    }

    /// <summary>Field number for the "play_id" field.</summary>
    public const int PlayIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID playId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Connect.Shared.ProtoMessages.UUID PlayId {
      get { return playId_; }
      set {
        playId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadPlayRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ChatMessagePayloadPlayRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Equal when both play ids are null or both compare equal by value.
      if (!object.Equals(PlayId, other.PlayId)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (playId_ != null) hash ^= PlayId.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Omitted completely when playId_ is null, so a request without an id serializes to zero
      // bytes.
      if (playId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(PlayId);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (playId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PlayId);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ChatMessagePayloadPlayRequest other) {
      if (other == null) {
        return;
      }
      // Merges the source's UUID into this one, creating an empty UUID first when needed, rather
      // than sharing the source's instance.
      if (other.playId_ != null) {
        if (playId_ == null) {
          playId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        PlayId.MergeFrom(other.PlayId);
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
            // The UUID is created lazily, only when tag 10 actually appears in the input.
            if (playId_ == null) {
              playId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(playId_);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Message with no fields; a sender can tell it apart from other payloads only by its type.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ChatMessagePayloadLogFileRequest : pb::IMessage<ChatMessagePayloadLogFileRequest> {
    private static readonly pb::MessageParser<ChatMessagePayloadLogFileRequest> _parser = new pb::MessageParser<ChatMessagePayloadLogFileRequest>(() => new ChatMessagePayloadLogFileRequest());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ChatMessagePayloadLogFileRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadLogFileRequest() {
    }

    /// <summary>
    /// There are no fields to copy, so the copy is just a new empty instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadLogFileRequest(ChatMessagePayloadLogFileRequest other) : this() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadLogFileRequest Clone() {
      return new ChatMessagePayloadLogFileRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadLogFileRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ChatMessagePayloadLogFileRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no fields, any two non-null instances are equal.
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Always 1, consistent with every instance being equal to every other.
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes nothing, matching CalculateSize's result of 0, so a serialized instance is empty.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ChatMessagePayloadLogFileRequest other) {
      if (other == null) {
        return;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      // Every tag is skipped, so any fields a sender includes are read past and dropped.
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
        }
      }
    }

  }

  /// <summary>
  /// Reply payload that carries the UUID of a stored log file.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ChatMessagePayloadLogFile : pb::IMessage<ChatMessagePayloadLogFile> {
    private static readonly pb::MessageParser<ChatMessagePayloadLogFile> _parser = new pb::MessageParser<ChatMessagePayloadLogFile>(() => new ChatMessagePayloadLogFile());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ChatMessagePayloadLogFile> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Chat.ChatReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadLogFile() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadLogFile(ChatMessagePayloadLogFile other) : this() {
      // The file id is deep-cloned so the copy owns its own UUID.
      FileId = other.fileId_ != null ? other.FileId.Clone() : null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ChatMessagePayloadLogFile Clone() {
      return new ChatMessagePayloadLogFile(this);
    }

    /// <summary>Field number for the "file_id" field.</summary>
    public const int FileIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID fileId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Connect.Shared.ProtoMessages.UUID FileId {
      get { return fileId_; }
      set {
        fileId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ChatMessagePayloadLogFile);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ChatMessagePayloadLogFile other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(FileId, other.FileId)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Absent file id leaves the hash at 1.
      if (fileId_ != null) hash ^= FileId.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Written under tag 10 (field 1, length-delimited) only when present.
      if (fileId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(FileId);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (fileId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FileId);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ChatMessagePayloadLogFile other) {
      if (other == null) {
        return;
      }
      // Merges into the existing UUID field by field, creating one first when this side has none.
      if (other.fileId_ != null) {
        if (fileId_ == null) {
          fileId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        FileId.MergeFrom(other.FileId);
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
          // Reads the nested UUID into the existing instance, so repeated occurrences accumulate
          // as merges.
          case 10: {
            if (fileId_ == null) {
              fileId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(fileId_);
            break;
          }
        }
      }
    }

  }

  #endregion
}

#endregion Designer generated code
