namespace Connect.ServerProxy._Generated.DTOs
{
    using ProtoBuf;
    using ServerProxy._Generated.Enums;
    using System;
    
    /// <summary>
    /// Represents a file that will be downloaded.
    /// </summary>
    [ProtoContract]
    public struct FileDTOD
    {
        /// <summary>
        /// Name of the file sent to client.
        /// </summary>
        [ProtoMember(1)]
        public System.String FileName;

        /// <summary>
        /// Raw file bytes. Copying this struct shares the same array, not its contents.
        /// </summary>
        [ProtoMember(2)]
        public System.Byte[] Content;
    }
}
