/*
 * Models a door that the view opens and closes through two commands, gated by a lock flag supplied
 * from outside. Opening is offered only while the door is unlocked and closed, and closing only
 * while it is open.
 */
using System;
using UniRx;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Safe.ViewModels
{
	public class LockableDoor
	{
		public IReadOnlyReactiveProperty<bool> IsLocked {get; private set;}
		public IReadOnlyReactiveProperty<bool> IsOpen {get; private set;}

		public ReactiveCommand OpenCommand {get; private set;}
		public ReactiveCommand CloseCommand {get; private set;}

		public LockableDoor(IReadOnlyReactiveProperty<bool> isLocked, ReactiveProperty<bool> isOpen)
		{
			IsLocked = isLocked;
			IsOpen = isOpen;

			var canOpen = isLocked.IsFalse().And(isOpen.IsFalse());

			OpenCommand = Command.Create(canOpen, () => isOpen.Value = true);
			CloseCommand = Command.Create(isOpen, () => isOpen.Value = false);

			// Relocking forces an open door shut; this is how the inner door closes when the outer
			// door does.
			IsLocked.WhereTrue().Subscribe(() => isOpen.Value = false);
		}
	}
}
