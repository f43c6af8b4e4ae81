/*
 * Fetches a user's profile from the server. GetUserInfo packs the user ID and the client's
 * last-modified time into a private input message and waits for Confirmed security. It then
 * unwraps the Value field of the private output message into a UserInfoDTO. The private input and
 * output structs fix the protobuf shape of the request and reply.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
    using Internal;
    using System.IO;
    using System;
    using UniRx;
    using ProtoBuf;
    using ServerProxy._Generated.DTOs;
    using ServerProxy._Generated.Enums;
    using Logging;
    
    public class UserInfoWebService
    {
        private readonly WebApiClient _webApiClient;
        
        internal UserInfoWebService(WebApiClient webApiClient)
        {
            _webApiClient = webApiClient;
        }

        /// <summary>
        /// lastModifiedOnClient may be null; in that case field 2 is left out of the encoded body.
        /// </summary>
        public IObservable<global::Connect.ServerProxy._Generated.WebServices.UserInfoWebService.UserInfoDTO> GetUserInfo(System.Guid userID, System.Nullable<System.DateTime> lastModifiedOnClient)
        {
            var bodyStream = new MemoryStream();
            var input = new global::Connect.ServerProxy._Generated.WebServices.UserInfoWebService.GetUserInfoInput()
            {
                userID = userID,
                lastModifiedOnClient = lastModifiedOnClient
            };
            ProtoBuf.Serializer.Serialize(bodyStream, input);
            Log.Verbose("---> {route}", "api/UserInfo/GetUserInfo", input);
            // The result is x.Value, so it is null whenever the reply carries no field 1.
            return _webApiClient.CallEndPoint<global::Connect.ServerProxy._Generated.WebServices.UserInfoWebService.GetUserInfoOutput>("api/UserInfo/GetUserInfo", SecurityLevel.Confirmed, bodyStream).Select(x => x.Value).Do(x => Log.Verbose("<--- {route}", "api/UserInfo/GetUserInfo", x));
        }

        [ProtoContract]
        public class UserInfoDTO
        {
            [ProtoMember(1)]
            public string Name;
            
            [ProtoMember(2)]
            public global::System.Nullable<System.Guid> PhotoFileID;
            
            [ProtoMember(3)]
            public System.DateTime LastModified;
            
            
            public UserInfoDTO()
            {
            }
        }
        
        [ProtoContract]
        private struct GetUserInfoInput
        {
            [ProtoMember(1)]
            public System.Guid userID;
            
            [ProtoMember(2)]
            public System.Nullable<System.DateTime> lastModifiedOnClient;
        }
        
        [ProtoContract]
        private struct GetUserInfoOutput
        {
            [ProtoMember(1)]
            public global::Connect.ServerProxy._Generated.WebServices.UserInfoWebService.UserInfoDTO Value;
        }
    }
}
