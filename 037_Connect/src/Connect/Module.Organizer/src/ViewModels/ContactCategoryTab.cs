using System;
using System.Linq;
using Connect.GUISupport;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Translation;
using Connect.Organizer.Types;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using UniRx;
using UniRx.Operators;
using Assert = UnityEngine.Assertions.Assert;

namespace Connect.Organizer.ViewModels
{
    public class ContactCategoryTab : ViewModel
    {
        internal ContactCategoryType ContactCategoryType { get; private set; }


        // Beschriftung in Contacts
        public IReadOnlyReactiveProperty<string> Label { get; private set; }


        // Animation in Contacts
        public IReadOnlyReactiveProperty<bool> IsPulledDown { get; private set; }

        // Es ist Default vom Design
        public IReadOnlyReactiveProperty<bool> IsBold { get; private set; }

        // Wird von ContactList aufgerufen
        public ReactiveCommand ClickCommand { get; private set; }

        internal class Builder
        {
            //für kontaktliste, wo wir libcypher haben
            public ContactCategoryTab Build(
                ContactCategoryType categoryType,
                [CanBeNull] IReadOnlyReactiveProperty<string> label = null,
                [CanBeNull] IReadOnlyReactiveProperty<bool> isPulledDown = null,
                [CanBeNull] IReadOnlyReactiveProperty<bool> isBold = null,
                [CanBeNull] Action clickAction = null, 
                IObservable<bool> isInEditMode = null)
            {
                // Default: Erstellung ohne Label => Übersetzung muss passieren
                var tab = new ContactCategoryTab()
                {
                    ContactCategoryType = categoryType,
                    Label = label ?? GetTranslatedLabel(categoryType),
                    IsPulledDown = isPulledDown ?? new ReactiveProperty<bool>(false),
                    IsBold = isBold ?? new ReactiveProperty<bool>(false),
                    ClickCommand = isInEditMode == null ? new ReactiveCommand() : new ReactiveCommand(isInEditMode.IsFalse(), true),
                };
                if (clickAction != null)
                    tab.ClickCommand.Subscribe(clickAction);
                return tab;
            }

            //für Organizerscreen, wo wir die liste übergeben
            public ContactCategoryTab Build(ContactCategoryType categoryType, IObservable<IContactCategoryTabInteractor> tabInteractor) {
                // Gegebene 4
                IReadOnlyReactiveProperty<ContactCategoryTab> proxyTab = tabInteractor.Select(inter =>
                {
                    return inter?.CategoryTabs.Single(tab => tab.ContactCategoryType == categoryType);
                }).ToReactiveProperty();

                return new ContactCategoryTab
                {
                    ContactCategoryType = categoryType,
                    Label = proxyTab.Select(tab => tab?.Label ?? GetTranslatedLabel(categoryType)).Then(s => s).ToReactiveProperty(),
                    IsPulledDown = proxyTab.Select(tab => tab?.IsPulledDown ?? Observable.Return(false)).Then(s => s).ToReactiveProperty(),
                    IsBold = proxyTab.Select(tab => tab?.IsBold ?? Observable.Return(false)).Then(s => s).ToReactiveProperty(),
                    ClickCommand = new ReactiveCommand().WithSubscription(() =>
                    {
                        proxyTab.Value?.ClickCommand?.Execute();
                    }),
                };
            }
            private IReadOnlyReactiveProperty<string> GetTranslatedLabel(ContactCategoryType categoryType)
            {
                switch (categoryType)
                {
                    case ContactCategoryType.Contacts:
                        return Translator.tr2(R.Contacts);
                    case ContactCategoryType.Chatrooms:
                        return Translator.tr2(R.Chatrooms);
                    case ContactCategoryType.BrowsePublicChatrooms:
                        return Translator.tr2(R.BrowsePublicChatrooms);
                    case ContactCategoryType.InvitationsInbox:
                        return Translator.tr2(R.InvitationsInbox);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(categoryType), categoryType, null);
                }
            }
        }
    }
}
