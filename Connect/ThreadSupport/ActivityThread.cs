/*
 * Runs a subclass's ExecuteNext repeatedly on its own thread until it returns false or Stop is
 * requested. Stop sets the flag under the lock, calls the Interrupt hook, and returns an
 * observable that fires once the loop exits. Each instance registers with the shared pool when
 * constructed.
 */
using System;
using System.Threading;
using Connect.Utilities;
using UniRx;

namespace Connect.ThreadSupport
{
    public abstract class ActivityThread
    {
        private readonly object _mutex = new object();
        private readonly Thread _thread;
        /// <summary>
        /// Starts true because ReactiveProperty replays its current value, so Stop's observable
        /// waits for the loop to end.
        /// </summary>
        private readonly ReactiveProperty<bool> _isRunning = new ReactiveProperty<bool>(true);
        private bool _stopRequested;

        protected ActivityThread()
        {
            Singleton<ActivityThreadPool>.Instance.RegisterThread(this);
            _thread = new Thread(RunInternal);
        }

        public void Start()
        {
            _thread.Start();
        }

        public IObservable<Unit> Stop()
        {
            lock (_mutex)
            {
                _stopRequested = true;
            }
            // This runs after the flag is set, so a subclass blocked in ExecuteNext can wake and
            // then see the flag.
            Interrupt();
            return _isRunning.First(x => x == false).Select(x => Unit.Default);
        }

        protected virtual void Interrupt()
        {
        }

        protected abstract bool ExecuteNext();

        private void RunInternal()
        {
            Thread.CurrentThread.Name = GetType().FullName;
            _isRunning.Value = true;
            while (true)
            {
                lock (_mutex)
                {
                    if (_stopRequested) break;
                }
                var keepRunning = ExecuteNext();
                if (keepRunning == false) break;
            }
            _isRunning.Value = false;
        }
    }
}
