/*
 * Maps a value linearly from one range to another, with an optional clamp, and builds per-frame
 * float streams for timed tweens and waves. The streams read a Stopwatch that starts when each
 * subscriber subscribes, so every subscriber gets its own clock starting at zero.
 */
using UniRx;
using Connect.Utilities.ExtensionMethods.Reactive;
using System;
using System.Diagnostics;
using UnityEngine;

namespace Connect.Utilities
{
    public static class Interpolate
    {
        public static float Linear(float src, float srcMin, float srcMax, float dstMin, float dstMax) =>
                                    (src - srcMin) / (srcMax - srcMin) * (dstMax - dstMin) + dstMin;
                                            
        public static float LinearCapped(float src, float srcMin, float srcMax, float dstMin, float dstMax)
        {
            if (srcMin < srcMax)
            {
                if (src < srcMin) src = srcMin;
                else if (src > srcMax) src = srcMax;
            }
            else
            {
                // For a reversed range, srcMin 10 and srcMax 0, an src of 12 is clamped to 10 and
                // maps to dstMin.
                if (src > srcMin) src = srcMin;
                else if (src < srcMax) src = srcMax;
            }
            
            return Linear(src, srcMin, srcMax, dstMin, dstMax);
        }
                                          
        private static IObservable<float> EveryUpdateMillis()
        =>
            Observable.Create<float>(observer =>
            {
                var sw = Stopwatch.StartNew();
                var d = new BooleanDisposable();
                ObservableUtils.EveryUpdate()
                .TakeWhile(_ => !d.IsDisposed)
                .Select(_ => (float)sw.ElapsedMilliseconds)
                .Subscribe(observer);
                // Disposing returns only the flag, so the per-frame stream ends at the next update
                // that checks it.
                return d;
            });

        
        public static IObservable<float> LinearTimeSeries(float from, float to, TimeSpan timeSpan)
        {
            float tMax = (float)timeSpan.TotalMilliseconds;
            return 
                EveryUpdateMillis()
                .TakeWhileInclusive(t => t < tMax)
                .Select(t => LinearCapped(t, 0f, tMax, from, to));
        }
        
        public static IObservable<float> SinusoidTimeSeries(TimeSpan wavelength, TimeSpan offset = new TimeSpan())
        {
            // Dividing by 2π makes (t + o) / wl advance one full cycle per wavelength.
            float wl = (float)wavelength.TotalMilliseconds / (Mathf.PI*2f);
            float o = (float)offset.TotalMilliseconds;
            
            return
                EveryUpdateMillis()
                .Select(t => -Mathf.Cos((t+o) / wl));
        }
        
        public static IObservable<float> SinusoidTimeSeries(float amplitudeMin, float amplitudeMax, TimeSpan wavelength, TimeSpan offset = new TimeSpan()) =>
            SinusoidTimeSeries(wavelength, offset)
            .Select(t => Linear(t, -1f, 1f, amplitudeMin, amplitudeMax));
    }
}
