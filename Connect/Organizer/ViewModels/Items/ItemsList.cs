/*
 * Builds the organizer's album page: a header, an unlock-code form, and a live list of owned
 * items. The builder fires the album-opened quest trigger and wires the code input to the item
 * service. Eight-character codes are probed there, and a code that names an item enables the
 * unlock command. Each owned item maps to an entry whose command opens that item's feature page on
 * the view stack. The subscriptions made for the unlock form are gathered in one disposer tied to
 * the returned page model.
 */
using System;
using System.Linq;
using Connect.Common.Models;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Items;
using Connect.Networking;
using Connect.Organizer.Types;
using Connect.TutorBot;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Logging;
using Connect.Translation;
using UnityEngine;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels.Items
{
	public class ItemsList : OrganizerPageModel
	{
		/// <summary>
		/// Each read creates a new index pointing at the album tab.
		/// </summary>
		public override OrganizerPageIndex PageIndex => new OrganizerPageIndex(OrganizerTabType.Album);

		public string                     HeaderLocalizedText { get; }

		public IReadOnlyReactiveProperty<string> UnlockCodeLocalizedText { get; }
		public FormElementInput           UnlockCodeInput { get; }
		public ReactiveCommand            UnlockItemCommand { get; }

		public IReadOnlyReactiveProperty<Entry[]> Entries { get; }

		public ItemsList(
			string headerLocalizedText,
			IReadOnlyReactiveProperty<string> unlockCodeLocalizedText,
			FormElementInput unlockCodeInput,
			ReactiveCommand unlockItemCommand,
			IReadOnlyReactiveProperty<Entry[]> entries)
		{
			HeaderLocalizedText = headerLocalizedText;

			UnlockCodeLocalizedText = unlockCodeLocalizedText;
			UnlockCodeInput = unlockCodeInput;
			UnlockItemCommand = unlockItemCommand;

			Entries = entries;
		}

		public class Entry : ViewModel
		{
			public string                    Name { get; }
			public ScaledTextureLoader        Image { get; }
			public ReactiveCommand            OpenCommand { get; }
			public FormElementCheckbox        Toggle { get; }
			public Color                      Color { get; }

			public Entry(string name, ScaledTextureLoader image, ReactiveCommand openCommand, FormElementCheckbox toggle, Color color)
			{
				Name = name;
				Image = image;
				OpenCommand = openCommand;
				Toggle = toggle;
				Color = color;
			}
		}

		internal class Builder
		{
			[Inject] private IItemService          ItemService;
			[Inject] private OrganizerViewStack     OrganizerViewStack;
			[Inject] private ItemFeature.Builder    ItemFeatureBuilder;

			public ItemsList Build()
			{
				QuestTrigger.AlbumOpened.Execute();

                IReadOnlyReactiveProperty<string> unlockCodeText;
				FormElementInput input;
				ReactiveCommand command;
                // The returned disposer holds the server-reachability subscription and the prompt
                // property. It is attached to the new view model so both end with it.
                var disposer = GetUnlockCodeElements(out unlockCodeText, out input, out command);

			    return new ItemsList(Translator.tr("R.Items"), unlockCodeText, input, command, GetEntries())
			        .Also(vm => disposer.DisposeWith(vm));
			}

		    private IDisposable GetUnlockCodeElements(out IReadOnlyReactiveProperty<string> text, out FormElementInput input, out ReactiveCommand command)
		    {
		        var disposer = new UniRx.CompositeDisposable();

				var code = new ReactiveProperty<string>("");
                input = new FormElementInput(code);
		        // The code input is enabled only while the server is reachable.
		        NetworkStatus.IsServerReachable.Subscribe(input.IsEnabled).AddTo(disposer);

                // itemName holds the probed item's name or null. A code of any length other than
                // eight is never sent to the service, so a seven-character code yields null at
                // once.
                var itemName = code
                    .Then(s => s.Length == 8
                        ? ItemService.ProbeUnlockCode(s)
                        : Observable.Return<string>(null))
                    .ToReactiveProperty();

                // The command can run only while itemName is non-null. Clearing the code
                // afterwards makes it empty, so itemName drops to null and the command is disabled
                // again.
                command = Command.Create(itemName.IsNotNull(), () =>
                {
                    ItemService.ApplyUnlockCode(code.Value);
                    code.Value = "";
                });

		        text = Observable.CombineLatest(
		                NetworkStatus.IsServerReachable,
		                itemName,
		                (online, name) =>
		                {
		                    // Being offline outranks the code state. Otherwise a null name prompts
		                    // for a valid code, and a name produces the redeem text. Each branch
		                    // wraps its text in a property that the Select below unwraps.
		                    if (!online)
		                        return new ReactiveProperty<string>(Translator.tr("R.EnsureConnectivityItems"));

		                    if (name == null)
		                        return new ReactiveProperty<string>(Translator.tr("R.EnterValidCodePrompt"));

                            return new ReactiveProperty<string>(Translator.tr("R.RedeemNamedItem", name));
		                })
		            .Select(s => s.Value)
		            .ToReactiveProperty()
		            .AddTo(disposer);

                return disposer;
		    }

            private IReadOnlyReactiveProperty<Entry[]> GetEntries()
			{
				// Entries start as an empty array and are rebuilt as a fresh array whenever the
				// owned items emit.
				return ItemService.OwnedItems
					.SelectEach(GetEntry)
					.ToReactiveProperty(new Entry[0]);
			}

			private Entry GetEntry(ItemInfo info)
			{
				// The feature page is built only when the command runs, not when the entry is
				// created.
				var command = Command.Create(() =>
				{
					var vm = ItemFeatureBuilder.Build(info);
					OrganizerViewStack.TurnToPageCommand.Execute(vm);
				});

				// The toggle wraps the item's activation state, and the entry's colour comes from
				// the item's rarity.
				return new Entry(info.Name, info.Image, command, new FormElementCheckbox(info.IsActivated), info.RarityColor);
			}
		}
	}
}
