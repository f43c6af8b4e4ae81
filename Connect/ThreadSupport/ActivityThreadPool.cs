/*
 * Collects every ActivityThread as its constructor registers it; the lock guards the list against
 * concurrent registration.
 */
using System.Collections.Generic;
using Connect.Utilities;

namespace Connect.ThreadSupport
{
    public class ActivityThreadPool : Singleton<ActivityThreadPool>
    {
        private readonly List<ActivityThread> _threads = new List<ActivityThread>();
        private readonly object _mutex = new object();

        internal void RegisterThread(ActivityThread thread)
        {
            lock (_mutex)
            {
                _threads.Add(thread);
            }
        }
    }
}
