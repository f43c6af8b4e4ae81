/*
 * Protobuf message pairing a user ID with that user's public key as raw bytes.
 */
namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    [ProtoContract]
    public struct RSAPublicKeyDTO
    {
        [ProtoMember(1)]
        public System.Guid UserID;
        
        [ProtoMember(2)]
        public System.Byte[] PublicKey;
    }
}
