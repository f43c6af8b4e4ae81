/*
 * Declares two label permission values, Always (0) and Never (1), as a protobuf enum. Visible,
 * ShowToCategory and Official alias 0, and Hidden aliases 1, so the enum holds only two distinct
 * states.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Profile {

  #region Enums
  /// <summary>
  ///All label permissions
  /// </summary>
  public enum ProfileLabelPermissionType {
    [pbr::OriginalName("Always")] Always = 0,
    [pbr::OriginalName("Never")] Never = 1,
    [pbr::OriginalName("Visible", PreferredAlias = false)] Visible = 0,
    [pbr::OriginalName("ShowToCategory", PreferredAlias = false)] ShowToCategory = 0,
    [pbr::OriginalName("Official", PreferredAlias = false)] Official = 0,
    [pbr::OriginalName("Hidden", PreferredAlias = false)] Hidden = 1,
  }

  #endregion

}

#endregion Designer generated code
