/*
 * Read-only view of one owned item stack joined with its definition, as handed to UI code. The
 * name and description arrive already translated. Rarity is mapped to a fixed colour and to a
 * localized label. The only mutable part is the optional IsActivated property, which ItemSystem
 * writes back to the database when it changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Connect.GUISupport;
using Connect.Shared.ProtoMessages.Items;
using Connect.Translation;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace Connect.Items {
	public class ItemInfo {

		public Guid ItemDefinitionID { get; }

		public string Name { get; }
		public string Description { get; }
		public ScaledTextureLoader Image { get; }
		public ItemRarity Rarity { get; }
		/// <summary>
		/// Maps each rarity to fixed RGB channels in the 0–255 range. A value outside the eight
		/// listed cases throws ArgumentOutOfRangeException, so a new rarity needs a case here and
		/// in RarityLocalizedText.
		/// </summary>
		public Color RarityColor {
			get {
				switch (Rarity) {
					case ItemRarity.Common:
						return ColorUtils.RGB(102, 102, 102);
					case ItemRarity.Unusual:
						return ColorUtils.RGB(0, 184, 0);
					case ItemRarity.Rare:
						return ColorUtils.RGB(36, 203, 188);
					case ItemRarity.UltraRare:
						return ColorUtils.RGB(25, 85, 197);
					case ItemRarity.EpicRare:
						return ColorUtils.RGB(144, 47, 215);
					case ItemRarity.MysticRare:
						return ColorUtils.RGB(154, 31, 37 );
					case ItemRarity.Legendary:
						return ColorUtils.RGB(250, 126, 35);
					case ItemRarity.Unique:
						return ColorUtils.RGB(232, 212, 133);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The keys use spaced display wording, so UltraRare looks up "Rarities.Ultra rare" and
		/// translation tables must match these exact strings.
		/// </summary>
		public string RarityLocalizedText {
			get {
				switch (Rarity) {
					case ItemRarity.Common:
						return "Rarities.Common".tr();
					case ItemRarity.Unusual:
						return "Rarities.Unusual".tr();
					case ItemRarity.Rare:
						return "Rarities.Rare".tr();
					case ItemRarity.UltraRare:
						return "Rarities.Ultra rare".tr();
					case ItemRarity.EpicRare:
						return "Rarities.Epic rare".tr();
					case ItemRarity.MysticRare:
						return "Rarities.Mystic rare".tr();
					case ItemRarity.Legendary:
						return "Rarities.Legendary".tr();
					case ItemRarity.Unique:
						return "Rarities.Unique".tr();
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Kept as a string, copied unchanged from the stored definition.
		/// </summary>
		public string NumberOfItemsGlobally { get; }
		public Guid ItemStackID { get; }

		/// <summary>
		/// Null means the item has no activation flag, and GetActivatedItems leaves such items out.
		/// </summary>
		[CanBeNull]
		public ReactiveProperty<bool> IsActivated { get; }

		public ItemInfo(
			Guid itemDefinitionID,
			string name,
			string description,
			ScaledTextureLoader image,
			ItemRarity rarity,
			string numberOfItemsGlobally,
			Guid itemStackID,
			ReactiveProperty<bool> isActivated
		) {
			ItemDefinitionID = itemDefinitionID;
			Name = name;
			Description = description;
			Image = image;
			Rarity = rarity;
			NumberOfItemsGlobally = numberOfItemsGlobally;
			ItemStackID = itemStackID;
			IsActivated = isActivated;
		}
	}
}
