/*
 * Defines three contact messages: an empty restore request, a restore response carrying two lists
 * of ContactUpdate entries, and a contact request naming the requesting user's UUID and a
 * category. Each type converts itself to and from the Protocol Buffers wire format. CalculateSize
 * and WriteTo skip the same default-valued fields, so the computed size matches the bytes written.
 * MergeFrom(CodedInputStream) reads tags until the stream reports 0 and skips any tag it does not
 * recognise. Each Descriptor property points into ContactsReflection.Descriptor.MessageTypes by a
 * fixed index.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Contacts {

  #region Messages
  public sealed partial class ContactRestoreRequest : pb::IMessage<ContactRestoreRequest> {
    /// <summary>
    /// One shared parser for every caller; its factory makes an empty ContactRestoreRequest, which
    /// the parser then fills through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ContactRestoreRequest> _parser = new pb::MessageParser<ContactRestoreRequest>(() => new ContactRestoreRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ContactRestoreRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 8 must match this message's position in the ContactsReflection file descriptor, or
      // reflection and JSON formatting would describe the wrong type.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRestoreRequest() {
    }

    /// <summary>
    /// The message has no fields, so the copy constructor has nothing to copy and Clone returns a
    /// fresh empty instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRestoreRequest(ContactRestoreRequest other) : this() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRestoreRequest Clone() {
      return new ContactRestoreRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ContactRestoreRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ContactRestoreRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no fields to compare, any two non-null instances are equal, which keeps Equals
      // consistent with the constant hash below.
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash stays 1 for every instance because there are no fields to mix in.
      int hash = 1;
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Nothing is written, so the encoded message is zero bytes long, matching CalculateSize
    /// returning 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ContactRestoreRequest other) {
      if (other == null) {
        return;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; every field present is
      // skipped, so parsing any well-formed bytes yields an empty request.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
        }
      }
    }
  }

  public sealed partial class ContactRestoreResponse : pb::IMessage<ContactRestoreResponse> {
    private static readonly pb::MessageParser<ContactRestoreResponse> _parser = new pb::MessageParser<ContactRestoreResponse>(() => new ContactRestoreResponse());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ContactRestoreResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Initialized at declaration and readonly, so Contacts is never null; callers add entries
    /// through the returned list rather than assigning a new one.
    /// </summary>
    private readonly pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate> contacts_ = new pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRestoreResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRestoreResponse(ContactRestoreResponse other) : this() {
      // Both lists are cloned so the copy and the original can be changed independently; readonly
      // fields may still be assigned here because this is a constructor.
      contacts_ = other.contacts_.Clone();
      reverseContacts_ = other.reverseContacts_.Clone();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRestoreResponse Clone() {
      return new ContactRestoreResponse(this);
    }

    /// <summary>Field number for the "contacts" field.</summary>
    public const int ContactsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 shifted left by 3 with wire type 2 (length-delimited), i.e. (1 &lt;&lt; 3)
    /// | 2; each ContactUpdate is written under that tag with its own length prefix.
    /// </summary>
    private static readonly pb::FieldCodec<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate> _repeated_contacts_codec
        = pb::FieldCodec.ForMessage(10, global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate.Parser);
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate> Contacts {
      get { return contacts_; }
    }

    /// <summary>Field number for the "reversecontacts" field.</summary>
    public const int ReverseContactsFieldNumber = 2;
    private readonly pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate> reverseContacts_ = new pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate>();
    /// <summary>
    /// Tag 18 is (2 &lt;&lt; 3) | 2, field 2 length-delimited, used for every ReverseContacts
    /// entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate> _repeated_reverseContacts_codec
        = pb::FieldCodec.ForMessage(18, global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate.Parser);
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate> ReverseContacts {
      get { return reverseContacts_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ContactRestoreResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ContactRestoreResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares element by element in order, so the same contacts in a
      // different order make the messages unequal.
      if(!contacts_.Equals(other.contacts_)) return false;
      if(!reverseContacts_.Equals(other.reverseContacts_)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // XOR of the two list hashes; two empty lists leave the hash at 1 XOR their hashes.
      hash ^= contacts_.GetHashCode();
      hash ^= reverseContacts_.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // All Contacts entries are written before all ReverseContacts entries; an empty list writes
      // nothing, so an empty response encodes to zero bytes.
      contacts_.WriteTo(output, _repeated_contacts_codec);
      reverseContacts_.WriteTo(output, _repeated_reverseContacts_codec);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Each list's size includes one tag byte plus a length prefix and body for every element,
      // the same per-element cost that WriteTo produces.
      size += contacts_.CalculateSize(_repeated_contacts_codec);
      size += reverseContacts_.CalculateSize(_repeated_reverseContacts_codec);
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ContactRestoreResponse other) {
      if (other == null) {
        return;
      }
      // Merging appends the other message's entries after the existing ones rather than replacing
      // them, so merging a response into itself-like copies duplicates entries.
      contacts_.Add(other.contacts_);
      reverseContacts_.Add(other.reverseContacts_);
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
            // AddEntriesFrom reads one ContactUpdate for this tag and appends it; repeated
            // occurrences of tag 10 in the input each add one more element.
            contacts_.AddEntriesFrom(input, _repeated_contacts_codec);
            break;
          }
          case 18: {
            reverseContacts_.AddEntriesFrom(input, _repeated_reverseContacts_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///* send the category of the contactrequest as well*
  /// </summary>
  public sealed partial class ContactRequest : pb::IMessage<ContactRequest> {
    private static readonly pb::MessageParser<ContactRequest> _parser = new pb::MessageParser<ContactRequest>(() => new ContactRequest());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ContactRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRequest(ContactRequest other) : this() {
      // The UUID is deep-copied through Clone so the copy does not share a mutable UUID with the
      // original; a null RequesterUserId stays null.
      RequesterUserId = other.requesterUserId_ != null ? other.RequesterUserId.Clone() : null;
      categoryType_ = other.categoryType_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ContactRequest Clone() {
      return new ContactRequest(this);
    }

    /// <summary>Field number for the "requesteruserid" field.</summary>
    public const int RequesterUserIdFieldNumber = 1;
    /// <summary>
    /// May be null, meaning the requester is absent; the setter accepts null and WriteTo then omits
    /// field 1.
    /// </summary>
    private global::Connect.Shared.ProtoMessages.UUID requesterUserId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.UUID RequesterUserId {
      get { return requesterUserId_; }
      set {
        requesterUserId_ = value;
      }
    }

    /// <summary>Field number for the "categorytype" field.</summary>
    public const int CategoryTypeFieldNumber = 2;
    /// <summary>
    /// Private is the default, and it is treated as "unset": it is not hashed, written or counted,
    /// and a reader that sees no field 2 keeps this same initial value.
    /// </summary>
    private global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType categoryType_ = global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType.Private;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType CategoryType {
      get { return categoryType_; }
      set {
        categoryType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ContactRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ContactRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals handles the null cases: both null is equal, one null is not, otherwise
      // UUID.Equals decides.
      if (!object.Equals(RequesterUserId, other.RequesterUserId)) return false;
      if (CategoryType != other.CategoryType) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (requesterUserId_ != null) hash ^= RequesterUserId.GetHashCode();
      // Skipping the default keeps the hash unchanged for a message whose category is Private,
      // just as WriteTo leaves that field out.
      if (CategoryType != global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType.Private) hash ^= CategoryType.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (requesterUserId_ != null) {
        // Tag 10 is (1 << 3) | 2, field 1 length-delimited; WriteMessage adds the UUID's length
        // prefix before its bytes.
        output.WriteRawTag(10);
        output.WriteMessage(RequesterUserId);
      }
      if (CategoryType != global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType.Private) {
        // Tag 16 is (2 << 3) | 0, field 2 as a varint, and the enum is written as its integer
        // value.
        output.WriteRawTag(16);
        output.WriteEnum((int) CategoryType);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (requesterUserId_ != null) {
        // The 1 is the single tag byte, since tags below 128 fit in one varint byte;
        // ComputeMessageSize already includes the length prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RequesterUserId);
      }
      if (CategoryType != global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType.Private) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CategoryType);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ContactRequest other) {
      if (other == null) {
        return;
      }
      // A present UUID in the other message is merged field by field into ours, creating an empty
      // UUID first if ours is null, rather than replacing the reference.
      if (other.requesterUserId_ != null) {
        if (requesterUserId_ == null) {
          requesterUserId_ = new global::Connect.Shared.ProtoMessages.UUID();
        }
        RequesterUserId.MergeFrom(other.RequesterUserId);
      }
      // A Private category in the other message never overwrites a non-Private one here, because
      // Private counts as unset.
      if (other.CategoryType != global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType.Private) {
        CategoryType = other.CategoryType;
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
            // An existing UUID is reused, so a second occurrence of tag 10 in the input merges
            // into the first rather than replacing it.
            if (requesterUserId_ == null) {
              requesterUserId_ = new global::Connect.Shared.ProtoMessages.UUID();
            }
            input.ReadMessage(requesterUserId_);
            break;
          }
          case 16: {
            // The raw integer is cast straight to the enum, so a number with no named member is
            // kept as that number instead of being rejected.
            categoryType_ = (global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType) input.ReadEnum();
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
