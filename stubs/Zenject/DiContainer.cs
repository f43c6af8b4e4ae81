// Small replacement of Zenject's DiContainer written for this project (reflection, lazy singletons), not Zenject's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
	/// <summary>
	/// Bindings map a contract type to a concrete type (or to an instance). Nothing is built when binding;
	/// Resolve builds through the constructor, keeps a singleton before filling its [Inject] members, then calls [Inject] methods.
	/// </summary>
	public class DiContainer
	{
		internal sealed class Binding
		{
			public Type Concrete;
			public bool Single, HasInstance, InstanceInjected;
			public object Instance;
		}

		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		readonly Dictionary<Type, List<Binding>> bindings = new Dictionary<Type, List<Binding>>();
		readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
		readonly List<Type> constructing = new List<Type>();
		readonly object gate = new object();

		public ConcreteIdBinderNonGeneric Bind(Type contract) => new ConcreteIdBinderNonGeneric(this, contract ?? throw new ArgumentNullException(nameof(contract)));

		public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(this);

		public T Resolve<T>() => (T)Resolve(typeof(T));

		/// <summary>The one binding of the contract, built if needed; throws if there is none or more than one.</summary>
		public object Resolve(Type contract)
		{
			lock (gate)
			{
				if (!TryResolveOne(contract, null, out var value))
					throw new ZenjectException($"Unable to resolve type '{Name(contract)}': nothing is bound to it.");
				return value;
			}
		}

		/// <summary>Like Resolve, but null when nothing is bound (more than one binding still throws).</summary>
		public T TryResolve<T>() where T : class
		{
			lock (gate)
				return TryResolveOne(typeof(T), null, out var value) ? (T)value : null;
		}

		/// <summary>One item per binding of T, in binding order (an empty list when there is none); singletons are the ones Resolve gives.</summary>
		public List<T> ResolveAll<T>()
		{
			lock (gate)
				return ResolveAllCore(typeof(T)).Cast<T>().ToList();
		}

		/// <summary>Fills the [Inject]/[InjectOptional] members of an existing object and calls its [Inject] methods.</summary>
		public void Inject(object injectable)
		{
			if (injectable == null) throw new ArgumentNullException(nameof(injectable));
			lock (gate)
				InjectMembers(injectable);
		}

		/// <summary>The types a type asks for: constructor and [Inject] method parameters, [Inject]/[InjectOptional] fields and properties (element type for lists).</summary>
		public IEnumerable<Type> GetDependencyContracts(Type type)
		{
			if (typeof(Delegate).IsAssignableFrom(type)) return new List<Type>();
			var ctor = ChooseConstructor(type);
			var types = (ctor?.GetParameters().Select(p => p.ParameterType) ?? Enumerable.Empty<Type>())
				.Concat(Hierarchy(type).SelectMany(t => t.GetFields(Members)).Where(IsInjected).Select(f => f.FieldType))
				.Concat(Hierarchy(type).SelectMany(t => t.GetProperties(Members)).Where(IsInjected).Select(p => p.PropertyType))
				.Concat(InjectMethods(type).SelectMany(m => m.GetParameters()).Select(p => p.ParameterType));
			return types.Select(t => ListElement(t) ?? t).ToList();
		}

		/// <summary>The concrete types bound to a contract (an instance binding gives its instance's type); builds nothing.</summary>
		public List<Type> ResolveTypeAll(Type contract)
		{
			lock (gate)
				return Usable(contract).Select(b => b.HasInstance ? b.Instance?.GetType() ?? contract : b.Concrete).ToList();
		}

		internal Binding AddBinding(Type contract, Type concrete)
		{
			if (concrete == null) throw new ArgumentNullException(nameof(concrete));
			if (!concrete.ContainsGenericParameters && !contract.ContainsGenericParameters && !contract.IsAssignableFrom(concrete))
				throw new ZenjectException($"Invalid binding: '{Name(concrete)}' does not derive from '{Name(contract)}'.");
			return Add(contract, new Binding { Concrete = concrete });
		}

		internal void AddInstance(Type contract, object instance) =>
			Add(contract, new Binding { Concrete = contract, HasInstance = true, Instance = instance });

		Binding Add(Type contract, Binding binding)
		{
			lock (gate)
			{
				if (!bindings.TryGetValue(contract, out var list))
					bindings[contract] = list = new List<Binding>();
				list.Add(binding);
			}
			return binding;
		}

		// An open generic concrete type (e.g. Foo<T> bound to its interfaces by the project's scan) can never be built: such bindings are ignored.
		List<Binding> Usable(Type contract) =>
			bindings.TryGetValue(contract, out var list) ? list.Where(b => b.HasInstance || !b.Concrete.ContainsGenericParameters).ToList() : new List<Binding>();

		bool TryResolveOne(Type contract, Type owner, out object value)
		{
			var found = Usable(contract);
			value = null;
			if (found.Count == 0) return false;
			if (found.Count > 1)
				throw new ZenjectException($"Found multiple matches when only one was expected for type '{Name(contract)}'{While(owner)}: "
					+ string.Join(", ", found.Select(b => b.HasInstance ? "instance of " + Name(b.Instance?.GetType() ?? contract) : Name(b.Concrete))) + ".");
			value = Get(found[0]);
			return true;
		}

		IEnumerable<object> ResolveAllCore(Type contract) => Usable(contract).Select(Get).ToList();

		object Get(Binding binding)
		{
			if (binding.HasInstance)
			{
				if (!binding.InstanceInjected)
				{
					binding.InstanceInjected = true;
					if (binding.Instance != null) InjectMembers(binding.Instance);
				}
				return binding.Instance;
			}
			if (binding.Single && singletons.TryGetValue(binding.Concrete, out var existing))
				return existing;
			return Build(binding.Concrete, binding.Single);
		}

		object Build(Type type, bool single)
		{
			if (type.IsAbstract)
				throw new ZenjectException($"Cannot create '{Name(type)}': it is abstract.");
			if (constructing.Contains(type))
				throw new ZenjectException($"Found circular dependency when creating type '{Name(type)}'. Object graph: "
					+ string.Join(" -> ", constructing.Concat(new[] { type }).Select(Name)) + ".");
			object instance;
			constructing.Add(type);
			try
			{
				var ctor = ChooseConstructor(type);
				instance = ctor == null
					? Activator.CreateInstance(type)
					: ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, ctor.GetParameters().Select(p => ResolveParameter(p, type)).ToArray(), null);
			}
			finally
			{
				constructing.RemoveAt(constructing.Count - 1);
			}
			if (single) singletons[type] = instance; // kept before its members are filled, so injection cycles meet this instance
			try
			{
				InjectMembers(instance);
			}
			catch
			{
				if (single) singletons.Remove(type);
				throw;
			}
			return instance;
		}

		// [Inject] constructor if any, else the one with most parameters (public first on a tie); null for a struct without one.
		static ConstructorInfo ChooseConstructor(Type type)
		{
			var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
				?? ctors.OrderByDescending(c => c.GetParameters().Length).ThenByDescending(c => c.IsPublic).FirstOrDefault();
		}

		void InjectMembers(object instance)
		{
			var type = instance.GetType();
			foreach (var level in Hierarchy(type))
			{
				foreach (var field in level.GetFields(Members).Where(IsInjected))
					if (TryResolveMember(field.FieldType, field.IsDefined(typeof(InjectOptionalAttribute), false), type, out var value))
						field.SetValue(instance, value);
				foreach (var property in level.GetProperties(Members).Where(IsInjected))
				{
					var setter = property.GetSetMethod(true)
						?? throw new ZenjectException($"Cannot inject property '{property.Name}' of '{Name(type)}': it has no setter.");
					if (TryResolveMember(property.PropertyType, property.IsDefined(typeof(InjectOptionalAttribute), false), type, out var value))
						setter.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
				}
			}
			foreach (var method in InjectMethods(type))
				method.Invoke(instance, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Select(p => ResolveParameter(p, type)).ToArray(), null);
		}

		object ResolveParameter(ParameterInfo parameter, Type owner)
		{
			var optional = parameter.IsDefined(typeof(InjectOptionalAttribute), false) || parameter.HasDefaultValue;
			if (TryResolveMember(parameter.ParameterType, optional, owner, out var value)) return value;
			if (parameter.HasDefaultValue && parameter.DefaultValue != null) return parameter.DefaultValue;
			return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
		}

		// A List<T>/IList<T> member gets every binding of T (an empty list when there is none); anything else exactly one binding.
		bool TryResolveMember(Type type, bool optional, Type owner, out object value)
		{
			var element = ListElement(type);
			if (element != null)
			{
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (var item in ResolveAllCore(element)) list.Add(item);
				value = list;
				return true;
			}
			if (TryResolveOne(type, owner, out value)) return true;
			if (optional) return false;
			throw new ZenjectException($"Unable to resolve type '{Name(type)}'{While(owner)}: nothing is bound to it.");
		}

		static Type ListElement(Type type) =>
			type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(IList<>))
				? type.GetGenericArguments()[0] : null;

		static bool IsInjected(MemberInfo member) =>
			member.IsDefined(typeof(InjectAttribute), false) || member.IsDefined(typeof(InjectOptionalAttribute), false);

		// Base class first, object left out.
		static IEnumerable<Type> Hierarchy(Type type)
		{
			var levels = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType) levels.Insert(0, t);
			return levels;
		}

		// [Inject] methods of every level, base class first; an overridden method is called once (through its override).
		static List<MethodInfo> InjectMethods(Type type)
		{
			var seen = new HashSet<MethodInfo>();
			var levels = new List<List<MethodInfo>>();
			foreach (var level in Hierarchy(type).Reverse())
				levels.Insert(0, level.GetMethods(Members)
					.Where(m => seen.Add(m.GetBaseDefinition()) && m.IsDefined(typeof(InjectAttribute), true)).ToList());
			return levels.SelectMany(l => l).ToList();
		}

		static string While(Type owner) => owner == null ? "" : $" while building object with type '{Name(owner)}'";

		static string Name(Type type) => type.IsGenericType
			? $"{type.Namespace}.{type.Name.Split('`')[0]}<{string.Join(", ", type.GetGenericArguments().Select(Name))}>"
			: type.FullName ?? type.Name;
	}
}
