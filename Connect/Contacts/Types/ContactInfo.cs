/*
 * Presents one contact by combining its stored record, the other party's reverse record and a
 * single network user's info. Name, photo and online status come straight from the network info,
 * while both category arrays are derived reactively from the two records.
 */
using System;
using System.Linq;
using UniRx;
using Connect.Persistence.Entities;
using Connect.MessengerNetwork.Models;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.GUISupport;

namespace Connect.Contacts.Types
{
    public class ContactInfo
    {
        public IReadOnlyReactiveProperty<string> Name { get; }
        public ScaledTextureLoader Photo { get; }
        public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus { get; }
        public IReadOnlyReactiveProperty<ContactCategoryType[]> AssignedCategories { get; }
        public IReadOnlyReactiveProperty<ContactCategoryType[]> ReverseCategories { get; }
        public Guid ClientContactID { get; }
        /// <summary>
        /// Null when no network user has a Connect ID; throws if more than one does.
        /// </summary>
        public Guid? ConnectUserID => this.NetworkUserInfos.Select(nui => nui.ConnectUserID).SingleOrDefault(id => id != null);
        public NetworkUserInfo[] NetworkUserInfos { get; }

        public ContactInfo(IReadOnlyReactiveProperty<ClientContact> clientContact, IReadOnlyReactiveProperty<ReverseContact> reverseContact, NetworkUserInfo networkUserInfo)
        {
            this.Name = networkUserInfo.Name;
            this.Photo = networkUserInfo.Photo;
            this.OnlineStatus = networkUserInfo.OnlineStatus;

            this.AssignedCategories = clientContact.Select(cc => cc.GetCategoryTypes()).ToReactiveProperty();
            // A missing reverse record yields an empty array, since each category test falls back
            // to false.
            this.ReverseCategories = reverseContact.Select(rc => EnumUtils.AsArray<ContactCategoryType>().Where(cat => rc?.GetCategory(cat) ?? false).ToArray()).ToReactiveProperty();

            // Read once, so this ID stays fixed even if the record property later changes.
            this.ClientContactID = clientContact.Value.ClientContactID;
            this.NetworkUserInfos = new NetworkUserInfo[] { networkUserInfo };
        }
    }
}
