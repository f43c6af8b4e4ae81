/*
 * Defines the contact protocol buffer messages for Google.Protobuf. A reflection class builds one
 * file descriptor from embedded serialized descriptor bytes, and each message class finds its own
 * descriptor by index into that file's message list. Identifiers travel as UUID messages from the
 * shared core file, and category membership travels as separate boolean flags. The core file's
 * descriptor is passed in as a dependency, and the static constructor loads it on the first access
 * to any descriptor here, so callers need no explicit setup order.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Contacts {

  /// <summary>
  /// Holds the one FileDescriptor that every message class in this file reads, which keeps all
  /// message descriptors in a single consistent file.
  /// </summary>
  public static class ContactsReflection {

    #region Descriptor
    /// <summary>
    /// Reading this property triggers the static constructor, so the descriptor is built before it
    /// is returned.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only once, in the static constructor, and never written afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this exactly once, before the first access to any member, so concurrent
    /// first readers all see the same fully built descriptor.
    /// </summary>
    static ContactsReflection() {
      // The Base64 text decodes to the serialized descriptor bytes. It must stay consistent with
      // the type list passed below, so it is regenerated together with that list rather than
      // edited by hand.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg5Db250YWN0cy5wcm90bxIlQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdl",
            "cy5Db250YWN0cxoKQ29yZS5wcm90byLCAQoNQ29udGFjdFVwZGF0ZRI7Cg9j",
            "b250YWN0X3VzZXJfaWQYASABKAsyIi5Db25uZWN0LlNoYXJlZC5Qcm90b01l",
            "c3NhZ2VzLlVVSUQSGwoTaW5fY2F0ZWdvcnlfcHJpdmF0ZRgCIAEoCBIbChNp",
            "bl9jYXRlZ29yeV9mcmllbmRzGAMgASgIEh4KFmluX2NhdGVnb3J5X2NvbGxl",
            "YWd1ZXMYBCABKAgSGgoSaW5fY2F0ZWdvcnlfcHVibGljGAUgASgIIk0KDkNv",
            "bnRhY3RSZW1vdmVkEjsKD2NvbnRhY3RfdXNlcl9pZBgBIAEoCzIiLkNvbm5l",
            "Y3QuU2hhcmVkLlByb3RvTWVzc2FnZXMuVVVJRCJkChRSZXZlcnNlQ29udGFj",
            "dFVwZGF0ZRJMCg5jb250YWN0X3VwZGF0ZRgBIAEoCzI0LkNvbm5lY3QuU2hh",
            "cmVkLlByb3RvTWVzc2FnZXMuQ29udGFjdHMuQ29udGFjdFVwZGF0ZSKfAwoa",
            "Q29udGFjdENhdGVnb3J5QXNzaWdubWVudHMSOwoPY29udGFjdF91c2VyX2lk",
            "GAEgASgLMiIuQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5VVUlEEjgK",
            "DGNhdGVnb3J5X2lkcxgCIAMoCzIiLkNvbm5lY3QuU2hhcmVkLlByb3RvTWVz",
            "c2FnZXMuVVVJRBIbChNpbl9jYXRlZ29yeV9wcml2YXRlGAMgASgIEhsKE2lu",
            "X2NhdGVnb3J5X2ZyaWVuZHMYBCABKAgSHgoWaW5fY2F0ZWdvcnlfY29sbGVh",
            "Z3VlcxgFIAEoCBIaChJpbl9jYXRlZ29yeV9wdWJsaWMYBiABKAgSIwobaW5f",
            "Y2F0ZWdvcnlfcHJpdmF0ZV9yZXZlcnNlGAcgASgIEiMKG2luX2NhdGVnb3J5",
            "X2ZyaWVuZHNfcmV2ZXJzZRgIIAEoCBImCh5pbl9jYXRlZ29yeV9jb2xsZWFn",
            "dWVzX3JldmVyc2UYCSABKAgSIgoaaW5fY2F0ZWdvcnlfcHVibGljX3JldmVy",
            "c2UYCiABKAgiXgoMT25saW5lU3RhdHVzEhEKCWlzX29ubGluZRgBIAEoCBI7",
            "CgtsYXN0X29ubGluZRgCIAEoCzImLkNvbm5lY3QuU2hhcmVkLlByb3RvTWVz",
            "c2FnZXMuVW5peFRpbWUilQEKEk9ubGluZVN0YXR1c1VwZGF0ZRIzCgd1c2Vy",
            "X2lkGAEgASgLMiIuQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5VVUlE",
            "EkoKDW9ubGluZV9zdGF0dXMYAiABKAsyMy5Db25uZWN0LlNoYXJlZC5Qcm90",
            "b01lc3NhZ2VzLkNvbnRhY3RzLk9ubGluZVN0YXR1cyIbChlDb250YWN0TGlz",
            "dFJlc3RvcmVSZXF1ZXN0InEKGkNvbnRhY3RMaXN0UmVzdG9yZVJlc3BvbnNl",
            "ElMKCGNvbnRhY3RzGAEgAygLMkEuQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNz",
            "YWdlcy5Db250YWN0cy5Db250YWN0Q2F0ZWdvcnlBc3NpZ25tZW50cyIXChVD",
            "b250YWN0UmVzdG9yZVJlcXVlc3QisAEKFkNvbnRhY3RSZXN0b3JlUmVzcG9u",
            "c2USRgoIY29udGFjdHMYASADKAsyNC5Db25uZWN0LlNoYXJlZC5Qcm90b01l",
            "c3NhZ2VzLkNvbnRhY3RzLkNvbnRhY3RVcGRhdGUSTgoQcmV2ZXJzZV9jb250",
            "YWN0cxgCIAMoCzI0LkNvbm5lY3QuU2hhcmVkLlByb3RvTWVzc2FnZXMuQ29u",
            "dGFjdHMuQ29udGFjdFVwZGF0ZSKiAQoOQ29udGFjdFJlcXVlc3QSPQoRcmVx",
            "dWVzdGVyX3VzZXJfaWQYASABKAsyIi5Db25uZWN0LlNoYXJlZC5Qcm90b01l",
            "c3NhZ2VzLlVVSUQSUQoNY2F0ZWdvcnlfdHlwZRgCIAEoDjI6LkNvbm5lY3Qu",
            "U2hhcmVkLlByb3RvTWVzc2FnZXMuQ29udGFjdHMuQ29udGFjdENhdGVnb3J5",
            "VHlwZSpLChNDb250YWN0Q2F0ZWdvcnlUeXBlEgsKB3ByaXZhdGUQABILCgdm",
            "cmllbmRzEAESDgoKY29sbGVhZ3VlcxACEgoKBnB1YmxpYxADYgZwcm90bzM="));
      // Links the bytes to the core dependency and to CLR types. ContactCategoryType is the one
      // top-level enum. Message entries follow the order that the MessageTypes[n] indexes rely on,
      // so reordering them gives classes the wrong descriptors. Each name array maps fields to
      // properties. The two request types pass null because they have no fields, and the trailing
      // nulls mean no oneofs or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Connect.Shared.ProtoMessages.CoreReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryType), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate), global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate.Parser, new[]{ "ContactUserId", "InCategoryPrivate", "InCategoryFriends", "InCategoryColleagues", "InCategoryPublic" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactRemoved), global::Connect.Shared.ProtoMessages.Contacts.ContactRemoved.Parser, new[]{ "ContactUserId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ReverseContactUpdate), global::Connect.Shared.ProtoMessages.Contacts.ReverseContactUpdate.Parser, new[]{ "ContactUpdate" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments), global::Connect.Shared.ProtoMessages.Contacts.ContactCategoryAssignments.Parser, new[]{ "ContactUserId", "CategoryIds", "InCategoryPrivate", "InCategoryFriends", "InCategoryColleagues", "InCategoryPublic", "InCategoryPrivateReverse", "InCategoryFriendsReverse", "InCategoryColleaguesReverse", "InCategoryPublicReverse" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.OnlineStatus), global::Connect.Shared.ProtoMessages.Contacts.OnlineStatus.Parser, new[]{ "IsOnline", "LastOnline" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.OnlineStatusUpdate), global::Connect.Shared.ProtoMessages.Contacts.OnlineStatusUpdate.Parser, new[]{ "UserId", "OnlineStatus" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactListRestoreRequest), global::Connect.Shared.ProtoMessages.Contacts.ContactListRestoreRequest.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactListRestoreResponse), global::Connect.Shared.ProtoMessages.Contacts.ContactListRestoreResponse.Parser, new[]{ "Contacts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactRestoreRequest), global::Connect.Shared.ProtoMessages.Contacts.ContactRestoreRequest.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactRestoreResponse), global::Connect.Shared.ProtoMessages.Contacts.ContactRestoreResponse.Parser, new[]{ "Contacts", "ReverseContacts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Connect.Shared.ProtoMessages.Contacts.ContactRequest), global::Connect.Shared.ProtoMessages.Contacts.ContactRequest.Parser, new[]{ "RequesterUserId", "CategoryType" }, null, null, null)
          }));
    }
    #endregion

  }

  #region Messages
  public sealed partial class ContactUpdate : pb::IMessage<ContactUpdate> {
    /// <summary>
    /// One parser is shared by all callers. Its factory lambda gives each parse a fresh empty
    /// instance, so parsed messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<ContactUpdate> _parser = new pb::MessageParser<ContactUpdate>(() => new ContactUpdate());
    public static pb::MessageParser<ContactUpdate> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is this message's position in the type list above; the index and that position
      // must change together.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[0]; }
    }
    /// <summary>
    /// Field numbers, not property names, identify data on the wire. Changing one breaks reading of
    /// data encoded with the old number.
    /// </summary>
    public const int ContactUserIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID contactUserId_;
    public global::Connect.Shared.ProtoMessages.UUID ContactUserId {
      get { return contactUserId_; }
      set {
        // Stores the value as given with no check, so null is accepted and reads back as an unset
        // message field.
        contactUserId_ = value;
      }
    }

    public const int InCategoryPrivateFieldNumber = 2;
    /// <summary>
    /// A new instance starts false until the flag is set or parsed.
    /// </summary>
    private bool inCategoryPrivate_;
    public bool InCategoryPrivate {
      get { return inCategoryPrivate_; }
      set {
        inCategoryPrivate_ = value;
      }
    }

    public const int InCategoryFriendsFieldNumber = 3;
    private bool inCategoryFriends_;
    public bool InCategoryFriends {
      get { return inCategoryFriends_; }
      set {
        inCategoryFriends_ = value;
      }
    }

    public const int InCategoryColleaguesFieldNumber = 4;
    private bool inCategoryColleagues_;
    public bool InCategoryColleagues {
      get { return inCategoryColleagues_; }
      set {
        inCategoryColleagues_ = value;
      }
    }

    /// <summary>
    /// The four category flags, fields 2 to 5, are independent booleans. Any combination, including
    /// all or none, can be true at once.
    /// </summary>
    public const int InCategoryPublicFieldNumber = 5;
    private bool inCategoryPublic_;
    public bool InCategoryPublic {
      get { return inCategoryPublic_; }
      set {
        inCategoryPublic_ = value;
      }
    }
  }

  public sealed partial class ContactRemoved : pb::IMessage<ContactRemoved> {
    private static readonly pb::MessageParser<ContactRemoved> _parser = new pb::MessageParser<ContactRemoved>(() => new ContactRemoved());
    public static pb::MessageParser<ContactRemoved> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 1 must match this message's position in the reflection type list.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[1]; }
    }
    /// <summary>
    /// Field 1 is the only field, so a removal message carries nothing but the user identifier.
    /// </summary>
    public const int ContactUserIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID contactUserId_;
    public global::Connect.Shared.ProtoMessages.UUID ContactUserId {
      get { return contactUserId_; }
      set {
        contactUserId_ = value;
      }
    }
  }

  public sealed partial class ReverseContactUpdate : pb::IMessage<ReverseContactUpdate> {
    private static readonly pb::MessageParser<ReverseContactUpdate> _parser = new pb::MessageParser<ReverseContactUpdate>(() => new ReverseContactUpdate());
    public static pb::MessageParser<ReverseContactUpdate> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 2 must match this message's position in the reflection type list.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[2]; }
    }
    /// <summary>
    /// Wraps a whole ContactUpdate as field 1 instead of repeating its fields. Consumers read the
    /// identifier and flags through the ContactUpdate property.
    /// </summary>
    public const int ContactUpdateFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate contactUpdate_;
    public global::Connect.Shared.ProtoMessages.Contacts.ContactUpdate ContactUpdate {
      get { return contactUpdate_; }
      set {
        // An unset value reads as null, so consumers check before reading the nested identifier or
        // flags.
        contactUpdate_ = value;
      }
    }
  }

  public sealed partial class ContactCategoryAssignments : pb::IMessage<ContactCategoryAssignments> {
    private static readonly pb::MessageParser<ContactCategoryAssignments> _parser = new pb::MessageParser<ContactCategoryAssignments>(() => new ContactCategoryAssignments());
    public static pb::MessageParser<ContactCategoryAssignments> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 3 must match this message's position in the reflection type list.
      get { return global::Connect.Shared.ProtoMessages.Contacts.ContactsReflection.Descriptor.MessageTypes[3]; }
    }
    public const int ContactUserIdFieldNumber = 1;
    private global::Connect.Shared.ProtoMessages.UUID contactUserId_;
    public global::Connect.Shared.ProtoMessages.UUID ContactUserId {
      get { return contactUserId_; }
      set {
        contactUserId_ = value;
      }
    }

    public const int CategoryIdsFieldNumber = 2;
    /// <summary>
    /// The codec's 18 is the protobuf tag for field 2 with the length-delimited wire type: (2
    /// &lt;&lt; 3) | 2 = 16 + 2 = 18. If CategoryIdsFieldNumber changes, this tag must change with
    /// it.
    /// </summary>
    private static readonly pb::FieldCodec<global::Connect.Shared.ProtoMessages.UUID> _repeated_categoryIds_codec
        = pb::FieldCodec.ForMessage(18, global::Connect.Shared.ProtoMessages.UUID.Parser);
    /// <summary>
    /// Readonly and created with the instance, so the list is never null and starts empty. Callers
    /// add, remove or clear items; they never replace the list.
    /// </summary>
    private readonly pbc::RepeatedField<global::Connect.Shared.ProtoMessages.UUID> categoryIds_ = new pbc::RepeatedField<global::Connect.Shared.ProtoMessages.UUID>();
    /// <summary>
    /// Get-only because the list instance is fixed. Assigning a new collection is not possible,
    /// only changing its contents.
    /// </summary>
    public pbc::RepeatedField<global::Connect.Shared.ProtoMessages.UUID> CategoryIds { get { return categoryIds_; } }

    /// <summary>
    /// These flags share names with ContactUpdate's flags but sit at fields 3 to 6 here, because
    /// field 2 is CategoryIds. Copying between the two messages has to go by property, not by field
    /// number.
    /// </summary>
    public const int InCategoryPrivateFieldNumber = 3;
    private bool inCategoryPrivate_;
    public bool InCategoryPrivate {
      get { return inCategoryPrivate_; }
      set {
        inCategoryPrivate_ = value;
      }
    }

    public const int InCategoryFriendsFieldNumber = 4;
    private bool inCategoryFriends_;
    public bool InCategoryFriends {
      get { return inCategoryFriends_; }
      set {
        inCategoryFriends_ = value;
      }
    }

    public const int InCategoryColleaguesFieldNumber = 5;
    private bool inCategoryColleagues_;
    public bool InCategoryColleagues {
      get { return inCategoryColleagues_; }
      set {
        inCategoryColleagues_ = value;
      }
    }

    public const int InCategoryPublicFieldNumber = 6;
    private bool inCategoryPublic_;
    public bool InCategoryPublic {
      get { return inCategoryPublic_; }
      set {
        inCategoryPublic_ = value;
      }
    }

    /// <summary>
    /// The Reverse flags, fields 7 to 10, are a second, separate set of four booleans. They do not
    /// change when the non-Reverse flags of the same name change.
    /// </summary>
    public const int InCategoryPrivateReverseFieldNumber = 7;
    private bool inCategoryPrivateReverse_;
    public bool InCategoryPrivateReverse {
      get { return inCategoryPrivateReverse_; }
      set {
        inCategoryPrivateReverse_ = value;
      }
    }

    public const int InCategoryFriendsReverseFieldNumber = 8;
    private bool inCategoryFriendsReverse_;
    public bool InCategoryFriendsReverse {
      get { return inCategoryFriendsReverse_; }
      set {
        inCategoryFriendsReverse_ = value;
      }
    }

    public const int InCategoryColleaguesReverseFieldNumber = 9;
    private bool inCategoryColleaguesReverse_;
    public bool InCategoryColleaguesReverse {
      get { return inCategoryColleaguesReverse_; }
      set {
        inCategoryColleaguesReverse_ = value;
      }
    }

    /// <summary>
    /// Field 10 is the highest number used in this message, so a new field needs a number that no
    /// field here uses yet.
    /// </summary>
    public const int InCategoryPublicReverseFieldNumber = 10;
    private bool inCategoryPublicReverse_;
    public bool InCategoryPublicReverse {
      get { return inCategoryPublicReverse_; }
      set {
        inCategoryPublicReverse_ = value;
      }
    }
  }

  #endregion

}

#endregion Designer generated code
