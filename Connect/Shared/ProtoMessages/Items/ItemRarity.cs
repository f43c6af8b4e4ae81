/*
 * Declares the eight item rarities as a protobuf enum numbered 0 to 7 in declaration order, so
 * numeric comparisons follow that order. Common is 0, the proto3 default, so an unset rarity reads
 * as Common.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Items {

  #region Enums
  /// <summary>
  ///all possible item rarities
  /// </summary>
  public enum ItemRarity {
    [pbr::OriginalName("common")] Common = 0,
    [pbr::OriginalName("unusual")] Unusual = 1,
    [pbr::OriginalName("rare")] Rare = 2,
    [pbr::OriginalName("ultra_rare")] UltraRare = 3,
    [pbr::OriginalName("epic_rare")] EpicRare = 4,
    [pbr::OriginalName("mystic_rare")] MysticRare = 5,
    [pbr::OriginalName("legendary")] Legendary = 6,
    [pbr::OriginalName("unique")] Unique = 7,
  }

  #endregion

}

#endregion Designer generated code
