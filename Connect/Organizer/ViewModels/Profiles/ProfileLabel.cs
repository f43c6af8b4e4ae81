/*
 * Holds the data shapes used by profile screens. ProfileLabel is the view model for one labelled
 * value with an optional interactive part. ProfileElements groups plain containers, one per kind
 * of profile row, that pair display text or form elements with the commands the row raises. The
 * builder of each row sets its fields, and these classes hold no logic of their own.
 */
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Shared.ProtoMessages.Contacts;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace Connect.Organizer.ViewModels.Profiles
{
    
    public class ProfileLabel : ViewModel
    {
        /// <summary>
        /// The identifier and the standard-label flag are internal, so outside code sees only the
        /// name, the reactive value and the optional interaction.
        /// </summary>
        internal string ProfileLabelID { get; set; }
        
        internal bool IsStandardLabel { get; set; }
        
        public string Name { get; internal set; }
        
        public IReadOnlyReactiveProperty<string> LabelValue { get; internal set; }
        
        /// <summary>
        /// Null when the label has no interactive part, so callers must check it before use.
        /// </summary>
        [CanBeNull]
        public InteractiveProfileLabel Interactive { get; internal set; }

    }
    
    public class ProfileElements
    {
        public class ProfilePicture
        {
            public IReadOnlyReactiveProperty<Texture2D> Photo;
            public ReactiveCommand SelectNewPhotoCommand;

            /// <summary>
            /// Both members are assigned once here from the arguments, with no null checks.
            /// </summary>
            public ProfilePicture(IReadOnlyReactiveProperty<Texture2D> photo, ReactiveCommand selectNewPhotoCommand)
            {
                Photo = photo;
                SelectNewPhotoCommand = selectNewPhotoCommand;
            }
        }

        public class ProfileSection
        {
            public string Text;
            public ReactiveCommand LongPressCommand;
            /// <summary>
            /// The view reads IsExpanded and raises ToggleCollapse, and IsExpanded is read-only
            /// through this field.
            /// </summary>
            public IReadOnlyReactiveProperty<bool> IsExpanded;
            public ReactiveCommand ToggleCollapse;
        }
        
        public class ProfileLabelName
        {
            public string Text;
            public ReactiveCommand LongPressCommand;
        }

        public class ProfileLabelNameDouble
        {
            public string Label1;
            /// <summary>
            /// May be null, so one row type can carry either one label or two.
            /// </summary>
            [CanBeNull] public string Label2;
            public ReactiveCommand LongPressCommand;

        }

        public class ProfileLabelValueDouble
        {
            public FormElement FormElement1;
            /// <summary>
            /// May be null, so the row can show either one form element or two.
            /// </summary>
            [CanBeNull] public FormElement FormElement2;
            public ReactiveCommand LongPressCommand;

        }

        public class ProfileLabelValue
        {
            public string Value;
            /// <summary>
            /// Value is a plain string snapshot, unlike the reactive LabelValue on ProfileLabel;
            /// editing starts through the command.
            /// </summary>
            public ReactiveCommand EnterEditModeCommand;
        }
        
        public class ProfileInputField
        {
            public FormElementInput FormElement;

        }
        
        public class ProfileDropdown
        {
            public FormElementDropdown FormElement;

        }
        
        public class ProfilePermissions
        {
            /// <summary>
            /// Holds one permission per contact category, and a category missing from the
            /// dictionary has no entry.
            /// </summary>
            public System.Collections.Generic.Dictionary<ContactCategoryType, InteractiveProfileLabel.LabelPermission> Permissions;
        }
        
        public class ProfileDivider
        {
            public ReactiveCommand LongPressCommand;
        }
    }
}
