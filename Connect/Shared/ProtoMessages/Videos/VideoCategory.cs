/*
 * Declares four video categories numbered 0 to 3 as a protobuf enum; Promo is 0, so an unset
 * category field reads as Promo.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Videos {

  #region Enums
  public enum VideoCategory {
    [pbr::OriginalName("Promo")] Promo = 0,
    [pbr::OriginalName("Tutorial")] Tutorial = 1,
    [pbr::OriginalName("Notebook")] Notebook = 2,
    [pbr::OriginalName("Advertisement")] Advertisement = 3,
  }

  #endregion

}

#endregion Designer generated code
