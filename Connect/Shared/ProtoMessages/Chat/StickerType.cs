#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Chat {

  #region Enums
  /// <summary>
  ///all possible sticker types
  /// </summary>
  public enum StickerType {
    /// <summary>2D sticker for 2D chat</summary>
    [pbr::OriginalName("sticker2d")] Sticker2D = 0,
    /// <summary>3D sticker for 3D chat</summary>
    [pbr::OriginalName("sticker3d")] Sticker3D = 1,
    /// <summary>
    /// Aliases: TWO_D and ST_2D equal Sticker2D (0), and THREE_D equals Sticker3D (1). They are not
    /// preferred names, so output uses sticker2d and sticker3d.
    /// </summary>
    [pbr::OriginalName("TWO_D", PreferredAlias = false)] TWO_D = 0,
    [pbr::OriginalName("ST_2D", PreferredAlias = false)] ST_2D = 0,
    [pbr::OriginalName("THREE_D", PreferredAlias = false)] THREE_D = 1,
  }

  #endregion

}

#endregion Designer generated code
