using Connect.Persistence.Internal;
using Connect.Persistence.Types;


namespace Connect.Persistence.Entities
{
  public enum LoadLevelLoadType : int
  {
    Inactive = 0x00,
    Active = 0x01,
    ActiveFastLoad = 0x02,
  }

}
