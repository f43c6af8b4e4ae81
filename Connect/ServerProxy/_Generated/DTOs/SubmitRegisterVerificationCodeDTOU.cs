/*
 * Protobuf request body carrying a registration verification code together with the user's and the
 * device's public keys, both as strings.
 */
namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    [ProtoContract]
    public class SubmitRegisterVerificationCodeDTOU
    {
        [ProtoMember(1)]
        public System.String VerificationCode;
        
        [ProtoMember(2)]
        public System.String UserPublicKey;
        
        [ProtoMember(3)]
        public System.String DevicePublicKey;
    }
}
