// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): api/UserSearch over the
// registered users.
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using static Connect.ServerProxy._Generated.WebServices.UserSearchWebService;

namespace ConnectServer
{
    static partial class WebServices
    {
        const int SearchPageSize = 20;

        [ProtoContract] struct SearchUsersInput { [ProtoMember(1)] public int nPage; [ProtoMember(2)] public Dictionary<string, string> labelValues; }
        [ProtoContract] struct SearchUsersOutput { [ProtoMember(1)] public List<SearchProfilesDTOD> Value; }

        /// <summary>One page of the activated users other than the caller, by name, whose label values (as far as they show
        /// them to the caller) hold each value searched for.</summary>
        static byte[] SearchUsers(Call call)
        {
            var input = call.Read<SearchUsersInput>();
            var found = call.State.Users.Where(u => u.Activated && u != call.Session.User)
                .Where(u => (input.labelValues ?? new Dictionary<string, string>()).All(kv => u.Holds(kv.Key, kv.Value, call.Session.User))).OrderBy(u => u.Name)
                .Skip(input.nPage * SearchPageSize).Take(SearchPageSize)
                .Select(u => new SearchProfilesDTOD { UserID = u.ID, Name = u.Name, PhotoFileID = u.PhotoFileID, LastModified = u.LastModified })
                .ToList();
            call.State.Console.WriteLine("UserSearch: {0} users for user {1}", found.Count, call.Session.User.ID);
            return Proto(new SearchUsersOutput { Value = found });
        }
    }
}
