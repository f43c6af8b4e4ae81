/*
 * Defines two protobuf messages for restoring a contact list: an empty request, and a response
 * that carries a repeated list of ContactCategoryAssignments. Each class follows the
 * Google.Protobuf IMessage pattern. A static Parser builds fresh instances and fills them through
 * MergeFrom(CodedInputStream). WriteTo and CalculateSize must agree on the bytes written. Equals
 * and GetHashCode compare field contents. Both classes look up their schema in
 * ContactsReflection.Descriptor by position, so the indices used must match the order in which the
 * messages are declared there.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Contacts {

  /// <summary>
  /// Carries no fields, so every instance serialises to zero bytes and any two instances compare
  /// equal; the message type alone carries the meaning.
  /// </summary>
  public sealed class ContactListRestoreRequest : pb::IMessage<ContactListRestoreRequest> {
    private static readonly pb::MessageParser<ContactListRestoreRequest> _parser = new pb::MessageParser<ContactListRestoreRequest>(() => new ContactListRestoreRequest());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ContactListRestoreRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 6 is this message's position in the contacts descriptor's MessageTypes list; if
      // messages are reordered there without updating this index, the class binds to the wrong
      // schema.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ContactListRestoreRequest() {
    }

    /// <summary>
    /// There is nothing to copy because the message has no fields; Clone still returns a distinct
    /// instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ContactListRestoreRequest(ContactListRestoreRequest other) : this() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ContactListRestoreRequest Clone() {
      return new ContactListRestoreRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ContactListRestoreRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ContactListRestoreRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no fields to compare, any non-null instance equals any other.
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // The constant hash matches the Equals rule above: all instances are equal, so all must hash
      // alike.
      int hash = 1;
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ContactListRestoreRequest other) {
      if (other == null) {
        return;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop; every tag here is unknown, so its
      // field is skipped and dropped, and parsing any valid input yields an empty message.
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
  /// Holds the restored contacts as one repeated field; an empty list writes no bytes at all.
  /// </summary>
  public sealed class ContactListRestoreResponse : pb::IMessage<ContactListRestoreResponse> {
    private static readonly pb::MessageParser<ContactListRestoreResponse> _parser = new pb::MessageParser<ContactListRestoreResponse>(() => new ContactListRestoreResponse());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ContactListRestoreResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ContactListRestoreResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ContactListRestoreResponse(ContactListRestoreResponse other) : this() {
      // Clones the repeated field so that later edits to the copy's list do not change the
      // source's list.
      contacts_ = other.contacts_.Clone();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ContactListRestoreResponse Clone() {
      return new ContactListRestoreResponse(this);
    }

    /// <summary>Field number for the "contacts" field.</summary>
    public const int ContactsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2 (1 &lt;&lt; 3 | 2 = 8 + 2), so each contact is written as
    /// its own length-delimited entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments> _repeated_contacts_codec
        = pb::FieldCodec.ForMessage(10, global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments.Parser);
    /// <summary>
    /// Readonly and never null; callers add or remove entries through Contacts rather than
    /// replacing the list.
    /// </summary>
    private readonly pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments> contacts_ = new pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pbc::RepeatedField<global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments> Contacts {
      get { return contacts_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ContactListRestoreResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ContactListRestoreResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares element by element in order, so the same contacts in a
      // different order are unequal.
      if(!contacts_.Equals(other.contacts_)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= contacts_.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      contacts_.WriteTo(output, _repeated_contacts_codec);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      size += contacts_.CalculateSize(_repeated_contacts_codec);
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ContactListRestoreResponse other) {
      if (other == null) {
        return;
      }
      // Appends the other message's contacts to this list rather than replacing it; merging the
      // same response twice duplicates every entry.
      contacts_.Add(other.contacts_);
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
            // AddEntriesFrom reads one entry per tag-10 occurrence, so a stream carrying several
            // contacts appends them all in stream order.
            contacts_.AddEntriesFrom(input, _repeated_contacts_codec);
            break;
          }
        }
      }
    }

  }

}
