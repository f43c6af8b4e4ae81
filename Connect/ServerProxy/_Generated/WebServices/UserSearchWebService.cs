/*
 * Searches user profiles on the server one page at a time. SearchUsers packs the page number and a
 * dictionary of label/value filters into a private input message and waits for Confirmed security.
 * It then unwraps the list held in the private output message. Each list element is a
 * SearchProfilesDTOD with the user's ID, name, optional photo file ID and last-modified time.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
    using Internal;
    using System.Collections.Generic;
    using System.IO;
    using System;
    using UniRx;
    using ProtoBuf;
    using ServerProxy._Generated.DTOs;
    using ServerProxy._Generated.Enums;
    using Logging;
    
    public class UserSearchWebService
    {
        private readonly WebApiClient _webApiClient;
        
        internal UserSearchWebService(WebApiClient webApiClient)
        {
            _webApiClient = webApiClient;
        }

        /// <summary>
        /// Searches all users in the system given a list of key/value pairs.
        /// </summary>
        public IObservable<List<global::Connect.ServerProxy._Generated.WebServices.UserSearchWebService.SearchProfilesDTOD>> SearchUsers(System.Int32 nPage, Dictionary<string, string> labelValues)
        {
            var bodyStream = new MemoryStream();
            var input = new global::Connect.ServerProxy._Generated.WebServices.UserSearchWebService.SearchUsersInput()
            {
                nPage = nPage,
                labelValues = labelValues
            };
            // labelValues is encoded as repeated string key/value pairs, and a null dictionary
            // leaves field 2 out of the body.
            ProtoBuf.Serializer.Serialize(bodyStream, input);
            Log.Verbose("---> {route}", "api/UserSearch/SearchUsers", input);
            // The list is taken from field 1 of the output message; if the reply holds no entries,
            // that field is never assigned.
            return _webApiClient.CallEndPoint<global::Connect.ServerProxy._Generated.WebServices.UserSearchWebService.SearchUsersOutput>("api/UserSearch/SearchUsers", SecurityLevel.Confirmed, bodyStream).Select(x => x.Value).Do(x => Log.Verbose("<--- {route}", "api/UserSearch/SearchUsers", x));
        }

        /// <summary>
        /// An element inside a list of SearchUsers results.
        /// </summary>
        [ProtoContract]
        public class SearchProfilesDTOD
        {
            /// <summary>
            /// User id of found match
            /// </summary>
            [ProtoMember(1)]
            public System.Guid UserID;
            
            [ProtoMember(2)]
            public string Name;
            
            /// <summary>
            /// Nullable, so a value missing from the reply reads back as null.
            /// </summary>
            [ProtoMember(3)]
            public global::System.Nullable<System.Guid> PhotoFileID;
            
            /// <summary>
            /// UserInfo.LastModified
            /// </summary>
            [ProtoMember(4)]
            public System.DateTime LastModified;
            
            
            public SearchProfilesDTOD()
            {
            }
        }
        
        [ProtoContract]
        private struct SearchUsersInput
        {
            [ProtoMember(1)]
            public System.Int32 nPage;
            
            [ProtoMember(2)]
            public Dictionary<string, string> labelValues;
        }
        
        [ProtoContract]
        private struct SearchUsersOutput
        {
            [ProtoMember(1)]
            public List<global::Connect.ServerProxy._Generated.WebServices.UserSearchWebService.SearchProfilesDTOD> Value;
        }
    }
}
