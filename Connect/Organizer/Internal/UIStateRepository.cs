/*
 * Keeps three sets of contact-category filters in step with a single stored UI state record. The
 * record's bytes hold a protobuf UIState message. On construction it loads or creates that record
 * and fills the sets from the parsed message. It then subscribes to each set, so that any change
 * rewrites only that set's repeated field in the stored message.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Google.Protobuf;
using Google.Protobuf.Collections;
using UniRx;

namespace Connect.Organizer.Internal
{
    internal class UIStateRepository
    {
        public readonly ReactiveHashSet<ContactCategoryType> SelfProfileFilters = new ReactiveHashSet<ContactCategoryType>();
        public readonly ReactiveHashSet<ContactCategoryType> ContactListFilters = new ReactiveHashSet<ContactCategoryType>();
        public readonly ReactiveHashSet<ContactCategoryType> ChatOverviewFilters = new ReactiveHashSet<ContactCategoryType>();

        private UIStateRepository()
        {
            Database.Write(db =>
                    {
                        var stored = db.UIStates.SingleOrDefault();
                        if (stored == null)
                        {
                            // A missing record is created with no serialized bytes, which parse as
                            // a message with every filter list empty.
                            stored = new UIState {Key = 0, SerializedUIState = new byte[0]};
                            db.Add(stored);
                        }
                        return stored;
                    })
                .Subscribe(entity =>
                {
                    var state = Shared.ProtoMessages.UI.UIState.Parser.ParseFrom(entity.SerializedUIState);
                    state.SelfProfileFilters.ForEach(f => SelfProfileFilters.Add(f));
                    state.ContactListFilters.ForEach(f => ContactListFilters.Add(f));
                    state.ChatOverviewFilters.ForEach(f => ChatOverviewFilters.Add(f));
                });

            SaveChanges(SelfProfileFilters, s => s.SelfProfileFilters);
            SaveChanges(ContactListFilters, s => s.ContactListFilters);
            SaveChanges(ChatOverviewFilters, s => s.ChatOverviewFilters);
        }

        private void SaveChanges(ReactiveHashSet<ContactCategoryType> reactiveHashSet, System.Func<Shared.ProtoMessages.UI.UIState, RepeatedField<ContactCategoryType>> keySelector)
        {
            // Every change to the set reparses the whole stored message and replaces one field.
            // For example, a change to the contact list filters leaves the self-profile and
            // chat-overview lists as stored.
            reactiveHashSet.Subscribe(@set => Database.Alter(db =>
            {
                // Single requires exactly one record, the one the constructor loads or creates.
                var dbEntity = db.UIStates.Single();

                var state = Shared.ProtoMessages.UI.UIState.Parser.ParseFrom(dbEntity.SerializedUIState);
                var field = keySelector(state);
                // Clearing before AddRange makes the stored field mirror the set exactly. For
                // example, a set {A, B} over a stored {A, C} is saved as {A, B}.
                field.Clear();
                field.AddRange(@set);

                dbEntity.SerializedUIState = state.ToByteArray();
            }));
        }
    }
}
