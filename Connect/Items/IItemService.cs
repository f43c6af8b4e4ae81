/*
 * Contract for probing and redeeming unlock codes, reporting tutorial progress, and observing
 * owned and activated items.
 */
using System;
using UniRx;

namespace Connect.Items {
	public interface IItemService {
		IObservable<string> ProbeUnlockCode(string unlockCode);
		void ApplyUnlockCode(string unlockCode);
		void TutorialsFinished();
		void TutorialFulfilled(string tutorialName);
		IReadOnlyReactiveProperty<ItemInfo[]> OwnedItems { get; }
		IObservable<ItemInfo[]> GetActivatedItems(params Guid[] itemDefinitionIDs);
	}
}
