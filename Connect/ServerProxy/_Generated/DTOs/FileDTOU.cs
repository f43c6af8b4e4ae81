namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    /// <summary>
    /// Represents a file that will be uploaded.
    /// </summary>
    [ProtoContract]
    public struct FileDTOU
    {
        /// <summary>
        /// Members are identified on the wire by field number, not by name, so renumbering breaks
        /// decoding against the server.
        /// </summary>
        [ProtoMember(1)]
        public System.Guid FileID;
        
        [ProtoMember(2)]
        public System.String FileName;

        [ProtoMember(3)]
        public System.Byte[] Content;
    }
}
