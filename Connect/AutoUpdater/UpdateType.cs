/*
 * Possible outcomes of the update check; Background is pushed on cancel.
 */
using UniRx;

namespace Connect.AutoUpdater
{
    public enum UpdateType
    {
        None,
        Background,
        Foreground,
        debug
    }
}
