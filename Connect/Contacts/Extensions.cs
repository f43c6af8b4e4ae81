/*
 * Looks up the single contact holding the given network user, giving null if none matches and
 * throwing if several do.
 */
using System.Linq;
using Connect.Contacts.Types;
using Connect.Common;

namespace Connect.Contacts
{
    public static class Extensions
    {
        public static ContactInfo GetContactInfo(this IContactService contactService, NetworkUser networkUser)
        {
            return contactService.Contacts.Value.SingleOrDefault(ci => ci.NetworkUserInfos.Any(nui => nui.NetworkUser == networkUser));
        }
    }
}
