/*
 * Protobuf request body sending a username with the device's identifier and public key. The
 * ProtoMember numbers, not the field order, identify each value on the wire, so they must not
 * change.
 */
namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    /// <summary>
    /// A username + deviceId + device public key.
    /// </summary>
    [ProtoContract]
    public class SubmitUsernameDTOU
    {
        [ProtoMember(1)]
        public System.String Username;
        
        [ProtoMember(2)]
        public System.String DeviceID;
        
        [ProtoMember(3)]
        public System.String DevicePublicKey;
    }
}
