/*
 * Builds the phone-number registration view model and wires its inputs to web calls. A phase is
 * derived from the activation-code field's visibility and text; it drives the submit button's
 * label, its enabled state and which request a click starts. SubmitAccountDetails sends the device
 * and account public keys and, on success, stores the code expiry and reveals the code field. The
 * countdown timer reads that expiry. A busy flag disables the button while a request runs.
 * Optional Android plugins prefill the phone number and auto-submit codes read from SMS.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Connect.Account.Internal;
using Connect.Crypto;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.NativePluginInteraction.Messages;
using Connect.NativePluginInteraction.Plugins;
using Connect.Networking;
using Connect.ScreenSpace;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Translation;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Account.ViewModels
{
	public partial class AccountCreation
	{

		#region Builder

		/// <summary>
		/// Builds new instance of a view model and subscribe its commands.
		/// </summary>
		internal class Builder
		{

            #region Dependencies

            /// <summary>
            /// Filled by Zenject field injection, so Build only works on an instance resolved from
            /// the container.
            /// </summary>
            [Inject]
            private ICryptoService CryptoService;

            [Inject]
            private AccountWebService AccountWebService;

            [Inject]
            private SessionWebService SessionWebService;

            [Inject]
            private AccountService AccountService;

		    /// <summary>
		    /// Optional bindings may leave this null; Build reaches both Android plugins only
		    /// through null-conditional calls.
		    /// </summary>
		    [InjectOptional]
		    private AndroidSMSPlugin AndroidSMSPlugin;

		    [InjectOptional]
		    private AndroidPhonePlugin AndroidPhonePlugin;

            [Inject]
            private AccountCreationByEmail.Builder AccountCreationByEmailBuilder; 

            [Inject]
            private ScreenSpaceViewStack ScreenSpaceViewStack;

            #endregion

            /// <summary>
            /// Builds a new AccountCreation object by initializing the view model, subscribing its inputs
            /// and connecting them to outputs.
            /// </summary>
            public AccountCreation Build()
            {
			    var model = new AccountCreation();

		        // Polls the available ranks immediately and then every five seconds.
		        model.RankNumberText = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(5))
		                .Then(_ => AccountWebService.GetAvailableUserRanks())
		                .Select(ranks => ranks.RankWithoutKickstarter.ToString());

		        model.StatusMessage = new ReactiveProperty<string>("");


				#region Account creation screen

				model.PhoneNumber = new FormElementInput();

                model.ActivationCode = new FormElementInput();

				model.SubmitButton = new FormElementLabelButton();

                model.Country = new FormElementDropdown(PhoneNumberUtils.CountryCodes.Select(x => x.Key).ToArray());

				// Follows the selected country; a dialing code of 49 gives "+49", which
				// SubmitAccountDetails prepends to the typed number.
				model.PhoneNumberPrefix = model.Country.Content.Select(x => $"+{PhoneNumberUtils.CountryCodes[x]}" ).ToReactiveProperty();

                model.SwitchRegitrationModeButton = new FormElementLabelButton();

				// Writing the trimmed text back re-triggers this stream, so repeated leading zeros
				// go one at a time: "0012" becomes "012", then "12".
				model.PhoneNumber.Text
						.Where(x => x.StartsWith("0"))
						.Select(x => x.Substring(1))
						.Subscribe(x => model.PhoneNumber.Text.Value = x);

				model.ActivationCode.IsVisible.Value = false;

				// A hidden code field means details entry. A visible, empty field means requesting
				// a new code. Any typed code means submitting it. Clearing the text therefore
				// switches the button to requesting a new code.
				var currentPhase = model.ActivationCode.IsVisible.CombineLatest(model.ActivationCode.Text, (isVisible, text) =>
				{
					if (!isVisible) return Phase.SubmitAccountDetails;
					if (text == "") return Phase.RequestNewActivationCode;
				    return Phase.SubmitActivationCode;
				}).ToReadOnlyReactiveProperty();

				var activationCodeExpirationDate = new ReactiveProperty<DateTime>();

				// The due time is already past, so this fires at once and then each second. It
				// emits the time left until expiry, which turns negative once the code has
				// expired.
				var activationCodeTimeout = Observable.Timer(DateTimeOffset.MinValue, TimeSpan.FromSeconds(1)).Select(d => activationCodeExpirationDate.Value - DateTime.UtcNow);

				// This toggles account details input and activation code
				currentPhase.Select(x => x == Phase.SubmitAccountDetails).Subscribe(x =>
				{
					// The number is editable only in the details phase, so it cannot change while
					// a code for it is pending.
					model.PhoneNumber.IsEnabled.Value = x;
					model.ActivationCode.IsVisible.Value = !x;
				});


				currentPhase.Switch<Phase, string>(x =>
				{
					x.Case(Phase.SubmitAccountDetails).Return(Translator.tr2(R.CreateAccount));
					x.Case(Phase.SubmitActivationCode).Return(Translator.tr2(R.SubmitActivationCode));
					// Seconds are not padded: 2 minutes 5 seconds shows as "(2:5)".
					x.Case(Phase.RequestNewActivationCode).Return(activationCodeTimeout.Select(d => Translator.tr2(R.RequestNewActivationCode) + $" ({d.Minutes}:{d.Seconds})"));
				})
				.Subscribe(model.SubmitButton.Text);
		        model.SubmitButton.Text.Value = currentPhase.Value == Phase.SubmitAccountDetails
					? Translator.tr("R.CreateAccount")
					: Translator.tr("R.SubmitActivationCode");

                var currentlyExecutingSubmitAction = new ReactiveProperty<bool>(false);
				// The button is enabled only when no request is running and the phase allows it.
				// Details need a non-empty number, a typed code is always submittable, and a new
				// code only once the countdown has gone below zero ticks.
				ObservableUtils.AllTrue(
					currentlyExecutingSubmitAction.IsFalse(),
					currentPhase.Switch<Phase, bool>(x => x
						.Case(Phase.SubmitAccountDetails).Return(model.PhoneNumber.Text.IsNotNullOrEmpty())
						.Case(Phase.SubmitActivationCode).Return(true)
						.Case(Phase.RequestNewActivationCode).Return(activationCodeTimeout.Select(d => d.Ticks < 0))
					)
				)
				.Subscribe(model.SubmitButton.IsEnabled);

				// The phase is read at click time. The inner request's first value, error or
				// completion each clear the busy flag.
				model.SubmitButton.ClickCommand.Do(_ => currentlyExecutingSubmitAction.Value = true)
				.Select(_ => currentPhase.Value)
				.Switch<Phase, IObservable<Unit>>(x =>
				{
					x.Case(Phase.SubmitAccountDetails).Return(this.SubmitAccountDetails(model, activationCodeExpirationDate));
					x.Case(Phase.SubmitActivationCode).Return(this.SubmitActivationCode(model));
					x.Case(Phase.RequestNewActivationCode).Return(this.RequestNewActivationCode(model, activationCodeExpirationDate));
				})
				.Subscribe(action => action.Subscribe(_ => currentlyExecutingSubmitAction.Value = false, _ => currentlyExecutingSubmitAction.Value = false, () => currentlyExecutingSubmitAction.Value = false));

                AndroidPhonePlugin?
                    .GetPhoneNumber()
                    .WhereNotNull()
                    .Subscribe(number =>
                    {
                        // With no matching dialing code, FirstOrDefault yields a default pair
                        // whose key is null, which the next check stops on.
                        var cc = PhoneNumberUtils.CountryCodes.FirstOrDefault(x => number.StartsWith($"+{x.Value}"));
                        var countryName = cc.Key;

                        if (countryName == null) return;

                        var countryIndex = model.Country.Options.Value.FindIndex(option => option == countryName);

                        if (countryIndex < 0) return;

                        // For "+49151..." with code 49, the prefix length is 3 and the number
                        // field gets "151...".
                        var prefixLength = $"+{cc.Value}".Length;

                        model.Country.SelectedOption.Value = countryIndex;
                        model.PhoneNumber.Text.Value = number.Substring(prefixLength);
                    })
                    .DisposeWith(model);

                // Only SMS from the sender "connect" are used, and the first run of digits in the
                // body becomes the code. Filling the code makes the phase SubmitActivationCode, so
                // the click that follows submits it.
                AndroidSMSPlugin?
                    .IncomingSMS
                    .Where(x => x.Address == "connect")
                    .Select(x => new Regex(@".*?(\d+).*?").Match(x.Body))
                    .Where(x => x.Success)
                    .Select(x => x.Groups[1].Value)
                    .Subscribe(token =>
                    {
                        model.ActivationCode.Text.Value = token;
                        model.SubmitButton.ClickCommand.Execute();
                    })
                    .DisposeWith(model);

                model.ErrorDescriptionLocalizedText = Translator.tr("Startup.RegisterScreen.ErrorReportDescription");
                model.ErrorLinkButton = new FormElementButton();
                // Opens a mail link for error reports.
                model.ErrorLinkButton.ClickCommand.Subscribe(d => Application.OpenURL("mailto: support@company.example"));
                ((ReactiveProperty<string>) model.ErrorLinkButton.Content).Value = Translator.tr("Startup.RegisterScreen.ErrorReportButton");

                model.SwitchRegitrationModeButton.ClickCommand.Subscribe(d =>
                {
                    // Pushes a freshly built email-registration view model onto the screen stack.
                    ScreenSpaceViewStack.Load(AccountCreationByEmailBuilder.Build());
                });
                model.SwitchRegitrationModeButtonText = Translator.tr("Startup.RegisterScreen.SwitchToEmailMode");

                #endregion

                return model;
            }

            /// <summary>
            /// Both public keys are fetched and zipped, so the request waits for both. An error
            /// message goes to StatusMessage and leaves the code field hidden. Success stores the
            /// expiry and shows the empty code field, which starts the request-new countdown.
            /// </summary>
            private IObservable<Unit> SubmitAccountDetails(AccountCreation vm, ReactiveProperty<DateTime> activationCodeExpirationDate)
            {
				return Observable.ReturnUnit()
                    // Create request
                    .ContinueWith(d => CryptoService.GetDevicePublicKey().Select(key => new AccountWebService.DeviceInfo
                    {
                        Identifier = UnityBridge.Device.Identifier,
                        Name = UnityBridge.Device.Name,
                        Type = UnityBridge.Device.Type,
                        Model = UnityBridge.Device.Model,
                        PublicKey = key
                    }).Zip(
                        CryptoService.GetAccountPublicKey().Select(key => new AccountWebService.AccountInfo
                        {
                            PhoneNumber = vm.PhoneNumberPrefix.Value + vm.PhoneNumber.Text.Value,
                            PublicKey = key,
                            KickstarterUnlockCode = null,
                            EmailAddress = string.Empty
                        }), (deviceInfo, accountInfo) => new { deviceInfo, accountInfo })
                    )
                    // Send request
                    .Then(x => AccountWebService.CreateAccount(x.accountInfo, x.deviceInfo))
                    // Apply result
                    .Do(result =>
                    {
                        // Stored even when the call reports an error; SubmitActivationCode later
                        // reads Result.Value.
                        vm.Result = result;
                        if (result.ErrorMessage != null)
                        {
                            vm.StatusMessage.Value = result.ErrorMessage;
                        }
                        else
                        {
                            activationCodeExpirationDate.Value = result.ActivationCodeValidUntil;
                            vm.ActivationCode.IsVisible.Value = true;
                        }
                    })
                    .SelectUnit();
            }

            private IObservable<Unit> SubmitActivationCode(AccountCreation model)
            {
                // Takes the current code once and activates the session with it. Ok hands the
                // stored creation result to AccountService. Other values throw, and the error
                // still clears the busy flag.
                return model.ActivationCode.Text.Take(1)
                    .ContinueWith(SessionWebService.ActivateSession)
                    .Do(result =>
                    {
                        switch (result)
                        {
                            case SessionActivationResult.Ok:
                                AccountService.CreateAccount(model.Result.Value);
                                break;
                            case SessionActivationResult.InvalidToken:
                                model.StatusMessage.Value = Translator.tr("R.InvalidActivationCode");
                                break;
                            case SessionActivationResult.ExpiredToken:
                                model.StatusMessage.Value = Translator.tr("R.ExpiredActivationCode");
                                // Clearing the code flips the phase back to requesting a new code.
                                model.ActivationCode.Text.Value = "";
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(nameof(result), result, null);
                        }
                    })
                    .SelectUnit();
            }

            private IObservable<Unit> RequestNewActivationCode(AccountCreation vm, ReactiveProperty<DateTime> activationCodeExpirationDate)
            {
                // A new code is obtained by resending the full account details, which also
                // refreshes the expiry.
                return SubmitAccountDetails(vm, activationCodeExpirationDate);
            }

            private enum Phase
            {
                SubmitAccountDetails = 0,
                SubmitActivationCode = 1,
                RequestNewActivationCode = 2
            }
		}
		#endregion
	}
}
