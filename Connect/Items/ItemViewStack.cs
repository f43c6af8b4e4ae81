/*
 * Base for UI stacks that show one view for whichever registered item is currently activated.
 * Subclasses register definition IDs with view-model factories, then Start follows the activated
 * subset and loads the matching view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.Logging;
using Connect.Utilities.ExtensionMethods;
using UniRx;

namespace Connect.Items {
	public abstract class ItemViewStack : ViewStack {
		
		private readonly string _debugName;

		protected ItemViewStack(string debugName) : base(debugName) {
			_debugName = debugName;
		}

		protected delegate ViewModel ViewModelFactory(ItemInfo itemInfo);

		private readonly Dictionary<Guid, ViewModelFactory> _registeredItems
			= new Dictionary<Guid, ViewModelFactory>();

		/// <summary>
		/// Registrations must happen before Start, which copies the key set once. A repeated ID
		/// replaces the earlier factory.
		/// </summary>
		protected void AddItem(Guid itemDefinitionID, ViewModelFactory viewModelFactory) {
			_registeredItems[itemDefinitionID] = viewModelFactory;
		}

		protected void Start() {
			Injector.Resolve<IItemService>()
				.GetActivatedItems(_registeredItems.Keys.ToArray())
				.Subscribe(items => {
					if (!items.Any()) {
						Clear();
						return;
					}

					if (items.Length > 1) {
						Log.Warning("Multiple activated items want to be displayed by {0}: {1}",
							_debugName,
							items.Select(i => i.Name).JoinStrings(", ")
						);
					}

					// When several items are activated, only the first is shown after the warning.
					var itemInfo = items.First();
					var factory = _registeredItems[itemInfo.ItemDefinitionID];
					Load(factory(itemInfo));
				});
		}
	}
}
