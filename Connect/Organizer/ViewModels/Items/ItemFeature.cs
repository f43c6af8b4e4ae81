/*
 * Builds the display model for one album item. The nested Builder turns an ItemInfo into an
 * immutable ItemFeature whose texts are translated and tinted with the item's rarity colour. It
 * also creates a checkbox seeded from the item's activation state.
 */
using Connect.Items;
using Connect.Translation;
using UniRx;
using Zenject;
using UnityEngine;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;

namespace Connect.Organizer.ViewModels.Items
{
    public class ItemFeature : GUISupport.StackedViewModel, IHasPageIndex
    {
        /// <summary>
        /// Computed on every read, so each access returns a new page index, and that index always
        /// points at the Album tab.
        /// </summary>
        public Types.OrganizerPageIndex PageIndex => new Types.OrganizerPageIndex(OrganizerTabType.Album);
        public string HeaderLocalizedText { get; }

        public ScaledTextureLoader Image { get; }

        public string RarityText { get; }
        public string NumberOfItemsGloballyText { get; }
        public string Description { get; }
        /// <summary>
        /// The checkbox is the only mutable part; Builder.Build sets its initial value from
        /// ItemInfo.IsActivated.
        /// </summary>
        public FormElementCheckbox Toggle { get; }
        public Color Color { get; }
        public ItemFeature(string headerLocalizedText,
                           ScaledTextureLoader image,
                           string rarityText,
                           string numberOfItemsGloballyText,
                           string description,
                           FormElementCheckbox toggle,
                           Color color)
        {
            HeaderLocalizedText = headerLocalizedText;
            Image = image;
            RarityText = rarityText;
            NumberOfItemsGloballyText = numberOfItemsGloballyText;
            Description = description;
            Toggle = toggle;
            Color = color;
        }

        //
        // Inner classes
        //

        internal class Builder
        {
            /// <summary>
            /// The local functions below capture info, so both formatted texts use the same
            /// RarityColor that is also passed as the feature's Color.
            /// </summary>
            public ItemFeature Build(ItemInfo info)
            {
                return new ItemFeature(info.Name,
                                               info.Image,
                                               FormatRarity(),
                                               FormatNumberOfItemsGlobally(),
                                               info.Description,
                                               new FormElementCheckbox(info.IsActivated),
                                               info.RarityColor);

                string FormatRarity()
                {
                    // Produces the translated label, a colon and a line break, then the rarity
                    // text coloured with RarityColor, e.g. "<label>:\n<coloured rarity>".
                    return Translator.tr("R.Rarity") + ":\n" + info.RarityLocalizedText.Colorized(info.RarityColor);
                }

                string FormatNumberOfItemsGlobally()
                {
                    // Same layout as FormatRarity, applied to the global item count.
                    return Translator.tr("R.NumberOfItemsGlobally") + ":\n" + info.NumberOfItemsGlobally.Colorized(info.RarityColor);
                }
            }
        }


    }
}
