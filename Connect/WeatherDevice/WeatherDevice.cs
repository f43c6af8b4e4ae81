/*
 * Builds a weather-device view model whose readouts and commands are wired to shared clock,
 * weather and settings state. The view stack registers one menu item whose factory calls the
 * injected Builder. Builder makes a fresh sub-menu property and derives formatted text properties
 * from the scaled time of day, the time scale and the wind speed. It also creates commands that
 * step through fixed lists of hours and time scales, change wind in steps of 10, and cycle or set
 * the scenario. The time commands also flip the auto-mode setting: off on a manual change, on
 * after an absolute-time reset.
 */
using Connect.Clock;
using Connect.GUISupport;
using UniRx;
using Connect.Items;
using Zenject;
using Connect.Settings;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using System;
using System.Linq;

namespace Connect.WeatherDevice {
	/// <summary>
	/// ItemViewStack for adjusting the weather
	/// </summary>
	public class WeatherDeviceViewStack : ItemViewStack {

		/// <summary>
		/// Filled by field injection, which runs after the constructor; the factory lambda below
		/// reads it when it is called, not when it is registered.
		/// </summary>
		[Inject]
		private WeatherDevice.Builder WeatherDeviceBuilder;


		public WeatherDeviceViewStack() : base("Weather Device") {

			// Register view model for MenuItem with Guid "91f91258-7141-11e7-8cf7-a6006ad3dba0"
			this.AddItem(new Guid("91f91258-7141-11e7-8cf7-a6006ad3dba0"),
				(item => this.WeatherDeviceBuilder.Build()));

			this.Start();
		}

	}

	public enum WeatherScenario {
		Sun,
		Rain,
		Thunder,
		Snow
	}

	/// <summary>
	/// Mutable store that the builder's commands write and the device's text and scenario read;
	/// starts at Sun with wind speed 10.
	/// </summary>
	public class WeatherState {

		public ReactiveProperty<WeatherScenario> Scenario { get; } =
			new ReactiveProperty<WeatherScenario>(WeatherScenario.Sun);

		/// <summary>
		/// While only the wind commands change it, it stays a multiple of 10 from 0 to 90, because
		/// increase is enabled below 90 and decrease above 0.
		/// </summary>
		public ReactiveProperty<int> WindSpeed { get; } = new ReactiveProperty<int>(10);

	}


	/// <summary>
	/// Holds no logic of its own: every value and command is passed in, normally by Builder, so
	/// behavior lives in the objects given to the constructor.
	/// </summary>
	public class WeatherDevice : ViewModel {

		public enum SubMenuType {
			Main,
			Weather
		}
		

		/// <summary>
		/// Changed only by the set-scenario and enter-weather commands, which share the same
		/// ReactiveProperty that Builder creates.
		/// </summary>
		public IReadOnlyReactiveProperty<SubMenuType> CurrentlyOpenSubMenu { get; }

		public IReadOnlyReactiveProperty<WeatherScenario> Scenario { get; }

		public IReadOnlyReactiveProperty<string> TimeText { get; }
		public IReadOnlyReactiveProperty<string> TimeFactorText { get; }
		public IReadOnlyReactiveProperty<string> WindSpeedText { get; }

		public ReactiveCommand IncreaseAbsoluteTimeCommand { get; }
		public ReactiveCommand DecreaseAbsoluteTimeCommand { get; }
		public ReactiveCommand ResetAbsoluteTimeCommand { get; }

		public ReactiveCommand IncreaseTimeSpeedCommand { get; }
		public ReactiveCommand DecreaseTimeSpeedCommand { get; }
		public ReactiveCommand ResetTimeSpeedCommand { get; }

		public ReactiveCommand IncreaseWindSpeedCommand { get; }
		public ReactiveCommand DecreaseWindSpeedCommand { get; }

		public ReactiveCommand NextScenarioCommand { get; }
		public ReactiveCommand PreviousScenarioCommand { get; }
		public ReactiveCommand<WeatherScenario> SetScenarioCommand { get; }

		public ReactiveCommand EnterWeatherSubMenuCommand { get; }



		public WeatherDevice(
			IReadOnlyReactiveProperty<SubMenuType> currentlyOpenSubMenu,
			IReadOnlyReactiveProperty<WeatherScenario> scenario,
			IReadOnlyReactiveProperty<string> timeText,
			IReadOnlyReactiveProperty<string> timeFactorText,
			IReadOnlyReactiveProperty<string> windSpeedText,
			ReactiveCommand increaseAbsoluteTimeCommand,
			ReactiveCommand decreaseAbsoluteTimeCommand,
			ReactiveCommand resetAbsoluteTimeCommand,
			ReactiveCommand increaseTimeSpeedCommand,
			ReactiveCommand decreaseTimeSpeedCommand,
			ReactiveCommand resetTimeSpeedCommand,
			ReactiveCommand increaseWindSpeedCommand,
			ReactiveCommand decreaseWindSpeedCommand,
			ReactiveCommand nextScenarioCommand,
			ReactiveCommand previousScenarioCommand,
			ReactiveCommand<WeatherScenario> setScenarioCommand,
			ReactiveCommand enterWeatherSubMenuCommand) {

			CurrentlyOpenSubMenu = currentlyOpenSubMenu;
			Scenario = scenario;
			TimeText = timeText;
			TimeFactorText = timeFactorText;
			WindSpeedText = windSpeedText;
			IncreaseAbsoluteTimeCommand = increaseAbsoluteTimeCommand;
			DecreaseAbsoluteTimeCommand = decreaseAbsoluteTimeCommand;
			ResetAbsoluteTimeCommand = resetAbsoluteTimeCommand;
			IncreaseTimeSpeedCommand = increaseTimeSpeedCommand;
			DecreaseTimeSpeedCommand = decreaseTimeSpeedCommand;
			ResetTimeSpeedCommand = resetTimeSpeedCommand;
			IncreaseWindSpeedCommand = increaseWindSpeedCommand;
			DecreaseWindSpeedCommand = decreaseWindSpeedCommand;
			NextScenarioCommand = nextScenarioCommand;
			PreviousScenarioCommand = previousScenarioCommand;
			SetScenarioCommand = setScenarioCommand;
			EnterWeatherSubMenuCommand = enterWeatherSubMenuCommand;
		}

		internal class Builder {
			[Inject]
			private TimeState TimeState;
			[Inject]
			private WeatherState WeatherState;
			[Inject]
			private AppSettings AppSettings;

			private const float HOUR_SWITCHING_EPSILON = 0.05f;


			public WeatherDevice Build() {
				var currentlyOpenSubMenu =
					new ReactiveProperty<SubMenuType>(SubMenuType.Main);
				var timeText = GetTimeText();
				var timeFactorText = GetTimeFactorText();
				var windSpeedText = GetWindSpeedText();
				var weatherDevice = new WeatherDevice(currentlyOpenSubMenu,
					WeatherState.Scenario,
					timeText, 
					timeFactorText,
					windSpeedText,
					GetIncreaseAbsoluteTimeCommand(),
					GetDecreaseAbsoluteTimeCommand(),
					GetResetAbsoluteTimeCommand(),
					GetIncreaseTimeSpeedCommand(),
					GetDecreaseTimeSpeedCommand(),
					GetResetTimeSpeedCommand(),
					GetIncreaseWindSpeedCommand(),
					GetDecreaseWindSpeedCommand(),
					GetNextScenarioCommand(),
					GetPreviousScenarioCommand(),
					GetSetScenarioCommand(currentlyOpenSubMenu),
					GetEnterWeatherSubMenuCommand(currentlyOpenSubMenu));
				// The three text properties are made here with ToReactiveProperty, each subscribed
				// to its source stream, so they go to AddSubscriptions; the scenario property
				// belongs to WeatherState and is not passed.
				weatherDevice.AddSubscriptions(timeText, timeFactorText, windSpeedText);
				return weatherDevice;
			}


			private ReactiveProperty<string> GetTimeText() {
				// Hour and minute are floored, then padded to two digits, so Hour 7.9 and Minute
				// 5.4 give "07:05".
				return TimeOfDay.Scaled
					.Select(tod => $"{Math.Floor(tod.Hour):00}:{Math.Floor(tod.Minute):00}")
					.ToReactiveProperty();
			}

			private ReactiveProperty<string> GetTimeFactorText() {
				// The "0." format drops decimals, so a scale of 50 gives "50<sub>x</sub>"; the sub
				// markup is left in the string for the text renderer.
				return TimeState.TimeScale
					.Select(f => string.Format("{0:0.}<sub>x</sub>", f))
					.ToReactiveProperty();
			}

			private ReactiveProperty<string> GetWindSpeedText() {
				return WeatherState.WindSpeed
					.Select(ws => $"{ws}<sub>KM/H</sub>")
					.ToReactiveProperty();
			}

			private ReactiveCommand GetIncreaseAbsoluteTimeCommand() {
				return Command.Create(() => {
					// Get the first hour in the list that is above the current one, wrapping around
					// to the first hour in the list
					float currentHour = TimeOfDay.Scaled.Value.Hour;
					// The list is ascending, so the first match is the next higher hour: current
					// 16 gives 21, and current 21.5 has no match and wraps to 5.
					float newHour = _allowedAbsoluteTimeHours
						.Where(h => h > currentHour)
						.DefaultIfEmpty(_allowedAbsoluteTimeHours[0])
						.First();

					// Set the new absolute time
					TimeState.SetAbsoluteTime(newHour);

					// Switch to manual mode
					SwitchToManualMode();
				});
			}

			private ReactiveCommand GetDecreaseAbsoluteTimeCommand() {
				return Command.Create(() => {
					// Get the last hour in the list that is below the current one by a small threshold,
					// wrapping around to the last hour in the list
					float currentHour = TimeOfDay.Scaled.Value.Hour;
					// The epsilon keeps the hour just set from being chosen again: at 16.03 the
					// test 16 < 15.98 fails, so 10 is picked; at 4 nothing matches and it wraps to
					// 21.
					float newHour = _allowedAbsoluteTimeHours
						.Where(h => h < currentHour - HOUR_SWITCHING_EPSILON)
						.DefaultIfEmpty(_allowedAbsoluteTimeHours.Last())
						.Last();

					// Set the new absolute time
					TimeState.SetAbsoluteTime(newHour);

					// Switch to manual mode
					SwitchToManualMode();
				});
			}

			private ReactiveCommand GetResetAbsoluteTimeCommand() {
				return Command.Create(() => {
					// Get the new (current) hour
					float newHour = Connect.Clock.TimeOfDay.Current.Value.Hour;

					// The scale is written only when it differs from 1, so an already normal scale
					// emits no change.
					if (TimeState.TimeScale.Value != 1f) {
						TimeState.SetTimeScale(1f);
					}

					// Set the new absolute time
					TimeState.SetAbsoluteTime(newHour);

					// Switch to auto mode
					SwitchToAutoMode();
				});
			}

			private ReactiveCommand GetIncreaseTimeSpeedCommand() {
				return Command.Create(
					TimeState.TimeScale
						.Select(ts => ts < _allowedTimeScales.Last()),
					() => {
						// Get the first speed that is above the current one
						int newSpeed =
							_allowedTimeScales
								.First(ts => ts > TimeState.TimeScale.Value);

						// Set the new speed
						TimeState.SetTimeScale(newSpeed);

						// Switch to manual mode
						SwitchToManualMode();
					});
			}

			private ReactiveCommand GetDecreaseTimeSpeedCommand() {
				return Command.Create(
					TimeState.TimeScale
						.Select(ts => ts > _allowedTimeScales.First()),
					() => {
						// Get the last speed that is below the current one
						int newSpeed =
							_allowedTimeScales
								.Last(ts => ts < TimeState.TimeScale.Value);

						// Set the new speed
						TimeState.SetTimeScale(newSpeed);

						// Switch to manual mode
						SwitchToManualMode();
					});
			}

			private ReactiveCommand GetResetTimeSpeedCommand() {
				return Command.Create(
					TimeState.TimeScale.IsNot(1f),
					() => TimeState.SetTimeScale(1f)
				);
			}


			private ReactiveCommand GetIncreaseWindSpeedCommand() {
				// Enabled only below 90, so one step from 80 reaches 90 at most.
				return Command.Create(WeatherState.WindSpeed.Select(ws => ws < 90), () => {
					WeatherState.WindSpeed.Value += 10;
				});
			}

			private ReactiveCommand GetDecreaseWindSpeedCommand() {
				return Command.Create(WeatherState.WindSpeed.Select(ws => ws > 0), () => {
					WeatherState.WindSpeed.Value -= 10;
				});
			}


			private ReactiveCommand GetNextScenarioCommand() {
				return Command.Create(() => {
					WeatherState.Scenario.Value = WeatherState.Scenario.Value.Next();
				});
			}

			private ReactiveCommand GetPreviousScenarioCommand() {
				return Command.Create(() => {
					WeatherState.Scenario.Value = WeatherState.Scenario.Value.Previous();
				});
			}

			private ReactiveCommand<WeatherScenario> GetSetScenarioCommand(
				ReactiveProperty<SubMenuType> currentlyOpenSubMenu) {

				// Picking a scenario also sends the device back to the main sub-menu.
				return Command.Create((WeatherScenario s) => {
					WeatherState.Scenario.Value = s;
					currentlyOpenSubMenu.Value = SubMenuType.Main;
				});
			}

			private ReactiveCommand GetEnterWeatherSubMenuCommand(
				ReactiveProperty<SubMenuType> currentlyOpenSubMenu) {

				// Enabled only while the weather sub-menu is not already open.
				return Command.Create(currentlyOpenSubMenu.IsNot(SubMenuType.Weather),
					() => currentlyOpenSubMenu.Value = SubMenuType.Weather);
			}

			private void SwitchToManualMode() {
				AppSettings.WeatherDeviceAutoMode.Value = false;
			}

			private void SwitchToAutoMode() {
				AppSettings.WeatherDeviceAutoMode.Value = true;
			}

			/// <summary>
			/// Must stay ascending: the increase command takes the first higher hour and the
			/// decrease command takes the last lower one, and both wrap to the ends of this list.
			/// </summary>
			private static float[] _allowedAbsoluteTimeHours = new float[] { 5, 10, 16, 21 };

			/// <summary>
			/// Ascending. The first entry, 0, and the last, 500, are the bounds that enable or
			/// disable the speed commands.
			/// </summary>
			private static int[] _allowedTimeScales = new int[] { 0, 1, 50, 100, 150, 200, 250, 300, 350,
				400, 450, 500 };
		}
	}
}
