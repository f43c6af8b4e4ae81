/*
 * Protobuf contract holding a list of users; the list has no setter and starts empty, so it is
 * never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>The result of getUsers.</summary>
    [ProtoContract(Name = @"UserList")]
    public partial class UserList
    {
        [ProtoMember(1, Name = @"user")]
        public List<User> User { get; } = new List<User>();
    }
}
