namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    /// <summary>
    /// A username verified object.
    /// </summary>
    [ProtoContract]
    public class GetUserForLoginDTOD
    {
        /// <summary>
        /// Field numbers 1 to 4 form the contract with the server. Names can change; numbers
        /// cannot.
        /// </summary>
        [ProtoMember(1)]
        public System.Guid UserID;
        
        /// <summary>
        /// Is the user password is set?
        /// </summary>
        [ProtoMember(2)]
        public System.Boolean PasswordSet;
        
        /// <summary>
        /// A false value may be left off the wire and is read back as false.
        /// </summary>
        [ProtoMember(3)]
        public System.Boolean Enabled;
        
        /// <summary>
        /// The salt generated for this user upon username submission
        /// </summary>
        [ProtoMember(4)]
        public System.Byte[] Salt;
    }
}
