/*
 * Defines kinds of items and stacks of them: ItemDefinition holds a name, image file ID, rarity
 * and a global count kept as text, while ItemStack points to a definition by ID and adds a count,
 * custom bytes and an activation flag.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages.Items;

namespace Connect.Persistence.Entities
{
	public class ItemDefinition : Entity
	{
		[Key]
		public Guid ItemDefinitionID { get; set; }

		public string Name { get; set; }

		[Obsolete]
		public string Description { get; set; }

		public Guid ImageFileID { get; set; }

		public ItemRarity Rarity { get; set; }

		public string NumberOfItemsGlobally { get; set; }

		public DateTime LastModified { get; set; }
	}

	public class ItemStack : Entity
	{
		[Key]
		public Guid ItemStackID { get; set; }
		public Guid ItemDefinitionID { get; set; }

		public int Count { get; set; }

		public byte[] CustomData { get; set; }

		public bool IsActivated { get; set; }
	}
}
