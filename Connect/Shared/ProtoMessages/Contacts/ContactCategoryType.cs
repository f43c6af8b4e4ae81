#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Contacts {

  #region Enums
  /// <summary>
  ///all contact category types
  /// </summary>
  public enum ContactCategoryType {
    /// <summary>
    ///private category
    /// </summary>
    [pbr::OriginalName("private")] Private = 0,
    /// <summary>
    ///friends category
    /// </summary>
    [pbr::OriginalName("friends")] Friends = 1,
    /// <summary>
    ///colleagues category
    /// </summary>
    [pbr::OriginalName("colleagues")] Colleagues = 2,
    /// <summary>
    ///public category
    /// </summary>
    [pbr::OriginalName("public")] Public = 3,
  }

  #endregion

}

#endregion Designer generated code
