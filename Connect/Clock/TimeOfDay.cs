/*
 * Holds a clock time as fractional hour, minute and second, and publishes it as reactive
 * properties: Current rebuilds from DateTime.Now on every frame update, and Scaled maps each
 * Current value through the shared static scale and offset fields into an hour wrapped into the 0
 * to 24 range. Because Scaled reads those fields on each update, changes written by TimeState take
 * effect on the next frame.
 */
using System;
using UniRx;
using UnityEngine;

namespace Connect.Clock
{
	public struct TimeOfDay
	{
		public readonly float Hour;
		public readonly float Minute;
		public readonly float Second;

		public TimeOfDay(DateTime t)
		{
			Second = t.Second + t.Millisecond/1000.0f;
			Minute = t.Minute + Second/60.0f;
			Hour = t.Hour + Minute/60.0f;
		}

		public TimeOfDay(float hour)
		{
			Hour = hour;
			// Minute and second come from the fractional parts; for example, 13.5 gives Minute 30
			// and Second 0.
			Minute = (Hour - Mathf.Floor(Hour))*60.0f;
			Second = (Minute - Mathf.Floor(Minute))*60.0f;
		}

		public static IReadOnlyReactiveProperty<TimeOfDay> Current { get; } = Observable.EveryUpdate().Select(o => new TimeOfDay(DateTime.Now)).ToReactiveProperty(new TimeOfDay(DateTime.Now));

		internal static float _scale = 1f;
		internal static float _offset = 0f;

		public static IReadOnlyReactiveProperty<TimeOfDay> Scaled { get; } = Current.Select(tod =>
		{
			var scaled = (tod.Hour*_scale + _offset)%24;
			return new TimeOfDay(scaled);
		}
		).ToReactiveProperty(new TimeOfDay((new TimeOfDay(DateTime.Now).Hour*_scale + _offset) % 24));

		public static ReactiveProperty<bool> _isTimeCompletelyInitialized = new ReactiveProperty<bool>(false);

		public static IReactiveProperty<bool> IsTimeCompletelyInitialized { get { return _isTimeCompletelyInitialized; } }
	}
}
