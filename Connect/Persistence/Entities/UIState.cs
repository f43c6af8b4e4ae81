/*
 * Persists one UI state as an opaque serialized byte array, looked up by integer key.
 */
using Connect.Persistence.Internal;
using Connect.Persistence.Types;


namespace Connect.Persistence.Entities
{
  public class UIState : Connect.Persistence.Types.Entity
  {
    [Connect.Persistence.Internal.Key]
    public virtual int Key { get; set; }
    public virtual byte[] SerializedUIState { get; set; }
  }
}
