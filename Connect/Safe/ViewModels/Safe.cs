/*
 * Builds the safe puzzle's view model: a dial wheel turned to a combination, then a numeric
 * keypad, then two nested doors. Builder.Build creates the shared state (wheel and keypad unlock
 * flags, light and sound subjects, hint volume) and wires each command to it. The keypad only
 * accepts digits once the wheel is solved, and a wrong code relocks the wheel. The outer door
 * unlocks when both flags are true, and the inner door stays locked until the outer door is open.
 */
using UniRx;
using Zenject;
using Connect.Safe.Internal;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities;
using Connect.Utilities.Collections;
using System;
using System.Linq;

namespace Connect.Safe.ViewModels
{
	using LightSource = IObserver<Safe.LightColor>;

	public class Safe : GUISupport.ViewModel
	{
		/**
		 * Public API
		 * 
		 * These are the things that the View will interact with via data-binding
		 */

		#region public members
		public IReadOnlyReactiveProperty<string> WheelCombination {get; private set;}
		public ReactiveCommand<int> EnterNumPadDigitCommand {get; private set;}
		public ReactiveCommand<float> RotateWheelCommand {get; private set;}

		public IReadOnlyReactiveProperty<LightColor> WheelLightColor {get; private set;}
		public IReadOnlyReactiveProperty<LightColor> NumPadLightColor {get; private set;}

		public IObservable<SoundEffect> SoundEffects {get; private set;}

		public IReadOnlyReactiveProperty<float> HintVolume {get; private set;}

		public IObservable<Unit> OnFirstUnlock {get; private set;}

		public LockableDoor OuterDoor {get; private set;}
		public LockableDoor InnerDoor {get; private set;}

		#endregion

		public Safe(
			IReadOnlyReactiveProperty<string> wheelCombination,
			ReactiveCommand<int> enterNumPadDigitCommand,
			ReactiveCommand<float> rotateWheelCommand,
			IReadOnlyReactiveProperty<LightColor> wheelLightColor,
			IReadOnlyReactiveProperty<LightColor> numPadLightColor,
			IObservable<SoundEffect> soundEffects,
			IReadOnlyReactiveProperty<float> hintVolume,
			IObservable<Unit> onFirstUnlock,
			LockableDoor outerDoor,
			LockableDoor innerDoor
			)
		{
			WheelCombination = wheelCombination;
			EnterNumPadDigitCommand = enterNumPadDigitCommand;
			RotateWheelCommand = rotateWheelCommand;
			WheelLightColor = wheelLightColor;
			NumPadLightColor = numPadLightColor;
			SoundEffects = soundEffects;
			HintVolume = hintVolume;
			OnFirstUnlock = onFirstUnlock;
			OuterDoor = outerDoor;
			InnerDoor = innerDoor;
		}

		/**
		 * Private Model
		 *
		 * This is the state of the Safe module that is private since it wont be directly tied to View elements
		 */
		 
		internal class Builder
		{
			/// <summary>
			/// Supplies the numpad check and the wheel combination; it must be injected before
			/// Build runs.
			/// </summary>
			[Inject] Internal.SafeSystem SafeSystem;

			public Safe Build()
			{
				var wheelCombination = new ReactiveProperty<string>();

				var numPadLightSource = new Subject<LightColor>();
				var wheelLightSource = new Subject<LightColor>();
				var soundEffectSource = new Subject<SoundEffect>();

				var hintVolume = new ReactiveProperty<float>(0);

				// Shared flags: the keypad command reads and resets the wheel flag, and both flags
				// feed the outer door's lock.
				var wheelIsUnlocked = new ReactiveProperty<bool>(false);
				var numPadIsUnlocked = new ReactiveProperty<bool>(false);

				// Built first because the first-unlock stream and the inner door both derive from
				// it.
				var outerDoor = GetOuterDoor(wheelIsUnlocked, numPadIsUnlocked, soundEffectSource);
				return new Safe(
					wheelCombination,
					GetEnterNumPadDigitCommand(wheelIsUnlocked, numPadIsUnlocked, wheelLightSource, numPadLightSource, soundEffectSource),
					GetRotateWheelCommand(wheelIsUnlocked, wheelCombination, soundEffectSource, hintVolume),
					GetLightColor(wheelLightSource),
					GetLightColor(numPadLightSource),
					soundEffectSource,
					hintVolume,
					GetOnFirstUnlock(outerDoor),
					outerDoor,
					GetInnerDoor(outerDoor)
					);
			}

			/// <summary>
			/// Shows each pushed colour at once; Throttle then waits for one second with no new
			/// colour before switching back to Off, so rapid flashes keep the light lit.
			/// </summary>
			IReadOnlyReactiveProperty<LightColor> GetLightColor(IObservable<LightColor> notificationSource)
			{
				var prop = new ReactiveProperty<LightColor>(LightColor.Off);
				notificationSource.Subscribe(light => prop.Value = light);
				notificationSource.Throttle(TimeSpan.FromSeconds(1)).Subscribe(light => prop.Value = LightColor.Off);
				return prop;
			}

			ReactiveCommand<int> GetEnterNumPadDigitCommand(
				ReactiveProperty<bool> wheelIsUnlocked,
				ReactiveProperty<bool> numPadIsUnlocked,
				LightSource wheelLightSource,
				LightSource numPadLightSource,
				IObserver<SoundEffect> soundEffectSource
				)
			{
				// Captured by the lambda, so the typed digits persist across calls for the
				// command's lifetime.
				var numPadText = "";

				return Command.Create<int>(numPadIsUnlocked.IsFalse(), num =>
				{
					// Until the wheel is solved, the keypad flashes the wheel light red and the
					// digit is not recorded.
					if (!wheelIsUnlocked.Value)
					{
						wheelLightSource.OnNext(LightColor.Red);
						soundEffectSource.OnNext(SoundEffect.WrongNumCode);
						return;
					}
					numPadText += num.ToString();
					// The fifth digit always decides, so the text never grows past five
					// characters; e.g. 1, 2, 3 gives "123" and only the keypress sound.
					var valid = SafeSystem.IsValidNumPadCode(numPadText);
					soundEffectSource.OnNext(SoundEffect.EnterNumPadCode);

					if (valid == false)
					{
						// Light and sound come half a second later through Timer, but the reset
						// below happens at once.
						Timer.Seconds(0.5, () => 
						{
							numPadLightSource.OnNext(LightColor.Red);
							soundEffectSource.OnNext(SoundEffect.WrongNumCode);
						});

						numPadText = "";
						// A wrong code also relocks the wheel, so it must be solved again before
						// more digits count.
						wheelIsUnlocked.Value = false;
					}
					else if (valid == true)
					{
						Timer.Seconds(0.5, () =>
						{
							numPadLightSource.OnNext(LightColor.Green);
							soundEffectSource.OnNext(SoundEffect.CorrectNumCode);
						});
						numPadIsUnlocked.Value = true;
					}
				});
			}

			ReactiveCommand<float> GetRotateWheelCommand(
				ReactiveProperty<bool> wheelIsUnlocked,
				ReactiveProperty<string> wheelCombination,
				IObserver<SoundEffect> soundEffectSource,
				ReactiveProperty<float> hintVolume
				)
			{
				// Dial state shared by the subscriptions below: recorded guesses, the direction
				// being selected (clockwise first), the furthest digit reached in it, and the
				// digit the next hint fires on.
				var actualCombination = SafeSystem.WheelCombination;
				var recordedCombination = new CircularBuffer<int>(actualCombination.Length);
				var selectingCW = true;
				int? selectedDigit = null;
				int? nextCorrectDigit = actualCombination.First();

				var timer = new System.Diagnostics.Stopwatch();

				var command = new ReactiveCommand<float>(wheelIsUnlocked.IsFalse(), true);

				// Times the work on the wheel: starts on the first turn and resets after a full
				// minute without one.
				command.Where(_ => !timer.IsRunning).Subscribe(_ => timer.Start());
				command.Throttle(TimeSpan.FromMinutes(1)).Subscribe(_ => timer.Reset());

				// Maps 0 to 360 degrees onto digits 0 to 9, e.g. 95 gives 2.64 and so 2, while 360
				// wraps to 0. Each change becomes a step: 9 to 0 is clockwise onto 0, 0 to 9 is
				// counter-clockwise onto 0, a rise is clockwise reporting the new digit, and a
				// fall is counter-clockwise reporting the old one, so 4 to 3 reports 4.
				var digitChanges = command
					.Select(angle => Interpolate.Linear(angle, 0, 360, 0, 10))
					.Select(digits => (int)digits % 10)
					.DistinctUntilChanged()
					.ObserveChanges()
					.Select(change =>
						change.OldValue == 9 && change.NewValue == 0 ? 
							new { Digit = 0, CW = true } :
							(change.OldValue == 0 && change.NewValue == 9 ? 
								new { Digit = 0, CW = false } :
								(change.OldValue < change.NewValue ?
									new { Digit = change.NewValue, CW = true } :
									new { Digit = change.OldValue, CW = false }
								)
							))
					.ToReactiveProperty();

				
				digitChanges.ObserveChanges()
					.Where(ch => ch.OldValue.CW != ch.NewValue.CW)
					.Subscribe(_ => soundEffectSource.OnNext(SoundEffect.ChangeDirection));

				// A step onto the next expected digit plays a hint whose volume grows with
				// stopwatch time, e.g. 2 minutes gives 0.25 and 8 minutes gives 1.
				digitChanges
					.Where(d => d.Digit == nextCorrectDigit)
					.Do(_ =>
						{
							var duration = (float)timer.Elapsed.TotalMinutes;
							hintVolume.Value = Interpolate.Linear(duration, 0, 8, 0, 1);
						})
					.Subscribe(_ => soundEffectSource.OnNext(SoundEffect.Hint));

				// Record overshoot digit
				digitChanges.Subscribe(d =>
				{
					// Only steps in the selecting direction count, and the selection keeps the
					// furthest digit reached: the highest clockwise, the lowest counter-clockwise.
					if (d.CW != selectingCW)
						return;

					if (selectedDigit != null)
					{
						if (selectingCW && d.Digit <= selectedDigit) return;
						if (!selectingCW && d.Digit >= selectedDigit) return;
					}

					selectedDigit = d.Digit;
				});


				digitChanges.Subscribe(d =>
				{
					// A guess is committed only when the dial crosses 0 against the selecting
					// direction with a digit selected; e.g. turning clockwise to 3, then back
					// through 0 to 9, commits 3 and switches to counter-clockwise.
					if (d.Digit != 0)
						return;

					if (d.CW == selectingCW)
						return;

					if (selectedDigit == null)
						return;

					selectingCW = !selectingCW;

					if (selectedDigit == null)
						return;

					recordedCombination.Enqueue(selectedDigit.Value);

					// Sets the hint target to the first combination position whose recorded digit
					// is missing or wrong; it stays null only when every position matches.
					selectedDigit = null;
					nextCorrectDigit = null;
					for (var x = 0; x < actualCombination.Length; x++)
					{
						var correct = actualCombination.Skip(x).First();

						if (recordedCombination.Count > x)
						{
							var guessed = recordedCombination.Skip(x).First();
							if (correct == guessed)
								continue;
						}

						nextCorrectDigit = correct;
						break;
					}

					if (!nextCorrectDigit.HasValue)
					{
						// Disables this command, enables the keypad and shows the recorded digits
						// times ten, e.g. 3, 6, 2 as "30, 60, 20".
						wheelIsUnlocked.Value = true;
						wheelCombination.Value = recordedCombination.Select(i => i*10).Select(i => i.ToString()).JoinStrings(", ");
						soundEffectSource.OnNext(SoundEffect.CorrectWheelCode);
					}
				});
				
				return command;
			}

			IObservable<Unit> GetOnFirstUnlock(LockableDoor outerDoor)
			{
				// Emits one Unit the first time the outer door reports unlocked.
				return outerDoor.IsLocked.First(locked => !locked).SelectUnit();
			}

			LockableDoor GetOuterDoor(IReadOnlyReactiveProperty<bool> wheelIsUnlocked, IReadOnlyReactiveProperty<bool> numPadIsUnlocked, IObserver<SoundEffect> soundEffectSource)
			{
				// Stays locked unless both the wheel and keypad flags are true.
				var isLocked = wheelIsUnlocked.And(numPadIsUnlocked).IsFalse().ToReactiveProperty();
				var isOpen = new ReactiveProperty<bool>(false);
				var door = new LockableDoor(isLocked, isOpen);
				door.OpenCommand.Subscribe(_ => soundEffectSource.OnNext(SoundEffect.OpenSafeDoor));
				return door;
			}

			LockableDoor GetInnerDoor(LockableDoor outerDoor)
			{
				// Locked while the outer door is closed, so shutting the outer door also forces
				// this one shut.
				var isLocked = outerDoor.IsOpen.IsFalse().ToReactiveProperty();
				var isOpen = new ReactiveProperty<bool>(false);
				return new LockableDoor(isLocked, isOpen);
			}

		}

		/// <summary>
		/// Off is the state GetLightColor starts in and returns to.
		/// </summary>
		public enum LightColor
		{
			Off,
			Green,
			Red
		}

		public enum SoundEffect
		{
			WrongNumCode,
			CorrectNumCode,
			CorrectWheelCode,
			ChangeDirection,
			Hint,
			OpenSafeDoor,
			EnterNumPadCode
		}
	}
}
