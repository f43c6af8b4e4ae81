using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Connect.Shared.ProtoMessages
{
	/// <summary>
	/// Envelope of a message of any type: TypeName is the full name of the message type, Value its bytes.
	/// The type is found by that name among the messages of this assembly.
	/// </summary>
	public sealed partial class Any
	{
		/// <summary>
		/// Built once, on first use. It covers every non-abstract IMessage type in this assembly
		/// that has public static Descriptor and Parser properties. Two types with the same full
		/// name make ToDictionary throw.
		/// </summary>
		private static readonly Lazy<Dictionary<string, MessageParser>> ParsersByTypeName =
			new Lazy<Dictionary<string, MessageParser>>(FindMessageParsers);

		public static Any Pack(IMessage message) =>
			new Any { TypeName = message.Descriptor.FullName, Value = message.ToByteString() };

		/// <summary>
		/// A TypeName that is not in the map throws KeyNotFoundException.
		/// </summary>
		public static IMessage Unpack(Any any) => ParsersByTypeName.Value[any.TypeName].ParseFrom(any.Value);

		public static byte[] Serialize(IMessage message) => Pack(message).ToByteArray();

		public static IMessage Deserialize(byte[] bytes) => Unpack(Parser.ParseFrom(bytes));

		private static Dictionary<string, MessageParser> FindMessageParsers() =>
			typeof(Any).Assembly.GetTypes()
				.Where(type => typeof(IMessage).IsAssignableFrom(type) && !type.IsAbstract)
				.Select(type => new
				{
					Descriptor = type.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as MessageDescriptor,
					Parser = type.GetProperty("Parser", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as MessageParser,
				})
				.Where(message => message.Descriptor != null && message.Parser != null)
				.ToDictionary(message => message.Descriptor.FullName, message => message.Parser);
	}
}
