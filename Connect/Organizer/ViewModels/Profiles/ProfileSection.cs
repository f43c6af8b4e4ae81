using System;
using System.Linq;
using Connect.GUISupport;
using Connect.Profiles.Types;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels.Profiles
{
    public class ProfileSection : GUISupport.ViewModel
    {
        public string Name { get; private set; }
        public ReactiveProperty<bool> IsFoldedOut { get; private set; }

        public IReadOnlyReactiveProperty<ProfileLabel[]> Labels { get; private set; }

        // inner props
        internal ProfileLabel[] AllProfileLabels { get; private set; }
        internal IReadOnlyReactiveProperty<ProfileLabel[]> FilteredLabels { get; private set; }
        internal bool IsStandardSection { get; private set; }


        //
        // Inner classes
        //

        internal class Builder
        {
            [Inject] InteractiveProfileLabel.Builder InteractiveProfileLabelBuilder;

            public ProfileSection BuildReadOnly(ProfileSectionDefinition sectionDef)
            {
                var vm = new ProfileSection();

                // Standard status is decided by Name, while the translated title is decided by
                // ProfileSectionID, where an ID of ".." uses the shared no-section text.
                vm.IsStandardSection = sectionDef.Name == "[NoSection]";
                if (sectionDef.ProfileSectionID == "..")
                    vm.Name = Translation.Translator.tr("ProfileSection.NoSection");
                else
                    vm.Name = Translation.Translator.tr(string.Format("ProfileSection.{0}", sectionDef.ProfileSectionID));
                vm.IsFoldedOut = new ReactiveProperty<bool>(false);

                vm.AllProfileLabels =
                    sectionDef.ProfileLabels
                    .Select(labelDef => CreateLabel(labelDef, false, vm.IsStandardSection))
                    .ToArray();

                // A standard section always shows all its labels; any other section shows them
                // only while folded out and shows an empty array otherwise.
                vm.Labels = vm.IsFoldedOut.Select(isOpen => isOpen || vm.IsStandardSection ? vm.AllProfileLabels : new ProfileLabel[0]).ToReactiveProperty();

                return vm;
            }

            public ProfileSection BuildEditable(ProfileSectionDefinition sectionDef,
                                                IObservable<Predicate<ProfileLabel>> predicate)
            {
                var vm = new ProfileSection();

                vm.IsStandardSection = sectionDef.Name == "[NoSection]";
                if (sectionDef.ProfileSectionID == "..")
                    vm.Name = Translation.Translator.tr("ProfileSection.NoSection");
                else
                    vm.Name = Translation.Translator.tr(string.Format("ProfileSection.{0}", sectionDef.ProfileSectionID));
                // In editable mode the standard section starts folded out, and unlike read-only
                // mode, folding it hides its labels too.
                vm.IsFoldedOut = new ReactiveProperty<bool>(vm.IsStandardSection);

                vm.AllProfileLabels = sectionDef.ProfileLabels
                                                .Select(labelDef => CreateLabel(labelDef, true, vm.IsStandardSection))
                                                .ToArray();
                // Re-filters all labels on each new predicate. Until predicate emits there is no
                // filtered list, so CombineLatest below emits nothing and Labels has no value
                // until then.
                vm.FilteredLabels =
                    predicate.Select(p => vm.AllProfileLabels.Where(label => p(label)).ToArray()).ToReactiveProperty();

                vm.Labels = vm.IsFoldedOut.CombineLatest(vm.FilteredLabels, (isOpen, filteredLabels) => !isOpen ? new ProfileLabel[0] : filteredLabels).ToReactiveProperty();

                return vm;
            }


            private ProfileLabel CreateLabel(ProfileLabelValueDefinition labelDef, bool editable, bool isStandardLabel)
            {
                // Read-only labels get no interactive part, so Interactive stays null and the
                // fallback below supplies the value.
                var interactiveProfileLabel = editable ? InteractiveProfileLabelBuilder.Build(labelDef) : null;

                return new ProfileLabel()
                    {
                        ProfileLabelID = labelDef.ProfileLabelID,
                        Name = Translation.Translator.tr(string.Format("ProfileLabel.{0}", labelDef.ProfileLabelID)),
                        LabelValue = interactiveProfileLabel?.FormElement.Content ??
                                     new ReactiveProperty<string>(Translation.Translator
                                                                             .tr("ProfileLabelOptionValue." + labelDef
                                                                                     .Value)
                                                                             .Replace(
                                                                                 "ProfileLabelOptionValue.", "")),
                        IsStandardLabel = isStandardLabel,
                        Interactive = interactiveProfileLabel
                    };
            }


        }
    }
}
