/*
 * Drains a shared callback queue once per Unity frame. Each callback is removed before it runs,
 * and a true result ends that frame's draining.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Connect.ThreadSupport
{
    static class MainThread
    {
        public static Queue<Func<bool>> Queue;

        static MainThread()
        {
            Queue = new Queue<Func<bool>>();
            Observable.EveryUpdate().Subscribe(_ =>
            {
                while (Queue.Count > 0)
                {
                    var f = Queue.Dequeue();
                    var ok = f();
                    if (ok) return;
                }
            });
        }
    }
}
