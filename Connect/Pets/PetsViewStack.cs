/*
 * Registers, for each item definition in Duckling.Skins, a factory that maps an item's definition
 * to its fur and builds a Duckling through the injected builder, then starts the stack.
 */
using Connect.Utilities.ExtensionMethods;
using Zenject;

using Connect.Pets.ViewModels;
using Connect.Items;


namespace Connect.Pets {
	public class PetsViewStack : ItemViewStack {
		
		[Inject] Duckling.Builder DucklingBuilder;

		public PetsViewStack() : base("Pets") {
			Duckling.Skins.ForEach((itemDefID, skin) => {
				AddItem(itemDefID, item => {
					Duckling.FurType fur = Duckling.Skins[item.ItemDefinitionID];
					return DucklingBuilder.Build(fur, item.ItemStackID);
				});
			});

			Start();
		}

	}
}
