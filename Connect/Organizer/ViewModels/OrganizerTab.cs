/*
 * A view model for one top-level organizer tab, plus the builder that wires it to
 * OrganizerViewStack. The builder gives each tab a translated label and an IsActive flag that
 * follows the stack's CurrentPageIndex. It also gives each tab a click command that builds a page
 * model for the tab and hands it to the stack's TurnToPageCommand, at most once per second.
 */
using System;
using Connect.Contacts;
using Connect.Contacts.Types;
using Connect.Organizer.Types;
using Connect.GUISupport;
using Connect.Organizer.ViewModels.Chat;
using Connect.Organizer.ViewModels.Contacts;
using Connect.Organizer.ViewModels.Items;
using Connect.Organizer.ViewModels.Profiles;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels
{
   
    public class OrganizerTab : ViewModel
    {
        public OrganizerTabType Type { get; }

        // Name
        public string TranslatedLabelText { get; }

        // Anz im Tab
        public IReadOnlyReactiveProperty<int> NumPages { get; }

        // aktiviert
        public IReadOnlyReactiveProperty<bool> IsActive { get; }

        // Animation
        public ReactiveCommand ClickCommand { get; }

        /// <summary>
        /// All values are passed in, so a tab's behaviour depends entirely on the Builder that
        /// creates it.
        /// </summary>
        public OrganizerTab(OrganizerTabType type, string translatedLabelText, IReadOnlyReactiveProperty<int> numPages, IReadOnlyReactiveProperty<bool> isActive, ReactiveCommand clickCommand)
        {
            Type = type;
            TranslatedLabelText = translatedLabelText;
            NumPages = numPages;
            IsActive = isActive;
            ClickCommand = clickCommand;
        }



        internal class Builder
        {
            [Inject] private OrganizerViewStack OrganizerViewStack;
            [Inject] private ChatOverview.Builder ChatOverviewBuilder;
            [Inject] private SelfProfile.Builder SelfProfileBuilder;
            [Inject] private ContactList.Builder ContactListBuilder;
            [Inject] private ItemsList.Builder ItemsListBuilder;

            ////BUILD
            public OrganizerTab Build(OrganizerTabType type)
            {
                // The label is computed once, while IsActive keeps following the stack after
                // construction.
                return new OrganizerTab(type, GetTranslatedLabelText(type), GetNumPages(type), GetIsActive(type), GetClickCommand(type));
            }

            // Bekommt Strings zugewiesen

            //richtige übersetzung
            private string GetTranslatedLabelText(OrganizerTabType type)
            {
                switch (type)
                {
                    case OrganizerTabType.Profile:
                        return Translation.Translator.tr("R.Profile");
                    case OrganizerTabType.Contacts:
                        return Translation.Translator.tr("R.Contacts");
                    case OrganizerTabType.Messages:
                        return Translation.Translator.tr("R.Messages");
                    case OrganizerTabType.Blog:
                        return Translation.Translator.tr("R.Blog");
                    case OrganizerTabType.Album:
                        return Translation.Translator.tr("R.Album");
                    default:
                        // An unknown tab type throws here, before any other part of the tab is
                        // built.
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }
            private IReadOnlyReactiveProperty<int> GetNumPages(OrganizerTabType type)
            {
                return new ReactiveProperty<int>(0);
            }
            private IReadOnlyReactiveProperty<bool> GetIsActive(OrganizerTabType type)
            {
                // Example: when the current index has tab type Messages, the Messages tab reads
                // true and every other tab reads false. The flags update on each page change.
                return OrganizerViewStack.CurrentPageIndex.Select(ind => ind.OrganizerTabType == type).ToReactiveProperty();
            }

            ////wer kann geklickt werden
            private ReactiveCommand GetClickCommand(OrganizerTabType type)
            {
                // Only the Blog tab gets a disabled command. Every other type gets an enabled one.
                ReactiveCommand cmd = type == OrganizerTabType.Blog ? Command.CreateDisabled() : Command.Create();
                // ThrottleFirst passes the first click and drops any further clicks for one
                // second. For example, a double click 300 ms apart turns the page only once.
                cmd.ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_ => OrganizerViewStack.TurnToPageCommand.Execute(GetPageModel())); // ohne throttle können 2 ClickAnimations existieren
                return cmd;

                // Hier die Klasse bauen
                OrganizerPageModel GetPageModel()
                {
                    // This runs on each accepted click, so the page model's Build is called anew
                    // every time the tab is clicked.
                    switch (type)
                    {
                        case OrganizerTabType.Profile:
                            return SelfProfileBuilder.Build();
                        case OrganizerTabType.Contacts:
                            return ContactListBuilder.Build();
                        case OrganizerTabType.Messages:
                            return ChatOverviewBuilder.Build();
                        case OrganizerTabType.Album:
                            return ItemsListBuilder.Build();
                        default:
                            throw new ArgumentOutOfRangeException(nameof(type), type, null);
                    }
                }
            }
        }
    }
}
