/*
 * Builds one profile label's current value and its visibility per contact category from the local
 * database, then sends it to the server's ProfileSystem actor. The message goes out from the
 * subscription, so only once the read delivers.
 */
using System.Linq;
using Connect.Actors;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using UniRx;

namespace Connect.Profiles.Internal {
    internal partial class ProfileLabelRepository {
        /// <summary>
        /// Sends the local user's value of the label and its visibility per contact category to the server's ProfileSystem,
        /// in the shape the server hands back on a self profile restore.
        /// </summary>
        private void SyncProfileLabel(string profileLabelID) {
            var userID = UserService.LocalUserID;

            Database.Read(db => {
                        // A missing value is sent as an empty string; more than one row for the
                        // user and label makes SingleOrDefault throw.
                        var value = db.ProfileLabelValues.SingleOrDefault(x => x.UserID == userID && x.ProfileLabelID == profileLabelID);
                        var permissions = db.ProfileLabelPermissions.Where(x => x.ProfileLabelID == profileLabelID).ToList();

                        // Visible when any row for the category is not Hidden, so a category with
                        // no row is not visible; the rows are filtered by label only, not by user.
                        bool IsVisible(ContactCategoryType categoryType) =>
                            permissions.Any(p => p.ContactCategory == categoryType && p.Permission != ProfileLabelPermissionType.Hidden);

                        return new SelfProfileRestoreResponse.Types.ProfileLabelValue {
                            ProfileLabelId = profileLabelID,
                            Value = value?.Value ?? "",
                            IsVisiblePrivate = IsVisible(ContactCategoryType.Private),
                            IsVisibleFriends = IsVisible(ContactCategoryType.Friends),
                            IsVisibleColleagues = IsVisible(ContactCategoryType.Colleagues),
                            IsVisiblePublic = IsVisible(ContactCategoryType.Public)
                        };
                    })
                    .Subscribe(update => PID.Server("ProfileSystem").Tell(update));
        }
    }
}
