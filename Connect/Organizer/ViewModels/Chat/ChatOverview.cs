/*
 * Builds the view model for the organizer's messages page: one category filter tab per contact
 * category, a translated title, a live list of conversations and a command that asks the messenger
 * service to load more conversations. The injected Builder creates the subscriptions while
 * building and collects them in one CompositeDisposable, which it hands to the finished page
 * model. A conversation joins the list once its partner's last message date first has a value.
 * Later date changes and any filter change rebuild the shown list, which is filtered by the
 * selected contact categories and sorted newest first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zenject;
using UniRx;
using Connect.Translation;
using Connect.GUISupport;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.Types;
using Connect.Utilities.ExtensionMethods;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Contacts;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Organizer.Types;
using Connect.Organizer.Internal;
using Connect.Utilities.ExtensionMethods.Reactive;


namespace Connect.Organizer.ViewModels.Chat
{
    public class ChatOverview : OrganizerPageModel, IContactCategoryTabInteractor
    {
        public const int PageSize = 50;

        public ContactCategoryTab[] CategoryTabs { get; }
        override public OrganizerPageIndex PageIndex => new OrganizerPageIndex(OrganizerTabType.Messages);
        public IReadOnlyReactiveProperty<string> Label { get; }
        public IReadOnlyReactiveList<ConversationInfo> Conversations { get; }
        public ReactiveCommand LoadMoreConversationsCommand { get; }


        public ChatOverview(ContactCategoryTab[] categoryTabs, IReadOnlyReactiveProperty<string> label, IReadOnlyReactiveList<ConversationInfo> conversations, ReactiveCommand loadMoreConversationsCommand)
        {
            this.CategoryTabs = categoryTabs;
            this.Label = label;
            this.Conversations = conversations;
            this.LoadMoreConversationsCommand = loadMoreConversationsCommand;
        }


        public class Builder
        {
            [Inject] IContactService ContactService = default;
            [Inject] IMessengerNetworkService MessengerNetworkService = default;

            [Inject] ContactCategoryTab.Builder ContactCategoryTabBuilder = default;
            [Inject] UIStateRepository UIStateRepository = default;


            public Builder() { }


            public ChatOverview Build()
            {
                // GetConversationInfos subscribes before the page model exists, so its
                // subscriptions are collected here and passed on after construction.
                var subscriptions = new CompositeDisposable();
                var chatOverview = new ChatOverview(
                    GetContactCategoryTabs(),
                    Translator.tr2(R.ConversationsTitle),
                    GetConversationInfos(subscriptions),
                    Command.Create(() => MessengerNetworkService.LoadMoreConversations())
                );
                chatOverview.AddSubscriptions(subscriptions);
                return chatOverview;
            }


            ContactCategoryTab[] GetContactCategoryTabs()
            {
                // One tab per value of ContactCategoryType; each tab is checked while its category
                // is in ChatOverviewFilters and toggles it there, and that toggle re-runs the
                // filtering in GetConversationInfos.
                return EnumUtils.AsArray<ContactCategoryType>().Select(cat =>
                {
                    return ContactCategoryTabBuilder.Build(
                        cat: cat,
                        label: null,
                        filterIsChecked: UIStateRepository.ChatOverviewFilters.Contains(cat).ToReactiveProperty(),
                        badgeNumber: null,
                        action: () => UIStateRepository.ChatOverviewFilters.Toggle(cat)
                    );
                }).ToArray();
            }


            IReadOnlyReactiveList<ConversationInfo> GetConversationInfos(CompositeDisposable subscriptions)
            {
                // Holds every conversation that has had a partner message, in arrival order;
                // nothing here removes entries, and the shown list is derived from it.
                var list = new List<ConversationInfo>();
                var orderedFilteredList = new ReactiveList<ConversationInfo>();
                var updateTrigger = new Trigger(immediate: true);

                // Sample emits at most once per 250 ms window, and only if the trigger fired in
                // it, so a burst of date updates causes a single reorder.
                updateTrigger
                    .Sample(TimeSpan.FromMilliseconds(250))
                    .Subscribe(() => OrderAndFilterReactiveList()).AddTo(subscriptions);

                MessengerNetworkService.ConversationInfos.Subscribe(ci =>
                {
                    // Only dates with a value pass, so a conversation is added through DoOnFirst
                    // only after its partner has written; this is what lets the sort read
                    // .Value.Value safely.
                    ci.TheirLastMessageDate
                        .Where(t => t.HasValue)
                        .DoOnFirst(_ => list.Add(ci))
                        .Subscribe(_ => updateTrigger.Execute()).AddTo(subscriptions);
                }).AddTo(subscriptions);

                // Filter changes reorder at once, bypassing the 250 ms sample.
                UIStateRepository.ChatOverviewFilters.Subscribe(categories => OrderAndFilterReactiveList()).AddTo(subscriptions);

                void OrderAndFilterReactiveList()
                {
                    // Rebuilds the whole array and replaces the list's Value each time; for
                    // example, dates of 10:05 and 10:02 show the 10:05 conversation first.
                    orderedFilteredList.Value = list
                        .Where(FilterByContactCategories)
                        .OrderByDescending(ci => ci.TheirLastMessageDate.Value.Value) // it cannot be null, filtered in .Where above
                        .ToArray();
                }

                return orderedFilteredList;
            }


            /// <summary>
            /// An empty filter set passes everything; otherwise the conversation is kept only if
            /// the contact whose network users include the chat partner has a selected category.
            /// With filters {A}, a contact in {A, B} passes, one in {B} does not, and a partner
            /// with no contact is hidden.
            /// </summary>
            bool FilterByContactCategories(ConversationInfo conversationInfo)
            {
                var filterCategories = UIStateRepository.ChatOverviewFilters.Value;

                if (!filterCategories.Any())
                    return true;

                var contactInfo = ContactService.Contacts.Value.SingleOrDefault(ci =>
                    ci.NetworkUserInfos.Any(nui => nui.NetworkUser == conversationInfo.ChatPartnerNetworkUser));

                return contactInfo != null && contactInfo.AssignedCategories.Value.Intersect(filterCategories).Any();
            }
        }
    }
}
