/*
 * Builds the reflection descriptor for the item messages once, when the class is first used, and
 * exposes it through a read-only property. The static constructor joins the embedded base64
 * chunks, decodes them to descriptor bytes and passes them to the Protobuf runtime. It also passes
 * the Core descriptor as a dependency and a table that maps the described types to C# types. That
 * table has one enum, ItemRarity, and nine message classes, each listed with its parser and its
 * property names. Reflection-based tools such as JSON formatting and descriptor lookups rely on
 * this mapping.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Items {

    /// <summary>Holder for reflection information generated from Items.proto</summary>
    public static class ItemsReflection {

        /// <summary>
        /// Reading this property is what triggers the static constructor, so the descriptor is
        /// already built by the time any caller sees the value.
        /// </summary>
        public static pbr::FileDescriptor Descriptor {
            get { return descriptor; }
        }
        /// <summary>
        /// Assigned exactly once, in the static constructor, and never changed after that.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        /// <summary>
        /// The runtime runs this before the first access to any static member.
        /// CoreReflection.Descriptor is read inside it, which forces the Core descriptor to be
        /// built first, so the dependency exists before this descriptor refers to it.
        /// </summary>
        static ItemsReflection() {
            // The chunks are concatenated before decoding because base64 only decodes as one whole
            // string. Malformed text would make Convert.FromBase64String throw, and the class
            // would then fail to initialise.
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                    "CgtJdGVtcy5wcm90bxIiQ29ubmVjdC5TaGFyZWQuUHJvdG9NZXNzYWdlcy5J",
                    "dGVtcxoKQ29yZS5wcm90byJcChNSZXN0b3JlSXRlbXNSZXF1ZXN0EkUKFU9C",
                    "U09MRVRFX2xhc3RfdXBkYXRlZBgBIAEoCzImLkNvbm5lY3QuU2hhcmVkLlBy",
                    "b3RvTWVzc2FnZXMuVW5peFRpbWUi5AEKFFJlc3RvcmVJdGVtc1Jlc3BvbnNl",
                    "EjoKCnVwZGF0ZWRfYXQYASABKAsyJi5Db25uZWN0LlNoYXJlZC5Qcm90b01l",
                    "c3NhZ2VzLlVuaXhUaW1lEkwKEGl0ZW1fZGVmaW5pdGlvbnMYAiADKAsyMi5D",
                    "b25uZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLkl0ZW1zLkl0ZW1EZWZpbml0",
                    "aW9uEkIKC2l0ZW1fc3RhY2tzGAMgAygLMi0uQ29ubmVjdC5TaGFyZWQuUHJv",
                    "dG9NZXNzYWdlcy5JdGVtcy5JdGVtU3RhY2siLQoWUHJvYmVVbmxvY2tDb2Rl",
                    "UmVxdWVzdBITCgt1bmxvY2tfY29kZRgBIAEoCSJZChdQcm9iZVVubG9ja0Nv",
                    "ZGVSZXNwb25zZRI+ChJ1bmxvY2thYmxlX2l0ZW1faWQYASABKAsyIi5Db25u",
                    "ZWN0LlNoYXJlZC5Qcm90b01lc3NhZ2VzLlVVSUQiKAoRVW5sb2NrSXRlbVJl",
                    "cXVlc3QSEwoLdW5sb2NrX2NvZGUYASABKAkiYQoSVW5sb2NrSXRlbVJlc3Bv",
                    "bnNlEksKFHVubG9ja2VkX2l0ZW1fc3RhY2tzGAEgAygLMi0uQ29ubmVjdC5T",
                    "aGFyZWQuUHJvdG9NZXNzYWdlcy5JdGVtcy5JdGVtU3RhY2sigAIKDkl0ZW1E",
                    "ZWZpbml0aW9uEi4KAmlkGAEgASgLMiIuQ29ubmVjdC5TaGFyZWQuUHJvdG9N",
                    "ZXNzYWdlcy5VVUlEEgwKBG5hbWUYAiABKAkSEwoLZGVzY3JpcHRpb24YAyAB",
                    "KAkSOQoNaW1hZ2VfZmlsZV9pZBgEIAEoCzIiLkNvbm5lY3QuU2hhcmVkLlBy",
                    "b3RvTWVzc2FnZXMuVVVJRBI+CgZyYXJpdHkYBSABKA4yLi5Db25uZWN0LlNo",
                    "YXJlZC5Qcm90b01lc3NhZ2VzLkl0ZW1zLkl0ZW1SYXJpdHkSIAoYbnVtYmVy",
                    "X29mX2l0ZW1zX2dsb2JhbGx5GAYgASgJIqoBCglJdGVtU3RhY2sSOQoNaXRl",
                    "bV9zdGFja19pZBgBIAEoCzIiLkNvbm5lY3QuU2hhcmVkLlByb3RvTWVzc2Fn",
                    "ZXMuVVVJRBI+ChJpdGVtX2RlZmluaXRpb25faWQYAiABKAsyIi5Db25uZWN0",
                    "LlNoYXJlZC5Qcm90b01lc3NhZ2VzLlVVSUQSDQoFY291bnQYAyABKAUSEwoL",
                    "Y3VzdG9tX2RhdGEYBCABKAwiOQoOVHV0b3JpYWxzU3RhdGUSEAoIZmluaXNo",
                    "ZWQYASABKAgSFQoNdHV0b3JpYWxfbmFtZRgCIAEoCSp6CgpJdGVtUmFyaXR5",
                    "EgoKBmNvbW1vbhAAEgsKB3VudXN1YWwQARIICgRyYXJlEAISDgoKdWx0cmFf",
                    "cmFyZRADEg0KCWVwaWNfcmFyZRAEEg8KC215c3RpY19yYXJlEAUSDQoJbGVn",
                    "ZW5kYXJ5EAYSCgoGdW5pcXVlEAdiBnByb3RvMw=="));
            // FromGeneratedCode matches the Type array to the descriptor's enums by position, and
            // the GeneratedClrTypeInfo array to its messages by position, so the order here must
            // follow the order in the descriptor. Each string array names the C# properties for
            // that message's fields, in field order; for example, ItemStack maps four fields to
            // ItemStackId, ItemDefinitionId, Count and CustomData. The three nulls mean the
            // message has no oneofs, no nested enums and no nested messages.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
                new pbr::FileDescriptor[] { global::Connect.Shared.ProtoMessages.CoreReflection.Descriptor, },
                new pbr::GeneratedClrTypeInfo(new global::System.Type[] { typeof(ItemRarity), }, new pbr::GeneratedClrTypeInfo[] {
                    new pbr::GeneratedClrTypeInfo(typeof(RestoreItemsRequest), RestoreItemsRequest.Parser, new[] { "OBSOLETELastUpdated" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(RestoreItemsResponse), RestoreItemsResponse.Parser, new[] { "UpdatedAt", "ItemDefinitions", "ItemStacks" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ProbeUnlockCodeRequest), ProbeUnlockCodeRequest.Parser, new[] { "UnlockCode" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ProbeUnlockCodeResponse), ProbeUnlockCodeResponse.Parser, new[] { "UnlockableItemId" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(UnlockItemRequest), UnlockItemRequest.Parser, new[] { "UnlockCode" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(UnlockItemResponse), UnlockItemResponse.Parser, new[] { "UnlockedItemStacks" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ItemDefinition), ItemDefinition.Parser, new[] { "Id", "Name", "Description", "ImageFileId", "Rarity", "NumberOfItemsGlobally" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(ItemStack), ItemStack.Parser, new[] { "ItemStackId", "ItemDefinitionId", "Count", "CustomData" }, null, null, null),
                    new pbr::GeneratedClrTypeInfo(typeof(TutorialsState), TutorialsState.Parser, new[] { "Finished", "TutorialName" }, null, null, null)
                }));
        }
    }
}

#endregion Designer generated code
