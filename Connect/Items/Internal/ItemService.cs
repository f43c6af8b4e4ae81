/*
 * Passes unlock-code and tutorial calls unchanged to the injected ItemSystem and exposes its
 * owned-items property. It also derives a stream of the currently activated items from that
 * property.
 */
using System;
using System.Linq;
using static Connect.Shared.ProtoMessages.Extensions;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;

namespace Connect.Items.Internal {
	internal class ItemService : IItemService {

		[Inject] private ItemSystem ItemSystem;

		public IObservable<string> ProbeUnlockCode(string unlockCode) {
			return ItemSystem.ProbeUnlockCode(unlockCode);
		}

		public void ApplyUnlockCode(string unlockCode) {
			ItemSystem.ApplyUnlockCode(unlockCode);
		}

		public void TutorialsFinished() {
			ItemSystem.TutorialFinished();
		}

		public void TutorialFulfilled(string tutorialName) {
			ItemSystem.TutorialFulfilled(tutorialName);
		}

		public IReadOnlyReactiveProperty<ItemInfo[]> OwnedItems => ItemSystem.OwnedItems;

		public IObservable<ItemInfo[]> GetActivatedItems(Guid[] itemDefinitionIDs) {
			// For each owned-items snapshot, this keeps the requested items that have an
			// activation flag. It emits their activated subset once immediately through
			// ReturnUnit, then again whenever any flag changes; Skip(1) drops each property's
			// initial value so it is not counted twice.
			return OwnedItems.Select(items => {
				var activatableItems = items
					.Where(i => itemDefinitionIDs.Contains(i.ItemDefinitionID))
					.Where(i => i.IsActivated != null)
					.ToList();

				return activatableItems.Select(i => i.IsActivated.Skip(1).SelectUnit())
					.Merge()
					.Merge(Observable.ReturnUnit())
					.Select(_ => activatableItems.Where(m => m.IsActivated.Value).ToArray());
			}).Flatten();
		}
	}
}
