/*
 * Builds two-choice note view models for contact actions. Builder offers a removal note with a
 * single active choice, and a category note whose choices either add or remove the contact from a
 * category or send a contact request for it. Each choice command makes its service call and then
 * executes CloseCommand, the inherited GoBackCommand, so the note leaves its view stack after
 * acting. Header and choice texts are reactive properties, and in the category note the choice
 * texts are derived from the header.
 */
using System;
using System.Collections.Generic;
using Connect.Contacts;
using Connect.Contacts.Types;
using Connect.GUISupport;
using Connect.Organizer.ViewModels.Contacts;
using Connect.ScreenSpace;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.TutorBot;
using Connect.Utilities;
using Connect.UnityBridge.Provider;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Organizer.ViewModels.Notes
{
    [Obsolete("Now the memo is being used in ClientContactProfile.cs")]
    public class ContactCategoryNote : StackedViewModel
    {
        public IReadOnlyReactiveProperty<string> Header { get; private set; }
        public IReadOnlyReactiveProperty<string> FirstChoiceText { get; private set; }
        public IReadOnlyReactiveProperty<Sprite> FirstChoiceSprite { get; private set; }
        public ReactiveCommand FirstChoiceCommand { get; private set; }
        public IReadOnlyReactiveProperty<string> SecondChoiceText { get; private set; }
        public IReadOnlyReactiveProperty<Sprite> SecondChoiceSprite { get; private set; }
        public ReactiveCommand SecondChoiceCommand { get; private set; }
        /// <summary>
        /// Aliases the inherited GoBackCommand, so closing a note goes back on its stack.
        /// </summary>
        public ReactiveCommand CloseCommand { get { return GoBackCommand; } }


        internal class Builder
        {
            /// <summary>
            /// These fields are filled by Zenject injection, so a Builder has to come from the
            /// container for them to be set.
            /// </summary>
            [Inject] IContactSpritesProvider ContactSpritesProvider;
            [Inject] IContactColorsProvider ContactColorsProvider;
            [Inject] IContactService ContactService;
            [Inject] OrganizerViewStack OrganizerViewStack;
            [Inject] ScreenSpaceViewStack ScreenSpaceViewStack;
            [Inject] ContactList.Builder ContactListBuilder;

            public ContactCategoryNote RemoveContact(ContactInfo contactInfo)
            {
                var vm = new ContactCategoryNote();
                vm.Header = new ReactiveProperty<string>(Translation.Translator.tr("R.RemoveContact", contactInfo.Name));
                vm.FirstChoiceText = new ReactiveProperty<string>(Translation.Translator.tr("R.RemoveNamedContact", contactInfo.Name.Value));
                vm.FirstChoiceSprite = new ReactiveProperty<Sprite>(ContactSpritesProvider.GetRemoveContactSprite());
                // Order matters: the contact is removed, the note closes, and only then is a fresh
                // contact list built and shown, so the list is built after the removal call.
                vm.FirstChoiceCommand = Command.Create(() =>
                {
                    ContactService.RemoveContact(contactInfo.ClientContactID);
                    vm.CloseCommand.Execute();
                    OrganizerViewStack.TurnToPageCommand.Execute(ContactListBuilder.Build());
                });
                // The removal note has no second action: its text is empty, its sprite is null and
                // its command is disabled.
                vm.SecondChoiceText = new ReactiveProperty<string>("");
                vm.SecondChoiceSprite = new ReactiveProperty<Sprite>();
                vm.SecondChoiceCommand = Command.CreateDisabled();
                return vm;
            }

            public ContactCategoryNote ToggleCategory(ContactInfo contactInfo, ContactCategoryType ccType,
                                                      bool addToCategory, bool canCreateContactRequest)
            {
                // The category's translated name, coloured by ColorFromCategory; for an unlisted
                // category that method throws, so building fails before any view model exists.
                var headerText = new ReactiveProperty<string>((Translation.Translator.tr("ContactCategoryType." + ccType)).Colorized(ColorFromCategory(ccType)));
                var firstChoiceSprite = addToCategory ? ContactSpritesProvider.GetAddContactSprite() : ContactSpritesProvider.GetRemoveContactSprite();
                var secondChoiceSprite = ContactSpritesProvider.GetRequestContactSprite();
                var vm = new ContactCategoryNote();
                vm.Header = headerText;
                // Derived through Select from the header, so the choice text re-translates
                // whenever the header changes. addToCategory picks the add or remove phrasing,
                // matching the sprite chosen above.
                vm.FirstChoiceText = headerText.Select(name => Translation.Translator.tr(addToCategory ? "R.AddContactToCategory" : "R.RemoveContactFromCategory", name)).ToReactiveProperty();
                vm.FirstChoiceSprite = new ReactiveProperty<Sprite>(firstChoiceSprite);

                vm.FirstChoiceCommand = Command.Create(() =>
                    {
                        // Sends a single category change: the pair tells the service to set ccType
                        // to addToCategory for this contact.
                        ContactService.SetContactCategories(contactInfo.ClientContactID, new KeyValuePair<ContactCategoryType, bool>(ccType, addToCategory));
                        vm.CloseCommand.Execute();
                        QuestTrigger.ContactAddedToCategory.Execute();
                    });

                vm.SecondChoiceText = headerText.Select(name => Translation.Translator.tr("R.ContactCategoryRequest", name)).ToReactiveProperty();
                vm.SecondChoiceSprite = new ReactiveProperty<Sprite>(secondChoiceSprite);
                // The can-execute stream is one value computed here, so the request choice is
                // enabled or disabled once, at build time. It requires a user ID, which the action
                // then reads through ConnectUserID.Value.
                vm.SecondChoiceCommand = Command.Create(Observable.Return(contactInfo.ConnectUserID.HasValue && canCreateContactRequest), () =>
                    {
                        ContactService.CreateContactRequest(contactInfo.ConnectUserID.Value, ccType);
                        vm.CloseCommand.Execute();
                    });

                return vm;
            }

            /// <summary>
            /// Maps each of the four known categories to its colour from the provider; any other
            /// value throws ArgumentOutOfRangeException.
            /// </summary>
            public Color ColorFromCategory(ContactCategoryType ccType)
            {
                switch (ccType)
                {
                    case ContactCategoryType.Private:
                        return ContactColorsProvider.GetPrivateColor();
                    case ContactCategoryType.Friends:
                        return ContactColorsProvider.GetFriendsColor();
                    case ContactCategoryType.Colleagues:
                        return ContactColorsProvider.GetColleaguesColor();
                    case ContactCategoryType.Public:
                        return ContactColorsProvider.GetPublicColor();
                    default:
                        throw new ArgumentOutOfRangeException("ccType", ccType, null);
                }
            }


        }
    }
}
