/*
 * Persisted user record keyed by Guid, holding names, an optional photo file reference and a
 * last-modified time.
 */
using System;

using Connect.Persistence.Internal;
using Connect.Persistence.Types;


namespace Connect.Persistence.Entities
{

  
  public class UserInfo : Connect.Persistence.Types.Entity
  {
    [Connect.Persistence.Internal.Key]
    public virtual Guid UserID { get; set; }
    public virtual string Name { get; set; }
    public virtual string Nickname { get; set; }
    /// <summary>
    /// Null means no photo file is linked.
    /// </summary>
    public virtual Guid? PhotoFileID { get; set; }
    public virtual DateTime LastModified { get; set; }
  }
}
