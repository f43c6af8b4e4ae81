#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Profile {

  #region Enums
  /// <summary>
  ///All possible label search types
  /// </summary>
  public enum ProfileLabelSearchType {
    /// <summary>
    /// Strict = 0 is the proto3 default, so an unset search type reads as Strict.
    /// </summary>
    [pbr::OriginalName("strict")] Strict = 0,
    [pbr::OriginalName("relaxed")] Relaxed = 1,
    /// <summary>
    ///Label is not searchable
    /// </summary>
    [pbr::OriginalName("omitted")] Omitted = 2,
  }

  #endregion

}

#endregion Designer generated code
