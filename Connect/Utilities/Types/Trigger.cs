using System;
using UniRx;

namespace Connect.Utilities.Types
{
    /// <summary>A signal without a value: Execute() notifies every subscriber.
    /// An immediate trigger also fires once for each new subscriber.</summary>
    public class Trigger : IObservable<Unit>
    {
        private readonly Subject<Unit> subject = new Subject<Unit>();
        private readonly bool immediate;

        public Trigger(bool immediate = false)
        {
            this.immediate = immediate;
        }

        public void Execute()
        {
            subject.OnNext(Unit.Default);
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            var subscription = subject.Subscribe(observer);
            // The immediate notification reaches only the new observer, after it is registered
            // with the subject.
            if (immediate) observer.OnNext(Unit.Default);
            return subscription;
        }
    }
}
