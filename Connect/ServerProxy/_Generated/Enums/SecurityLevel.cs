/*
 * Ordered access levels that callers compare numerically; LOGGED_IN is an alias of Confirmed.
 */
namespace Connect.ServerProxy._Generated.Enums
{
    public enum SecurityLevel
    {
        None = 0,
        Unconfirmed = 1,
        Confirmed = 2,
        Secured = 3,
        LOGGED_IN = Confirmed
    }
}
