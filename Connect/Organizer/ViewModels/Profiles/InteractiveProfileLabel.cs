/*
 * Turns a profile label definition into an editable form model. The model holds the form element
 * shown to the user, the internal string value to store, and one permission toggle per contact
 * category. Builder.Build creates the form element first because the internal value is derived
 * from it: for a dropdown the selected index is mapped back to an option ID, otherwise the
 * element's own content is used. Each permission pairs a reactive permission value with click and
 * long-click commands, and a click flips the value between Hidden and Official.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using Connect.GUISupport.FormElements;
using Connect.Utilities;
using UniRx;

namespace Connect.Organizer.ViewModels.Profiles
{
    public class InteractiveProfileLabel
    {
        public ProfileLabelAnswerType AnswerType { get; }
        public FormElement FormElement { get; }
        public IReadOnlyReactiveProperty<string> InternalLabelValue { get; }
        /// <summary>
        /// Holds one entry per ContactCategoryType value, as filled by Builder.
        /// </summary>
        public Dictionary<ContactCategoryType, LabelPermission> Permissions { get; }

        public InteractiveProfileLabel(ProfileLabelAnswerType answerType,
                                       FormElement formElement,
                                       Dictionary<ContactCategoryType, LabelPermission> permissions,
                                       IReadOnlyReactiveProperty<string> internalLabelValue)
        {
            AnswerType = answerType;
            FormElement = formElement;
            Permissions = permissions;
            InternalLabelValue = internalLabelValue;
        }

        /// <summary>
        /// A struct holding only references, so copies of it share the same property and commands.
        /// </summary>
        public struct LabelPermission
        {
            public ReactiveProperty<ProfileLabelPermissionType> CurrentPermission { get; }
            public ReactiveCommand ClickCommand { get; }
            public ReactiveCommand LongClickCommand { get; }

            public LabelPermission(ReactiveProperty<ProfileLabelPermissionType> currentPermission,
                                   ReactiveCommand clickCommand,
                                   ReactiveCommand longClickCommand)
            {
                CurrentPermission = currentPermission;
                ClickCommand = clickCommand;
                LongClickCommand = longClickCommand;
            }
        }

        internal class Builder
        {
            public InteractiveProfileLabel Build(Connect.Profiles.Types.ProfileLabelValueDefinition label)
            {
                // Built before the constructor call because BuildInternalValue inspects this same
                // instance.
                var formElement = BuildFormElement();

                return new InteractiveProfileLabel(label.AnswerType,
                                                   formElement,
                                                   BuildPermissions(),
                                                   BuildInternalValue());

                // local
                FormElement BuildFormElement()
                {
                    // Dates of birth and labels without options get a plain text input holding the
                    // raw value.
                    if (label.AnswerType == ProfileLabelAnswerType.DateOfBirth)
                        return new FormElementInput(label.Value, "");
                    if (label.Options == null)
                        return new FormElementInput(label.Value, "");

                    // Index 0 is a blank entry meaning no choice, so option i sits at entries[i +
                    // 1]. Each option is shown through a translation key built from its ID.
                    var entries = new[] { "" }.Concat(
                                                          label.Options.Select(
                                                              o =>
                                                                  Translation.Translator.tr(
                                                                      string.Format("ProfileLabelOptionValue.{0}",
                                                                                    o.ID)))).ToArray();
                    var selection = 0;
                    // A stored value matches an option either by ID or by translated text, and the
                    // first match wins. Example: options with IDs A and B and value "B" give
                    // entries ["", tr(A), tr(B)] and selection 2. With no match, selection stays
                    // at 0, the blank entry.
                    for (var i = 0; i < label.Options.Count; i++)
                    {
                        if (label.Value == label.Options[i].ID)
                        {
                            selection = i + 1;
                            break;
                        }

                        if (label.Value == entries[i + 1])
                        {
                            selection = i + 1;
                            break;
                        }
                    }

                    return new FormElementDropdown(entries, new ReactiveProperty<int>(selection));
                }

                Dictionary<ContactCategoryType, LabelPermission> BuildPermissions()
                {
                    // Every category value gets an entry; a null permission map or a missing
                    // category defaults to Hidden.
                    return EnumUtils.AsArray<ContactCategoryType>().ToDictionary(
                        cat => cat,
                        cat => BuildPermission(label.Permissions != null && label.Permissions.ContainsKey(cat)
                                                   ? label.Permissions[cat]
                                                   : ProfileLabelPermissionType.Hidden));
                }

                LabelPermission BuildPermission(ProfileLabelPermissionType permission)
                {
                    var currentPermission = new ReactiveProperty<ProfileLabelPermissionType>(permission);
                    var clickCommand = new ReactiveCommand();
                    var longClickCommand = new ReactiveCommand();
                    // A click cycles only between Hidden and Official. Any other permission leaves
                    // the value untouched and forwards to the long-click command, whose handling
                    // is left to its subscribers.
                    clickCommand.Subscribe(_ =>
                        {
                            switch (currentPermission.Value)
                            {
                                case ProfileLabelPermissionType.Hidden:
                                    currentPermission.Value = ProfileLabelPermissionType.Official;
                                    break;
                                case ProfileLabelPermissionType.Official:
                                    currentPermission.Value = ProfileLabelPermissionType.Hidden;
                                    break;
                                default:
                                    longClickCommand.Execute();
                                    break;
                            }
                        });

                    return new LabelPermission(currentPermission, clickCommand, longClickCommand);
                }

                IReadOnlyReactiveProperty<string> BuildInternalValue()
                {
                    // Undoes the dropdown's +1 shift: index 0 yields an empty string and index n
                    // yields the ID of option n - 1. The internal value is therefore an ID, while
                    // the dropdown shows translated text.
                    if (formElement is FormElementDropdown dropdown)
                        return dropdown
                            .SelectedOption.Select(i => i == 0 ? "" : label.Options[i - 1].ID)
                            .ToReactiveProperty();

                    return formElement.Content;
                }
            }
        }

    }
}
