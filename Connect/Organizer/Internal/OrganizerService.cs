/*
 * Opens the organizer on the contact that owns a given network user. It finds that contact in the
 * current contact list, builds its profile view model from the whole list plus the found index,
 * and turns the organizer view stack to that page. Only then does it request focus for the
 * organizer.
 */
using System.Linq;
using Connect.Common;
using Connect.Contacts;
using Connect.Organizer.ViewModels.Contacts;
using Connect.UnityBridge.Provider;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods;
using Zenject;

namespace Connect.Organizer.Internal
{
	internal class OrganizerService : IOrganizerService
    {
	    [Inject] private IFocusObjectProvider                FocusObjectProvider;
	    [Inject] private IContactService                     ContactService;
	    [Inject] private OrganizerViewStack                  OrganizerViewStack;
	    [Inject] private ClientContactProfile.Builder        ClientContactProfileBuilder;

	    public void OpenAndFocusContactProfile(NetworkUser networkUser)
        {
            var contacts = ContactService.Contacts.Value;
            // FindIndex gives -1 when no contact lists this network user. The assertion below
            // requires the user to belong to some contact before the index is used.
            var index = contacts.FindIndex(ci => ci.NetworkUserInfos.Any(nui => nui.NetworkUser == networkUser));
            Assert.That(index >= 0);

            var vm = ClientContactProfileBuilder.Build(contacts, index);
            OrganizerViewStack.TurnToPageCommand.Execute(vm);

            FocusObjectProvider.RequestFocus(FocusObject.Organizer);
        }
    }
}
