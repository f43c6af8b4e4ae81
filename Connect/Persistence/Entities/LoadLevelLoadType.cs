using Connect.Persistence.Internal;
using Connect.Persistence.Types;


namespace Connect.Persistence.Entities
{
  /// <summary>
  /// The aliases below reuse the three values. A switch with case labels for two aliases of the
  /// same value will not compile.
  /// </summary>
  public enum LoadLevelLoadType : int
  {
    Inactive = 0x00,
    Active = 0x01,
    ActiveFastLoad = 0x02,

    // names the callers of other client versions write; same order: none < load when convenient < load at boot
    DontLoad = Inactive,
    noDownload = Inactive,
    LoadNew = Inactive,
    AsynchronousAndActivate = Active,
    loadOnWLAN = Active,
    ON_BOOT_DOWNLOAD = ActiveFastLoad,
  }

}
