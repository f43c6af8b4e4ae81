/*
 * Builds the view model for registering an account by email address, in two steps: submit the
 * email together with freshly fetched device and account public keys, then enter the activation
 * code. The Builder derives the current phase from two things: whether the activation-code input
 * is visible, and its text. That phase picks the submit button's label, its enabled state and
 * which request a click runs. An expiration time shared by these streams comes from the
 * account-creation result and drives a one-second countdown. A successful activation passes the
 * stored creation result to the account service.
 */
using System;
using System.Linq;

using UnityEngine;

using UniRx;

using Zenject;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.ScreenSpace;
using Connect.Account.Internal;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Crypto;
using Connect.Networking;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy;
using Connect.ServerProxy._Generated.Enums;
using Connect.Translation;
using Connect.UnityBridge;
using AvailableUserRanks = Connect.ServerProxy._Generated.WebServices.AccountWebService.AvailableUserRanks;
using CreateAccountResult = Connect.ServerProxy._Generated.WebServices.AccountWebService.CreateAccountResult;
using DeviceInfo = Connect.ServerProxy._Generated.WebServices.AccountWebService.DeviceInfo;
using AccountInfo = Connect.ServerProxy._Generated.WebServices.AccountWebService.AccountInfo;

namespace Connect.Account.ViewModels
{
	public class AccountCreationByEmail : ViewModel
	{
		public string EmailAddressLocalizedText { get { return Translator.tr("Startup.RegisterScreen.ByEmail.EmailAddress"); } }
		public string EnterActivationCodeLocalizedText { get { return Translator.tr("Startup.RegisterScreen.ByEmail.EnterActivationCode"); } }
		public string LureLocalizedText { get { return Translator.tr("R.KickstarterUnlockScreenLure"); } }
		public string RankNumberDescriptionLocalizedText { get { return Translator.tr("R.KickstarterUnlockScreenRankNumberDescription"); } }

		/// <summary>
		/// Emits immediately and then every five seconds; each tick queries the server for
		/// available ranks and turns one of its counts into text.
		/// </summary>
		public IObservable<string> RankNumberText { get; private set; }
		public string ErrorDescriptionLocalizedText { get; private set; }
		public FormElementButton ErrorLinkButton { get; private set; }
		public string SwitchRegitrationModeButtonText { get; private set; }

		public ReactiveProperty<string> StatusMessage { get; private set; }
		public FormElementInput EmailAddress { get; private set; }
		public FormElementInput ActivationCode { get; private set; }
		public FormElementLabelButton SubmitButton { get; private set; }
		public FormElementLabelButton SwitchRegitrationModeButton { get; private set; }

		public IReadOnlyReactiveProperty<bool> HasInternetConnection { get { return NetworkStatus.IsServerReachable; } }

		/// <summary>
		/// Written by every account-creation response, including error responses;
		/// SubmitActivationCode reads its Value, which is set before the code input is ever shown.
		/// </summary>
		internal CreateAccountResult? Result = null;

		internal class Builder
		{
			[Inject] private ICryptoService CryptoService;
			[Inject] private AccountWebService AccountWebService;
			[Inject] private SessionWebService SessionWebService;
			[Inject] private AccountService AccountService;
			[Inject] private ScreenSpaceViewStack ScreenSpaceViewStack;
			[Inject] private AccountCreation.Builder AccountCreationBuilder;

			/// <summary>
			/// Never stored; always recomputed from the activation-code input's visibility and
			/// text.
			/// </summary>
			private enum Phase
			{
				SubmitAccountDetails,
				SubmitActivationCode,
				RequestNewActivationCode,
			}

			public AccountCreationByEmail Build()
			{
				var model = new AccountCreationByEmail();

				model.RankNumberText = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(5))
					.Then(_ => AccountWebService.GetAvailableUserRanks())
					.Select(ranks => ranks.RankWithoutKickstarter.ToString());

				model.StatusMessage = new ReactiveProperty<string>("");
				model.ActivationCode = new FormElementInput("", "");
				model.SubmitButton = new FormElementLabelButton("");
				model.EmailAddress = new FormElementInput("", "");
				model.SwitchRegitrationModeButton = new FormElementLabelButton("");

				// Must start hidden so the derived phase begins at SubmitAccountDetails.
				model.ActivationCode.IsVisible.Value = false;
				// Hidden input gives SubmitAccountDetails; visible with empty text gives
				// RequestNewActivationCode; visible with any text gives SubmitActivationCode.
				var currentPhase = model.ActivationCode.IsVisible.CombineLatest(model.ActivationCode.Text, (isVisible, text) =>
					!isVisible ? Phase.SubmitAccountDetails : text == "" ? Phase.RequestNewActivationCode : Phase.SubmitActivationCode)
					.ToReadOnlyReactiveProperty();

				// Defaults to DateTime.MinValue, so the countdown stays negative until a creation
				// result sets a real expiry.
				var activationCodeExpirationDate = new ReactiveProperty<DateTime>();
				// The due time lies in the past, so this emits right away and then every second:
				// the time left until expiry, compared against UTC now, negative once passed.
				var activationCodeTimeout = Observable.Timer(DateTimeOffset.MinValue, TimeSpan.FromSeconds(1))
					.Select(_ => activationCodeExpirationDate.Value - DateTime.UtcNow);

				// Locks the email field and reveals the code input in both later phases.
				currentPhase.Select(x => x == Phase.SubmitAccountDetails)
					.Subscribe(x =>
					{
						model.EmailAddress.IsEnabled.Value = x;

						model.ActivationCode.IsVisible.Value = !x;
					});

				// In the resend phase the label ticks every second with a minutes:seconds suffix,
				// e.g. 125 seconds left gives "(2:05)".
				currentPhase
					.Switch<Phase, string>(x =>
					{
						x.Case(Phase.SubmitAccountDetails).Return(Translator.tr2(R.StartupRegisterScreenRequestSubmit));

						x.Case(Phase.SubmitActivationCode).Return(Translator.tr2(R.StartupRegisterScreenSubmitSubmit));

						x.Case(Phase.RequestNewActivationCode).Return(
							activationCodeTimeout
							.Select(d =>
								Translator.tr2(R.StartupRegisterScreenActivationCodeExpiredSubmit) +
								" (" + string.Format("{0}:{1:00}", d.Minutes, d.Seconds) + ")"));
					})
					.Subscribe(model.SubmitButton.Text);

				// Prevents double submission. The button is enabled only while no request is in
				// flight and the phase allows it: a non-empty email, any code, or, for resend, a
				// countdown that has gone negative.
				var currentlyExecutingSubmitAction = new ReactiveProperty<bool>(false);
				ObservableUtils
					.AllTrue(currentlyExecutingSubmitAction.IsFalse(), currentPhase
						.Switch<Phase, bool>(x =>
						{
							x.Case(Phase.SubmitAccountDetails).Return(model.EmailAddress.Text.IsNotNullOrEmpty());

							x.Case(Phase.SubmitActivationCode).Return(true);

							x.Case(Phase.RequestNewActivationCode).Return(
								activationCodeTimeout
								.Select(d => d.Ticks < 0));
						})
					)
					.Subscribe(model.SubmitButton.IsEnabled);

				// Each click marks a request in flight and snapshots the phase at that moment. The
				// inner subscription clears the flag on a value, an error or completion, so a
				// failed request re-enables the button.
				model.SubmitButton.ClickCommand
					.Do(_ => currentlyExecutingSubmitAction.Value = true)
					.Select(_ => currentPhase.Value)
					.Switch<Phase, IObservable<Unit>>(x =>
					{
						x.Case(Phase.SubmitAccountDetails).Return(SubmitAccountDetails(model, activationCodeExpirationDate));

						x.Case(Phase.SubmitActivationCode).Return(SubmitActivationCode(model));

						x.Case(Phase.RequestNewActivationCode).Return(RequestNewActivationCode(model, activationCodeExpirationDate));
					})
					.Subscribe(x => x.Subscribe(_ => currentlyExecutingSubmitAction.Value = false, _ => currentlyExecutingSubmitAction.Value = false, () => currentlyExecutingSubmitAction.Value = false));

				model.ErrorDescriptionLocalizedText = Translator.tr("Startup.RegisterScreen.ErrorReportDescription");
				model.ErrorLinkButton = new FormElementButton();

				// Opens the platform's mail client addressed to support.
				model.ErrorLinkButton.ClickCommand.Subscribe(_ => Application.OpenURL("mailto: support@helpdesk.example"));
				((ReactiveProperty<string>) model.ErrorLinkButton.Content).Value = Translator.tr("Startup.RegisterScreen.ErrorReportButton");

				// Replaces this screen with the view model from the injected
				// AccountCreation.Builder.
				model.SwitchRegitrationModeButton.ClickCommand
					.Subscribe(_ => ScreenSpaceViewStack.Load(AccountCreationBuilder.Build()));

				model.SwitchRegitrationModeButtonText = Translator.tr ("Startup.RegisterScreen.SwitchToPhoneMode");

				return model;
			}

			/// <summary>
			/// ReturnUnit().ContinueWith defers the key lookups and the email read until
			/// subscription, so each click uses current values. The phone number is sent empty and
			/// the unlock code null.
			/// </summary>
			private IObservable<Unit> SubmitAccountDetails(AccountCreationByEmail vm, ReactiveProperty<DateTime> activationCodeExpirationDate)
			{
				return Observable.ReturnUnit()
					.ContinueWith(_ => Observable.Zip(
							CryptoService.GetDevicePublicKey().Select(key => new DeviceInfo { Identifier = Device.Identifier, Name = Device.Name, Type = Device.Type, Model = Device.Model, PublicKey = key }),
							CryptoService.GetAccountPublicKey().Select((key) => new AccountInfo{ PhoneNumber = string.Empty, PublicKey = key, KickstarterUnlockCode = null, EmailAddress = vm.EmailAddress.Text.Value }),
							(deviceInfo, accountInfo) => new { deviceInfo, accountInfo }
										)
							.Then(x => AccountWebService.CreateAccount(x.accountInfo, x.deviceInfo))
							.Do(result =>
							{
								vm.Result = result;

								// An error keeps the code input hidden, so the phase stays
								// SubmitAccountDetails and the user can retry.
								if (result.ErrorMessage != null)
								{
									vm.StatusMessage.Value = result.ErrorMessage;
								}
								else
								{
									activationCodeExpirationDate.Value = result.ActivationCodeValidUntil;
									// Revealing the input advances the phase: to
									// RequestNewActivationCode while the code text is empty,
									// otherwise to SubmitActivationCode.
									vm.ActivationCode.IsVisible.Value = true;
								}
							})
							.SelectUnit()
						);
			}

			private IObservable<Unit> SubmitActivationCode(AccountCreationByEmail model)
			{
				// A reactive property replays its current value, so Take(1) captures the code as
				// typed at click time and passes it to ActivateSession.
				return model.ActivationCode.Text
					.Take(1)
					.ContinueWith(SessionWebService.ActivateSession)
					.Do(result =>
					{
						switch (result)
						{
							case SessionActivationResult.Succeeded:
								AccountService.CreateAccount(model.Result.Value);
								break;
							case SessionActivationResult.WrongActivationCode:
								model.StatusMessage.Value = Translator.tr("R.InvalidActivationCode");
								break;
							case SessionActivationResult.ExpiredActivationCode:
								model.StatusMessage.Value = Translator.tr("R.ExpiredActivationCode");
								// Clearing the text moves the phase to RequestNewActivationCode,
								// turning the button into the resend countdown.
								model.ActivationCode.Text.Value = "";
								break;
							default:
								// Throwing inside Do errors the request stream, which still clears
								// the in-flight flag through the error handler.
								throw new ArgumentOutOfRangeException("result", result, null);
						}
					})
					.SelectUnit();
			}

			private IObservable<Unit> RequestNewActivationCode(AccountCreationByEmail vm, ReactiveProperty<DateTime> activationCodeExpirationDate)
			{
				// Resending repeats the full account creation with the unchanged, locked email,
				// which yields a fresh expiration time.
				return SubmitAccountDetails(vm, activationCodeExpirationDate);
			}
		}
	}
}
