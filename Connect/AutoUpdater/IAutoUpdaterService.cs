/*
 * Contract exposing the stream of update-check results to consumers.
 */
using System;
using UniRx;

namespace Connect.AutoUpdater
{
    public interface IAutoUpdaterService
    {
        IObservable<UpdateType> Update { get; }
    }
}
