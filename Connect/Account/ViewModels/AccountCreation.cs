/*
 * Registration view model whose localized labels call Translator on every get, while its form
 * elements and streams are assigned once by the Builder through private setters.
 */
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Networking;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Translation;
using UniRx;

namespace Connect.Account.ViewModels
{

	public partial class AccountCreation : ViewModel
	{

		public string RegionLocalizedText => Translator.tr("R.Region");

		public string PhoneNumberLocalizedText => Translator.tr("R.PhoneNumber");

		public string EnterRegistrationLocalizedText => Translator.tr("R.EnterRegistrationCode");

		public IObservable<string> RankNumberText { get; private set; }

		public string LureLocalizedText => Translator.tr("R.KickstarterUnlockScreenLure");

		public string RankNumberDescriptionLocalizedText => Translator.tr("R.KickstarterUnlockScreenRankNumberDescription");

		public string ErrorDescriptionLocalizedText { get; private set; }

		public FormElementButton ErrorLinkButton { get; private set; }

		public string SwitchRegitrationModeButtonText { get; private set; }

		public ReactiveProperty<string> StatusMessage { get; private set; }

		public FormElementDropdown Country { get; private set; }

		public IReadOnlyReactiveProperty<string> PhoneNumberPrefix { get; private set; }

		public FormElementInput PhoneNumber { get; private set; }

		public FormElementInput EmailAddress { get; private set; }

		public FormElementInput ActivationCode { get; private set; }

		public FormElementLabelButton SubmitButton { get; private set; }

		public FormElementLabelButton SwitchRegitrationModeButton { get; private set; }

		/// <summary>
		/// Forwards the network status's server reachability unchanged.
		/// </summary>
		public IReadOnlyReactiveProperty<bool> HasInternetConnection => NetworkStatus.IsServerReachable;

		/// <summary>
		/// Set by SubmitAccountDetails on every response. SubmitActivationCode reads its Value, so
		/// it must be filled before a code is submitted.
		/// </summary>
		internal AccountWebService.CreateAccountResult? Result;
	}
}
