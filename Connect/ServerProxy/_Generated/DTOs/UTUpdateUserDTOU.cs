/*
 * Protobuf request body holding the same nine fields as UTUpdateAndLoginUserDTOU under the same
 * tag numbers. Changing the tags or field types of one type but not the other makes their
 * encodings differ.
 */
namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    [ProtoContract]
    public class UTUpdateUserDTOU
    {
        [ProtoMember(1)]
        public System.String Username;
        
        [ProtoMember(2)]
        public System.String UserPublicKey;
        
        [ProtoMember(3)]
        public System.String DevicePublicKey;
        
        [ProtoMember(4)]
        public System.String DeviceID;
        
        /// <summary>
        /// The hashed password
        /// </summary>
        [ProtoMember(5)]
        public System.Byte[] Password;
        
        /// <summary>
        /// The hashed security answer
        /// </summary>
        [ProtoMember(6)]
        public System.Byte[] SecurityAnswer;
        
        /// <summary>
        /// PasswordSet, Enabled and Verified are plain booleans, so a flag missing from a message
        /// reads back as false.
        /// </summary>
        [ProtoMember(7)]
        public System.Boolean PasswordSet;
        
        [ProtoMember(8)]
        public System.Boolean Enabled;
        
        [ProtoMember(9)]
        public System.Boolean Verified;
    }
}
