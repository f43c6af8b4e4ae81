/*
 * Declares AssetBundleType, whose six names all share value 0; only TutorialTextures, proto name
 * "tutorial_textures", is the preferred alias. Because every member equals 0, the proto3 unset
 * default, the names cannot be told apart at runtime.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Connect.Shared.ProtoMessages.Chat {

  #region Enums
  public enum AssetBundleType {
    [pbr::OriginalName("tutorial_textures")] TutorialTextures = 0,
    [pbr::OriginalName("TutorBot", PreferredAlias = false)] TutorBot = 0,
    [pbr::OriginalName("Bot", PreferredAlias = false)] Bot = 0,
    [pbr::OriginalName("Assets", PreferredAlias = false)] Assets = 0,
    [pbr::OriginalName("Universal", PreferredAlias = false)] Universal = 0,
    [pbr::OriginalName("SceneAsset", PreferredAlias = false)] SceneAsset = 0,
  }

  #endregion

}

#endregion Designer generated code
