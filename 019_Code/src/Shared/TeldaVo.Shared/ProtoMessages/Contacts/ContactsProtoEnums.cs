#pragma warning disable 1591, 0612, 3021
#region Designer generated code

namespace Connect.Shared.ProtoMessages.Contacts {
  
  #region Enums
  public enum ContactCategoryType {
    Private = 0,
    Friends = 1,
    Colleagues = 2,
    Public = 3,
  }

  #endregion

}

#endregion Designer generated code
