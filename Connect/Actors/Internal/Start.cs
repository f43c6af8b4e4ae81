/*
 * Empty message with no serialized content. It is sent to each auto-spawn actor at startup and is
 * accepted even when no handler takes it.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Connect.Actors.Internal
{
	internal class Start : IMessage
	{
		public void MergeFrom(CodedInputStream input)
		{
		}

		public void WriteTo(CodedOutputStream output)
		{
		}

		public int CalculateSize()
		{
			return 0;
		}

		public MessageDescriptor Descriptor { get; }
	}
}
