/*
 * Protobuf request body identifying a user by username and a device by its identifier.
 */
namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    [ProtoContract]
    public class UTResetAllLocksDTOU
    {
        [ProtoMember(1)]
        public System.String Username;
        
        [ProtoMember(2)]
        public System.String DeviceID;
    }
}
