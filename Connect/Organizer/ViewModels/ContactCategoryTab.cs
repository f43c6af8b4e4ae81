/*
 * A view model for one contact-category tab: label, pulled-down and bold flags, badge count and a
 * click command. Its Builder makes three kinds of tab. A standalone tab is built from given or
 * default values. A filter tab's pulled-down flag shows whether the category is filtered. An
 * organizer tab mirrors the same-category tab of whichever IContactCategoryTabInteractor is
 * currently loaded and forwards clicks to it.
 */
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

        // Zahl am Tab (z.B. Anfragen)
        public IReadOnlyReactiveProperty<int> BadgeNumber { get; private set; }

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
                    BadgeNumber = new ReactiveProperty<int>(0),
                    ClickCommand = isInEditMode == null ? new ReactiveCommand() : new ReactiveCommand(isInEditMode.IsFalse(), true),
                };
                // The action runs on each execution. If isInEditMode was passed, the command takes
                // isInEditMode.IsFalse() as its can-execute source and starts out executable.
                if (clickAction != null)
                    tab.ClickCommand.Subscribe(clickAction);
                return tab;
            }

            //für Filter-Tabs (Kontaktliste, Nachrichten): angehakt, wenn die Kategorie gefiltert wird
            public ContactCategoryTab Build(
                ContactCategoryType cat,
                [CanBeNull] IReadOnlyReactiveProperty<string> label,
                IReadOnlyReactiveProperty<bool> filterIsChecked,
                [CanBeNull] IReadOnlyReactiveProperty<int> badgeNumber,
                Action action)
            {
                // Reuses the first overload with filterIsChecked as the pulled-down flag. The
                // badge replaces the default 0 only when given.
                var tab = Build(cat, label, isPulledDown: filterIsChecked, clickAction: action);
                if (badgeNumber != null)
                    tab.BadgeNumber = badgeNumber;
                return tab;
            }

            //für Organizerscreen, wo wir die liste übergeben
            public ContactCategoryTab Build(ContactCategoryType categoryType, IObservable<IContactCategoryTabInteractor> tabInteractor) {
                // Gegebene 4
                IReadOnlyReactiveProperty<ContactCategoryTab> proxyTab = tabInteractor.Select(inter =>
                {
                    // Single throws if the interactor has no tab or several tabs for this
                    // category. A null interactor yields a null proxy, which selects the defaults
                    // below.
                    return inter?.CategoryTabs.Single(tab => tab.ContactCategoryType == categoryType);
                }).ToReactiveProperty();

                // Each property selects the matching property of the current proxy tab, or a
                // default when the proxy is null: the translated label, false, or 0. Then flattens
                // these inner observables into one value stream, so the tab follows each newly
                // loaded interactor.
                return new ContactCategoryTab
                {
                    ContactCategoryType = categoryType,
                    Label = proxyTab.Select(tab => tab?.Label ?? GetTranslatedLabel(categoryType)).Then(s => s).ToReactiveProperty(),
                    IsPulledDown = proxyTab.Select(tab => tab?.IsPulledDown ?? Observable.Return(false)).Then(s => s).ToReactiveProperty(),
                    IsBold = proxyTab.Select(tab => tab?.IsBold ?? Observable.Return(false)).Then(s => s).ToReactiveProperty(),
                    BadgeNumber = proxyTab.Select(tab => tab?.BadgeNumber ?? Observable.Return(0)).Then(s => s).ToReactiveProperty(),
                    ClickCommand = new ReactiveCommand().WithSubscription(() =>
                    {
                        // Clicks go to whichever proxy tab is current at click time. With no proxy
                        // they do nothing.
                        proxyTab.Value?.ClickCommand?.Execute();
                    }),
                };
            }
            private IReadOnlyReactiveProperty<string> GetTranslatedLabel(ContactCategoryType categoryType)
            {
                switch (categoryType)
                {
                    case ContactCategoryType.Private:
                        return Translator.tr2(R.Private);
                    case ContactCategoryType.Friends:
                        return Translator.tr2(R.Friends);
                    case ContactCategoryType.Colleagues:
                        return Translator.tr2(R.Colleagues);
                    case ContactCategoryType.Public:
                        return Translator.tr2(R.Public);
                    default:
                        // A category without a case here throws, which also makes the first Build
                        // overload throw when no label is given.
                        throw new ArgumentOutOfRangeException(nameof(categoryType), categoryType, null);
                }
            }
        }
    }
}
