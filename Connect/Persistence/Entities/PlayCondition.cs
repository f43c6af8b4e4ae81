/*
 * Integer codes for the condition of a play, from pending request through outcome; the extra names
 * alias the same codes so other clients' names parse to them.
 */
using Connect.Persistence.Internal;
using Connect.Persistence.Types;


namespace Connect.Persistence.Entities
{
  public enum PlayCondition : int
  {
    RequestPending = 0x00,
    Rejected = 0x01,
    Canceled = 0x02,
    Accepted = 0x03,
    Playing = 0x04,
    Draw = 0x05,
    Won = 0x06,
    Lost = 0x07,
    
    Done = 0x08,
    Hidden = 0x09,
    Stopped = 0x0A,

    // names the callers of other client versions write
    Pending = RequestPending,
    /// <summary>
    /// Aliases share a value with the first group, so ToString on such a value may give either
    /// name.
    /// </summary>
    Cancelled = Canceled,
    CanceledBySender = Canceled,
    InterruptedByRequest = Canceled,
    RejectedByReceiver = Rejected,
    Started = Playing,
    Drawn = Draw,
    Finished = Done,
    Offline = Done,
    Removed = Hidden,
  }

}
