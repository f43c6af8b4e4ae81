/*
 * A transient view model that swaps one organizer page for another in two steps, one per command.
 * LoadNextModelCommand adds the next model to the stack's composite, and
 * UnloadPreviousModelCommand removes the old model. Once both have run, the animation removes
 * itself from the stack. The builder keeps this state in two flags, and the subscriptions that act
 * on them are registered with DisposeWith on the animation.
 */
using System.Collections.Generic;
using Connect.Organizer.Types;
using Connect.GUISupport;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using ModestTree;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels
{
    //Um ein anderes Modell zu laden! Um in eine andere Seite zu wechseln.
    public class TurnPageAnimation : ViewModel
    {
        public OrganizerPageIndex TargetIndex { get; private set; }

        // Für ein anderes Tab
        public ReactiveCommand LoadNextModelCommand { get; private set; }
        public ReactiveCommand UnloadPreviousModelCommand { get; private set; }

        internal class Builder
        {
            [Inject] private OrganizerViewStack OrganizerViewStack;

            public TurnPageAnimation Build([CanBeNull] ViewModel oldModel, IHasPageIndex nextModel)
            {
                var vm = new TurnPageAnimation();
                vm.TargetIndex = nextModel.PageIndex;

                // With no old model there is nothing to unload, so this step starts as done and
                // only LoadNextModelCommand is awaited.
                var unloadDone = new ReactiveProperty<bool>(oldModel == null);
                var loadDone = new ReactiveProperty<bool>(false);

                vm.LoadNextModelCommand = new ReactiveCommand().WithSubscription(() => loadDone.Value = true);
                vm.UnloadPreviousModelCommand = new ReactiveCommand().WithSubscription(() => unloadDone.Value = true);

                loadDone.WhereTrue().Subscribe(_ => AddViewModel(nextModel as ViewModel)).DisposeWith(vm);
                unloadDone.WhereTrue().Subscribe(_ => RemoveViewModel(oldModel)).DisposeWith(vm);
                // And joins both flags, so the animation removes itself only after both steps, in
                // either order.
                loadDone.And(unloadDone).WhereTrue().Subscribe(_ => RemoveViewModel(vm)).DisposeWith(vm); //, wenn beide animationen true sind, remove diese Animation

                return vm;
            }

            // diese beiden haben die Bedeutung, dass das neue vm hinzukommt bzw. das alte vm weggeht


            private void AddViewModel(ViewModel vm)
            {
                // Builds on whatever the stack holds at this moment, so models loaded since the
                // animation started are kept.
                this.OrganizerViewStack.Load(CompositeViewModel.Compose(LoadedViewModels().Concat(vm)));
            }


            private void RemoveViewModel(ViewModel vm)
            {
                // Rebuilds the composite from the current contents minus this model and loads it,
                // replacing the stack's value.
                this.OrganizerViewStack.Load(CompositeViewModel.Compose(LoadedViewModels().Except(vm)));
            }


            private IEnumerable<ViewModel> LoadedViewModels()
            {
                ViewModel viewModel = this.OrganizerViewStack.Value;
                var composite = viewModel as CompositeViewModel;
                if (composite != null)
                {
                    return composite.ViewModels;
                }
                else
                {
                    // A lone loaded model is wrapped in a one-element array, so adding and
                    // removing can always produce a composite.
                    return new []{viewModel};
                }

            }

        }
    }
}
