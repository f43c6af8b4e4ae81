/*
 * Lets BinaryFormatter write and read reflection objects. GetSurrogate hands Type and MemberInfo
 * instances to ReflectionSurrogate, which writes them as a MemberReference made of
 * assembly-qualified type names, a member name and kind, and parameter types. On reading,
 * MemberReference is built from that data and, being an IObjectReference, returns the real object
 * from GetRealObject by looking it up again.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Connect.Persistence.Internal
{
	/// <summary>
	/// The BinaryFormatter of .NET Core cannot write reflection objects (System.Type, PropertyInfo, FieldInfo, MethodInfo),
	/// which the cached NHibernate configuration is full of. They are written by name and looked up again when read.
	/// </summary>
	internal class ReflectionSurrogateSelector : SurrogateSelector
	{
		private readonly ReflectionSurrogate _surrogate = new ReflectionSurrogate();

		public override ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
		{
			if (typeof(Type).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type))
			{
				selector = this;
				return _surrogate;
			}
			return base.GetSurrogate(type, context, out selector);
		}

		private class ReflectionSurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
				// Recording the data as MemberReference makes reading go through that class
				// instead of SetObjectData.
				info.SetType(typeof(MemberReference));
				var type = obj as Type;
				if (type != null)
				{
					info.AddValue("Type", type.AssemblyQualifiedName);
					return;
				}

				var member = (MemberInfo) obj;
				// ReflectedType is the type the member was obtained through, and GetRealObject
				// searches that type.
				info.AddValue("Type", member.ReflectedType.AssemblyQualifiedName);
				info.AddValue("Name", member.Name);
				info.AddValue("Kind", member.MemberType);
				var method = member as MethodBase;
				// Null for properties and fields; GetRealObject reads it only for methods and
				// constructors.
				info.AddValue("Parameters", method?.GetParameters().Select(p => p.ParameterType.AssemblyQualifiedName).ToArray());
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				throw new NotSupportedException("written as MemberReference");
			}
		}

		[Serializable]
		private class MemberReference : ISerializable, IObjectReference
		{
			private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

			private readonly SerializationInfo _info;

			private MemberReference(SerializationInfo info, StreamingContext context)
			{
				_info = info;
			}

			public object GetRealObject(StreamingContext context)
			{
				Type type = Type.GetType(_info.GetString("Type"), true);
				// A Type writes one value and a member writes four, so a count of one means the
				// object was a Type.
				if (_info.MemberCount == 1)
					return type;

				string name = _info.GetString("Name");
				switch ((MemberTypes) _info.GetValue("Kind", typeof(MemberTypes)))
				{
					case MemberTypes.Property:
						return type.GetProperty(name, All);
					case MemberTypes.Field:
						return type.GetField(name, All);
					case MemberTypes.Method:
					case MemberTypes.Constructor:
						// Name plus exact parameter types pick one overload, e.g. ".ctor" with no
						// parameters is the parameterless constructor; Single throws if none or
						// several match.
						Type[] parameters = ((string[]) _info.GetValue("Parameters", typeof(string[]))).Select(p => Type.GetType(p, true)).ToArray();
						return type.GetMethods(All).Cast<MethodBase>().Concat(type.GetConstructors(All))
							.Single(m => m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameters));
					default:
						throw new SerializationException($"Cannot read {name} of {type}");
				}
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				throw new NotSupportedException("only read");
			}
		}
	}
}
