/*
 * Shares one evaluation per key: the first subscription for a key runs the supplied sequence
 * through a ReplaySubject, and later subscriptions replay from that subject. Because of
 * Observable.Create, nothing is evaluated until someone subscribes. An error drops the key so the
 * next lookup evaluates again. After completion the entry stays indefinitely unless a duration was
 * given, in which case it is removed once that time has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UniRx;
using UnityEngine;

namespace Connect.Utilities.Collections
{
    public class ReactiveCache<TKey, TValue>
    {
        /// <summary>
        /// Null means completed entries are never evicted.
        /// </summary>
        readonly TimeSpan? _cacheDuration;
        readonly Dictionary<TKey, IObservable<TValue>> _cache = new Dictionary<TKey, IObservable<TValue>>();

        public ReactiveCache()
        {
            _cacheDuration = default(TimeSpan?);
        }

        public ReactiveCache(TimeSpan cacheDuration)
        {
            _cacheDuration = cacheDuration;
        }

        public IObservable<TValue> Lookup(TKey key, Func<TKey, IObservable<TValue>> evaluateFunc)
        {
            return Lookup(key, () => evaluateFunc(key));
        }

        public IObservable<TValue> Lookup(TKey key, Func<IObservable<TValue>> evaluateFunc)
        {
            return Observable.Create<TValue>(
                observer =>
                {
                    // Observers subscribed to the observable after the end of the async sequence will immediately
                    // receive the results from the same sequence
                    IObservable<TValue> cacheReference;

                    if (_cache.TryGetValue(key, out cacheReference))
                    {
                        return cacheReference.Subscribe(observer);
                    }

                    // A ReplaySubject<> replays the values of the evaluated sequence to every subscriber
                    var subject = new ReplaySubject<TValue>();

                    // The subject is registered before evaluation starts, so subscriptions that
                    // arrive while the sequence is still running find it and share it instead of
                    // evaluating again.
                    _cache.Add(key, subject);

                    evaluateFunc()
                        .Subscribe(value => subject.OnNext(value),
                        error =>
                        {
                            // Subscribers already attached still receive the error, but later
                            // lookups re-evaluate instead of replaying the failure.
                            _cache.Remove(key);
                            subject.OnError(error);
                        },
                        () =>
                        {
                            subject.OnCompleted();

                            if (_cacheDuration != null)
                            {
                                // The timer starts at completion, not at the first lookup;
                                // TimeSpan.Zero removes the entry almost immediately after
                                // completion.
                                Observable.Timer(_cacheDuration.Value).Subscribe(_ =>
                                 {
                                     _cache.Remove(key);
                                 });
                            }
                        });

                    return subject.Subscribe(observer);
                });
        }
    }
}
