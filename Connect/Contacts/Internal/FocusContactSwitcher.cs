/*
 * Publishes the contact for the current focus object. Request records a contact per focus object.
 * Each request or focus change runs Update, which picks the current focus object's contact. If
 * there is none, it falls back to the first non-null recorded contact, or null.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Contacts.Types;
using Connect.UnityBridge.Provider;
using UniRx;
using Zenject;

namespace Connect.Contacts.Internal
{
	internal class FocusContactSwitcher : ReactiveProperty<ContactInfo>
	{
		private readonly Dictionary<FocusObject, ContactInfo> _contactsByFocusObject = new Dictionary<FocusObject, ContactInfo>();

		[Inject] private IFocusObjectProvider FocusObjectProvider;
		
		public void Request(FocusObject focusObject, ContactInfo contactInfo)
		{
			// A null contact keeps the key but makes Update fall back.
			_contactsByFocusObject[focusObject] = contactInfo;
			Update();
		}

		/// <summary>
		/// Zenject calls [Inject] methods after field injection, so FocusObjectProvider is set
		/// before the subscription.
		/// </summary>
		[Inject]
		private void UpdateFocusContactOnFocusChange()
		{
			FocusObjectProvider.CurrentFocusObject
				.Subscribe(_ => Update());
		}

		private void Update()
		{
			var currentFocusObject = FocusObjectProvider.CurrentFocusObject.Value;
			ContactInfo currentContact = null;
			if (_contactsByFocusObject.TryGetValue(currentFocusObject, out currentContact))
			{
				if (currentContact != null)
				{
					Value = currentContact;
					return;
				}
			}

			// Dictionary does not guarantee the enumeration order of Values, so which contact is
			// picked here is not defined.
			Value = _contactsByFocusObject.Values.FirstOrDefault(fc => fc != null);
		}
	}
}
