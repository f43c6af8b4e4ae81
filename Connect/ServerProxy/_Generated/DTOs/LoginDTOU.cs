/*
 * Protobuf request body for logging in, carrying a username, the hashed password, and the device's
 * identifier and public key.
 */
namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    [ProtoContract]
    public class LoginDTOU
    {
        [ProtoMember(1)]
        public System.String Username;
        
        /// <summary>
        /// The hashed password
        /// </summary>
        [ProtoMember(2)]
        public System.Byte[] Password;
        
        [ProtoMember(3)]
        public System.String DeviceID;
        
        /// <summary>
        /// The device key travels as a string, unlike the password bytes.
        /// </summary>
        [ProtoMember(4)]
        public System.String DevicePublicKey;
    }
}
