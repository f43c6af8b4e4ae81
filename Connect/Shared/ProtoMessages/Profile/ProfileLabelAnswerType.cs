/*
 * Declares the thirteen answer formats a profile label can take, numbered 0 to 12, as a protobuf
 * enum, plus three non-preferred aliases that share numbers with existing members. An unset field
 * reads as Text, value 0.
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
  ///All possible label types
  /// </summary>
  public enum ProfileLabelAnswerType {
    [pbr::OriginalName("text")] Text = 0,
    [pbr::OriginalName("multiline")] Multiline = 1,
    [pbr::OriginalName("list")] List = 2,
    [pbr::OriginalName("single_select")] SingleSelect = 3,
    [pbr::OriginalName("multi_select")] MultiSelect = 4,
    [pbr::OriginalName("number")] Number = 5,
    [pbr::OriginalName("number_range")] NumberRange = 6,
    [pbr::OriginalName("date")] Date = 7,
    [pbr::OriginalName("date_range")] DateRange = 8,
    [pbr::OriginalName("time")] Time = 9,
    [pbr::OriginalName("time_range")] TimeRange = 10,
    [pbr::OriginalName("boolean")] Boolean = 11,
    [pbr::OriginalName("computed")] Computed = 12,
    /// <summary>
    /// ProfileTextField equals Text (0), DateOfBirth equals Date (7) and DifferentiateByPermission
    /// equals Computed (12), so each pair is indistinguishable at runtime.
    /// </summary>
    [pbr::OriginalName("ProfileTextField", PreferredAlias = false)] ProfileTextField = 0,
    [pbr::OriginalName("DateOfBirth", PreferredAlias = false)] DateOfBirth = 7,
    [pbr::OriginalName("DifferentiateByPermission", PreferredAlias = false)] DifferentiateByPermission = 12,
  }

  #endregion

}

#endregion Designer generated code
