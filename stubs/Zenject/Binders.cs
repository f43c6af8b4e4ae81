// Small replacement of Zenject's binder API written for this project, not Zenject's code.
using System;

namespace Zenject
{
	/// <summary>Result of Bind(Type): says which concrete type serves the contract.</summary>
	public class ConcreteIdBinderNonGeneric
	{
		readonly DiContainer container;
		readonly Type contract;

		internal ConcreteIdBinderNonGeneric(DiContainer container, Type contract)
		{
			this.container = container;
			this.contract = contract;
		}

		public ScopeConcreteIdArgConditionCopyNonLazyBinder ToSelf() => To(contract);

		/// <summary>Registers contract -> concrete (a new instance per resolve until AsSingle is called).</summary>
		public ScopeConcreteIdArgConditionCopyNonLazyBinder To(Type concrete) =>
			new ScopeConcreteIdArgConditionCopyNonLazyBinder(container.AddBinding(contract, concrete));
	}

	/// <summary>Result of To/ToSelf: sets the scope of the binding.</summary>
	public class ScopeConcreteIdArgConditionCopyNonLazyBinder
	{
		readonly DiContainer.Binding binding;

		internal ScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer.Binding binding) => this.binding = binding;

		/// <summary>One instance per concrete type, shared by every contract bound to it AsSingle; built on first resolve.</summary>
		public void AsSingle() => binding.Single = true;
	}

	/// <summary>Result of Bind&lt;TContract&gt;().</summary>
	public class ConcreteIdBinderGeneric<TContract>
	{
		readonly DiContainer container;

		/// <summary>
		/// In Zenject, Bind&lt;T&gt;() alone binds T to itself; here nothing is registered until
		/// FromInstance is called.
		/// </summary>
		internal ConcreteIdBinderGeneric(DiContainer container) => this.container = container;

		/// <summary>Registers an existing instance for TContract; its [Inject] members are filled on its first resolve.</summary>
		public void FromInstance(TContract instance) => container.AddInstance(typeof(TContract), instance);
	}
}
