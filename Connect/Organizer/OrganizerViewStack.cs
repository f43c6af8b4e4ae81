/*
 * Holds the organizer's stack of loaded view models and builds the tabs that drive it. Init
 * derives the current page index from loaded models, builds one OrganizerTab per OrganizerTabType
 * and one ContactCategoryTab per ContactCategoryType, and creates TurnToPageCommand, which the
 * tabs execute to change pages. A change within the same tab loads the next model directly. A
 * change to another tab loads a TurnPageAnimation, which later swaps the models itself. Initialize
 * reports each loaded model to the contact service as the organizer's focus.
 */
using System;
using System.Linq;
using Connect.Contacts;
using Connect.Contacts.Types;
using Connect.GUISupport;
using Connect.Organizer.Types;
using Connect.Organizer.ViewModels;
using Connect.Common.Interfaces;
using Connect.Organizer.ViewModels.Chat;
using Connect.Organizer.ViewModels.Contacts;
using Connect.Organizer.ViewModels.Items;
using Connect.Organizer.ViewModels.Profiles;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities;
using UniRx;
using Zenject;
using ContactsServiceInterface = Connect.Contacts.IContactService;

using Connect.UnityBridge.Provider;

namespace Connect.Organizer
{
    public class OrganizerViewStack : ViewStack, Common.Interfaces.IInitializePostLogin
    {
        public OrganizerViewStack() : base("Organizer") { }


        // Eigentlich nur populate
        [Inject]
        void Init() {
            // Only loaded values that implement IHasPageIndex update this, so while a
            // TurnPageAnimation is loaded it keeps the last real page's index. It is set before
            // OrganizerTabs because OrganizerTab.Builder.GetIsActive reads CurrentPageIndex from
            // its injected OrganizerViewStack.
            CurrentPageIndex = this.OfType<IHasPageIndex>().Select(pageModel => pageModel.PageIndex).ToReactiveProperty();

            OrganizerTabs = EnumUtils.AsArray<OrganizerTabType>()
                .Select(t => OrganizerTabBuilder.Build(t))
                .ToArray();
            // Any loaded model that is not an IContactCategoryTabInteractor arrives as null, and
            // the tabs then fall back to their default label and values.
            CategoryTabs = EnumUtils.AsArray<ContactCategoryType>()
                .Select(categoryType => CategoryTabBuilder.Build(categoryType, this.Select(vm => vm as IContactCategoryTabInteractor)))
                .ToArray();

            TurnToPageCommand = Command.Create<IHasPageIndex>(nextViewModel => {
                ViewModel oldModel = this.Value;
                // A composite or animation means a page turn is already running, so further
                // requests are dropped, not queued.
                if (oldModel is CompositeViewModel) // Wird gerade schon ausgelagert, weiteren Fokus ignorieren
                    return;

                if (oldModel is TurnPageAnimation) // Animation wird gerade schon ausgelagert, unwichtig
                    return;

                // PageIndex equality compares only the tab type, so going from one Contacts page
                // to another Contacts page loads directly.
                if (nextViewModel.PageIndex == CurrentPageIndex.Value) { // Es wird im gleichen Tab getauscht, das heißt es gibt keine vernünftige Animation
                    Load(nextViewModel as ViewModel);
                    return;
                }

                TurnPageAnimation transitionModel = TurnPageAnimationBuilder.Build(oldModel, nextViewModel); // Erstelle viewmodel für Animation
                // The old page stays loaded beside the animation until the animation unloads it.
                if (oldModel != null)
                    Load(CompositeViewModel.Compose(oldModel, transitionModel)); // Lade View mit Animation
                else
                    Load(transitionModel); // Lade Animation
            });
        }


        public void Initialize() {
            this.Subscribe(vm =>
            {
                // Models that are not a ClientContactProfile send a null ContactInfo, so focus is
                // requested on every load.
                ContactInfo info = null;
                var clientProfile = vm as ClientContactProfile;

                if (clientProfile != null)
                {
                    info = clientProfile.ContactInfo;
                }
                ContactService.RequestFocusContact(FocusObject.Organizer, info);
            });
        }

        [Inject] private IContactService ContactService;

        public ContactCategoryTab[] CategoryTabs { get; private set; }


        public OrganizerTab[] OrganizerTabs { get; private set; }

        public IReadOnlyReactiveProperty<OrganizerPageIndex> CurrentPageIndex { get; private set; }

        // OrganizerTab und CategoryTab
        public ReactiveCommand<IHasPageIndex> TurnToPageCommand { get; private set; }

        [Inject] private ContactCategoryTab.Builder CategoryTabBuilder;

        [Inject] private OrganizerTab.Builder OrganizerTabBuilder;
        [Inject] private TurnPageAnimation.Builder TurnPageAnimationBuilder;
    }
}
