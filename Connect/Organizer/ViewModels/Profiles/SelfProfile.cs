/*
 * Builds the organizer's profile page for the local user and keeps it in step with edits. The
 * Builder turns one profile-definition stream into a name, a photo texture and editable sections.
 * An edit-mode flag and the category filters in UIStateRepository combine into a label predicate
 * that decides which labels and sections show. Edit mode, sections and a trigger together
 * regenerate the flat list of UI entries. Entering edit mode creates a save command that snapshots
 * the current values, tracks changes and, on save, sends only the differing ones to the profile
 * service before rebuilding the page. The Builder's fields outlive a single Build call, so the
 * open-section name and the dirty flag carry over to each rebuilt page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Common.Interfaces;
using Connect.Contacts;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.GUISupport.ProfileEditor;
using Connect.Logging;
using Connect.MediaGallery;
using Connect.Networking;
using Connect.NativePluginInteraction.Plugins;
using Connect.Organizer.Types;
using Connect.Profiles;
using Connect.Profiles.Types;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using Connect.TutorBot;
using Connect.UnityBridge.Provider;
using Connect.User.Service;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Types;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Organizer.ViewModels.Profiles
{
    public class SelfProfile : OrganizerPageModel, IContactCategoryTabInteractor
    {
        /// <summary>
        /// Groups the save and discard commands with the dirty flag, for display while the page is
        /// in edit mode.
        /// </summary>
        public class EditModeInteractorView : ViewModel
        {
            public ReactiveCommand SaveChangesCommand { get; }
            public ReactiveCommand DiscardChangesCommand { get; }
            /// <summary>
            /// The field initializer is always replaced by the constructor argument, which the
            /// Builder passes as its shared dirty flag.
            /// </summary>
            public IReadOnlyReactiveProperty<bool> IsSomethingChanged = new ReactiveProperty<bool>(initialValue: false);

            public EditModeInteractorView(ReactiveCommand saveChangesCommand, ReactiveCommand discardChangesCommand, ReactiveProperty<bool> isSomethingChanged)
            {
                SaveChangesCommand = saveChangesCommand;
                DiscardChangesCommand = discardChangesCommand;
                IsSomethingChanged = isSomethingChanged;
            }
        }
        
        public override OrganizerPageIndex PageIndex => new OrganizerPageIndex(OrganizerTabType.Profile);
        public ContactCategoryTab[] CategoryTabs { get; }
        public ReactiveProperty<string> Name { get; }
        public IReadOnlyReactiveList<object> Entries { get; }
        public IReadOnlyReactiveProperty<EditModeInteractorView> EditModeInteractor { get; }
        public IReadOnlyReactiveProperty<bool> IsInEditMode { get; }

        /// <summary>
        /// Only stores streams the Builder has already wired together; the page model itself holds
        /// no logic.
        /// </summary>
        public SelfProfile(ContactCategoryTab[] categoryTabs,
            ReactiveProperty<string> name, 
            IReadOnlyReactiveList<object> entries,
            IReadOnlyReactiveProperty<EditModeInteractorView> editModeInteractor, 
            IReadOnlyReactiveProperty<bool> isInEditMode)
        {
            CategoryTabs = categoryTabs;
            Name = name;
            Entries = entries;
            EditModeInteractor = editModeInteractor;
            IsInEditMode = isInEditMode;
        }

        /// <summary>
        /// After login, builds a fresh self-profile page and loads it into the organizer view
        /// stack.
        /// </summary>
        internal class LoginListener : IInitializePostLogin
        {
            [Inject]
            private OrganizerViewStack OrganizerViewStack;

            [Inject]
            private Builder Builder;
            
            public void Initialize() => OrganizerViewStack.Load(Builder.Build());
        }

        /// <summary>
        /// Creates SelfProfile instances. Save and discard call Build again on this same instance,
        /// so the fields below are shared by every page it produces.
        /// </summary>
        internal class Builder
        {
            /// <summary>
            /// Name of the one non-standard section that may stay expanded. Toggling a section sets
            /// it, and list generation collapses every other non-standard section.
            /// </summary>
            private IReactiveProperty<string> currentOpenedSection = new ReactiveProperty<string>();
            /// <summary>
            /// Dirty flag shared by the edit-mode interactor, the save command's can-execute state
            /// and the enter-edit-mode command, which resets it.
            /// </summary>
            private ReactiveProperty<bool> isSomethingChanged = new ReactiveProperty<bool>(initialValue: false);

            [Inject] private IUserService UserService;
            [Inject] private IProfileService ProfileService;
            [Inject] private IMediaGalleryService MediaGalleryService;
            [Inject] private IProfilePlaceholderProvider ProfilePlaceholderProvider;
            
            [Inject] private ProfileSection.Builder ProfileSectionBuilder;
            [Inject] private ContactCategoryTab.Builder ContactCategoryTabBuilder;
            [Inject] private Internal.UIStateRepository UIStateRepository;
            
            /// <summary>
            /// Optional binding, so this may be null; the offline toast uses a null-conditional
            /// call for that reason.
            /// </summary>
            [InjectOptional] private AndroidToastPlugin androidToastPlugin;
            [Inject] private OrganizerViewStack OrganizerViewStack;

            /// <summary>
            /// Order matters: the profile definition feeds the photo, sections and name.
            /// isInEditMode must exist before the predicate, and the predicate before the sections
            /// built with it.
            /// </summary>
            public SelfProfile Build()
            {
                var editData = GetProfileDefinition();
                var photoTexture = GetPhotoTexture(editData);
                var selectNewPhotoCommand = GetSelectNewPhotoCommand(photoTexture);
                var isInEditMode = new ReactiveProperty<bool>(initialValue: false);
                var labelPredicate = GetLabelPredicate(isInEditMode);
                var allSections = GetAllSections(editData, labelPredicate);
                var somethingChangedTrigger = new Trigger(true);
                var sections = GetSections(allSections, labelPredicate, isInEditMode);
                var entries = GetEntries(somethingChangedTrigger,
                    isInEditMode, photoTexture, selectNewPhotoCommand, 
                    sections);
                var name = GetName(editData);

                // The interactor receives allSections rather than the filtered sections, so the
                // save command tracks labels that the current filter hides.
                return new SelfProfile(GetCategoryTabs(isInEditMode), name, entries, GetEditModeInteractor(allSections, isInEditMode, name), isInEditMode);
            }

            /// <summary>
            /// Maps the edit flag to an interactor, which is null outside edit mode. Each switch
            /// into edit mode creates a new save command whose snapshot reflects the values at that
            /// moment. Discard does not revert in place; it builds a whole new page and turns to
            /// it.
            /// </summary>
            private IReadOnlyReactiveProperty<EditModeInteractorView> GetEditModeInteractor(IReadOnlyReactiveProperty<ProfileSection[]> allSections, ReactiveProperty<bool> isInEditMode, ReactiveProperty<string> name)
            {
                return isInEditMode.Select(editMode =>
                {
                    if (!editMode)
                        return null;
                    
                    return new EditModeInteractorView(GetSaveChangesCommand(allSections, isInEditMode, name),
                        Command.Create(() => OrganizerViewStack.TurnToPageCommand.Execute(this.Build())),
                        isSomethingChanged);
                }).ToReactiveProperty();
            }

            private IReadOnlyReactiveList<object> GetEntries(Trigger somethingChangedTrigger, ReactiveProperty<bool> isInEditMode, ReactiveProperty<Texture2D> photoTexture, ReactiveCommand selectNewPhotoCommand, IObservable<ProfileSection[]> profileSections)
            {
                // The first argument is evaluated once, here, while Build has isInEditMode false;
                // it is not re-read later. Entering edit mode also clears the dirty flag left over
                // from any earlier session.
                var enterEditModeCommand = Command.Create(!isInEditMode.Value, () => 
                {
                    isInEditMode.Value = true;
                    isSomethingChanged.Value = false;
                });
                // Shared across every ShowSection call in one list build, so a section header does
                // not add a divider straight after one the previous section ended with. It is
                // reset at the start of each rebuild.
                var isLastEntryDivider = false;

                // Lazily yields the rows for one section. Standard sections in view mode show
                // their labels two per row. Non-standard sections get a divider and a collapsible
                // header. Folded-out sections then list each label with either its value or its
                // editor.
                IEnumerable<object> ShowSection(ProfileSection section)
                {
                    if (!section.IsStandardSection)
                    {
                        // Skipped when the previous section's last row was already a divider.
                        if (!isLastEntryDivider)
                            yield return new ProfileElements.ProfileDivider {LongPressCommand = enterEditModeCommand};
                        
                        isLastEntryDivider = false;
                        
                        yield return new ProfileElements.ProfileSection
                        {
                            Text = section.Name,
                            IsExpanded = section.IsFoldedOut,
                            LongPressCommand = enterEditModeCommand,
                            ToggleCollapse = Command.Create(() =>
                            {
                                // Recording the toggled section makes every other non-standard
                                // section collapse on the next rebuild. Firing the trigger forces
                                // that rebuild, since folding alone does not change the other
                                // combined inputs.
                                section.IsFoldedOut.ToggleValue();
                                currentOpenedSection.Value = section.Name;
                                somethingChangedTrigger.Execute();
                                Log.Verbose("Triggered");
                            })
                        };
                    }

                    if (section.IsStandardSection && !isInEditMode.Value)
                    {
                        var labels = section.Labels.Value;
                        // Labels are taken in pairs, each pair giving a names row and a values
                        // row. With 5 labels, i takes 0, 2 and 4; at i = 4, 5 > 5 is false, so
                        // label2 is null and the last row has one column.
                        for (var i = 0; i < labels.Length; i += 2)
                        {
                            var label1 = labels[i];
                            var label2 = labels.Length > i + 1 ? labels[i + 1] : null;
                            
                            yield return new ProfileElements.ProfileLabelNameDouble
                            {
                                Label1 = label1.Name,
                                Label2 = label2?.Name,
                                LongPressCommand = enterEditModeCommand
                            };

                            yield return new ProfileElements.ProfileLabelValueDouble
                            {
                                FormElement1 = label1.Interactive.FormElement,
                                FormElement2 = label2?.Interactive?.FormElement,
                                LongPressCommand = enterEditModeCommand
                            };
                        }
                        // Standard sections in view mode stop here and never reach the fold logic
                        // below.
                        yield break;
                    }

                    // Collapsing happens as a side effect while the list is enumerated, which
                    // gives accordion behaviour. Standard sections skip this check and, in edit
                    // mode, depend only on their own fold state.
                    if (currentOpenedSection.Value != section.Name && !section.IsStandardSection)
                    {
                        section.IsFoldedOut.Value = false;
                        yield break;
                    }

                    if (!section.IsFoldedOut.Value)
                        yield break;
                    
                    {
                        var labels = section.Labels.Value;
                        for (var index = 0; index < labels.Length; index++)
                        {
                            var label = labels[index];

                            yield return new ProfileElements.ProfileLabelName
                            {
                                Text = label.Name,
                                LongPressCommand = enterEditModeCommand
                            };

                            // In view mode each label shows only its value text. continue then
                            // skips the editor, permissions and trailing divider.
                            if (!isInEditMode.Value)
                            {
                                yield return new ProfileElements.ProfileLabelValue
                                {
                                    Value = label.LabelValue.Value,
                                    EnterEditModeCommand = enterEditModeCommand
                                };
                                continue;
                            }

                            // Form elements of any other type produce no editor row, but the
                            // permissions row and divider below are still added.
                            switch (label.Interactive.FormElement)
                            {
                                case FormElementInput formElementInput:
                                    yield return new ProfileElements.ProfileInputField
                                    {
                                        FormElement = formElementInput
                                    };
                                    break;
                                case FormElementDropdown formElementDropdown:
                                    yield return new ProfileElements.ProfileDropdown
                                    {
                                        FormElement = formElementDropdown
                                    };
                                    break;
                            }

                            yield return new ProfileElements.ProfilePermissions {Permissions = label.Interactive.Permissions};

                            yield return new ProfileElements.ProfileDivider {LongPressCommand = enterEditModeCommand};
                            // Records that the list now ends in a divider, so the next
                            // non-standard section does not add another.
                            isLastEntryDivider = true;
                        }
                    }
                }

                // Rebuilds the whole entry list whenever the edit flag, the section set or the
                // trigger emits. The profile picture is always the first entry, and the index
                // parameter s is not used.
                return isInEditMode.CombineLatest(profileSections, somethingChangedTrigger, (inEditMode, sections, _) => new {inEditMode, sections})
                    .Select((t, s) =>
                    {
                        isLastEntryDivider = false;
                        var list = new List<object>
                        {
                            new ProfileElements.ProfilePicture(photoTexture, selectNewPhotoCommand)
                        };
                        list.AddRange(t.sections.SelectMany(section => ShowSection(section)));
                        return list;
                    }).ToReactiveList();
            }

            /// <summary>
            /// The resulting stream is consumed three times: by GetPhotoTexture, GetAllSections and
            /// GetName.
            /// </summary>
            private IObservable<ProfileDefinition> GetProfileDefinition() =>
                ProfileService.GetProfileDefinition(UserService.LocalUserID, true).ToReplaySubject(1, true);

            /// <summary>
            /// Creates one tab per ContactCategoryType, each toggled on when its type is in
            /// SelfProfileFilters. A click leaves edit mode first, which makes an active save
            /// command restore the original values, and then flips that category in the filter set.
            /// </summary>
            private ContactCategoryTab[] GetCategoryTabs(ReactiveProperty<bool> isInEditMode)
            {
                return EnumUtils.AsArray<ContactCategoryType>().Select(ccType =>
                {
                    var toggle = UIStateRepository.SelfProfileFilters.Contains(ccType).ToReactiveProperty();
                    var cct = ContactCategoryTabBuilder.Build(ccType, null, toggle, isInEditMode: isInEditMode);
                    cct.ClickCommand.Subscribe(_ =>
                    {
                        isInEditMode.Value = false;
                        UIStateRepository.SelfProfileFilters.Toggle(ccType);
                        QuestTrigger.PreviewHowCategorySeeYourProfile.Execute();
                    });
                    return cct;
                }).ToArray();
            }
            
            /// <summary>
            /// Loads the photo from its URL when the definition has one, and otherwise uses the
            /// self-profile placeholder.
            /// </summary>
            private ReactiveProperty<Texture2D> GetPhotoTexture(IObservable<ProfileDefinition> profileDefinition)
            {
                return profileDefinition
                    .Then(x => x.PhotoURL != null ? TextureUtils.LoadFromURL(x.PhotoURL) : ProfilePlaceholderProvider.getProfilePlaceholder_SelfProfile())
                    .ToReactiveProperty();
            }
            
            /// <summary>
            /// Only acts while the server is reachable. The chosen image's URL goes through
            /// GetRescaledImageURL and is sent to the profile service, and the texture loaded from
            /// it is pushed into photoTexture. Offline, a toast appears only when the Android
            /// plugin is bound.
            /// </summary>
            private ReactiveCommand GetSelectNewPhotoCommand(ReactiveProperty<Texture2D> photoTexture)
            {
                return Command.Create(() =>
                {
                    QuestTrigger.ChangeProfilePhotoCommandExecuted.Execute();
                    if (NetworkStatus.IsServerReachable.Value)
                    {
                        MediaGalleryService
                            .SelectSingleImage(true)
                            .Then(url => TextureUtils.GetRescaledImageURL(url, 2048))
                            .Subscribe(url =>
                            {
                                ProfileService.UpdatePhoto(url);
                                TextureUtils.LoadFromURL(url).Subscribe(photoTexture);
                            });
                    }
                    else
                    {
                        androidToastPlugin?.ShowToast("No internet connectivity!");
                    }
                });
            }

            /// <summary>
            /// The UI edits this property directly, and later emissions from the definition
            /// overwrite it.
            /// </summary>
            private ReactiveProperty<string> GetName(IObservable<ProfileDefinition> editData) =>
                editData.Select(x => x.Name).ToReactiveProperty();

            /// <summary>
            /// Edit mode shows every label. With no category filters, a label shows if it has a
            /// value or is standard. With filters, it must also be set to ShowToCategory for at
            /// least one selected category. For example, with filters {A, B}, a filled label hidden
            /// from A but shown to B is visible.
            /// </summary>
            private IReadOnlyReactiveProperty<Predicate<ProfileLabel>> GetLabelPredicate(IReadOnlyReactiveProperty<bool> isInEditMode)
            {
                return isInEditMode.CombineLatest(UIStateRepository.SelfProfileFilters, (editMode, ccTypes) =>
                    {
                        if (editMode)
                            return new Predicate<ProfileLabel>(_ => true);
            
                        if (ccTypes.Count == 0)
                            return new Predicate<ProfileLabel>(l => !string.IsNullOrEmpty(l.LabelValue.Value) || l.IsStandardLabel);
                    
                        return new Predicate<ProfileLabel>(l =>
                        {
                            if (string.IsNullOrEmpty(l.LabelValue.Value) && !l.IsStandardLabel)
                                return false;
                        
                            return ccTypes.Select(ccType => l.Interactive.Permissions[ccType]).Select(permission => permission.CurrentPermission.Value).Any(permission => permission == ProfileLabelPermissionType.ShowToCategory);
                        });
                    })
                    .ToReactiveProperty();
            }

            /// <summary>
            /// Builds editable sections that use the label predicate. Labels answered with
            /// DifferentiateByPermission get their form element disabled, so they cannot be edited
            /// through an input.
            /// </summary>
            private IReadOnlyReactiveProperty<ProfileSection[]> GetAllSections(IObservable<ProfileDefinition> profileDefinition, IObservable<Predicate<ProfileLabel>> labelPredicate)
            {
                return profileDefinition
                    .Select(def => def.ProfileSections.Select(s => ProfileSectionBuilder.BuildEditable(s, labelPredicate)).ToArray())
                    .Do(secs => secs.SelectMany(sec => sec.AllProfileLabels)
                        .Select(pl => pl.Interactive)
                        .Where(pli => pli.AnswerType == ProfileLabelAnswerType.DifferentiateByPermission)
                        .ForEach(pli => pli.FormElement.Disable()))
                    .ToReactiveProperty();
            }
            
            /// <summary>
            /// Edit mode keeps every section; otherwise sections with no filtered labels are
            /// dropped. The predicate only serves as a re-evaluation signal, delayed one frame. The
            /// filter reads each section's FilteredLabels and ignores p.
            /// </summary>
            private IReadOnlyReactiveProperty<ProfileSection[]> GetSections(IObservable<ProfileSection[]> allSections, IObservable<Predicate<ProfileLabel>> labelPredicate, IReadOnlyReactiveProperty<bool> isInEditMode)
            {
                return allSections.CombineLatest(labelPredicate.DelayFrame(1),
                        (all, p) =>  isInEditMode.Value ? all : all.Where(sec => sec.FilteredLabels.Value.Length != 0).ToArray())
                    .ToReactiveProperty();
            }

            /// <summary>
            /// Called on each entry into edit mode. It snapshots the original values, records later
            /// changes in the "new" dictionaries and raises the dirty flag, which gates execution
            /// of the returned command.
            /// </summary>
            private ReactiveCommand GetSaveChangesCommand(IObservable<ProfileSection[]> allSections, ReactiveProperty<bool> isInEditMode, ReactiveProperty<string> name)
            {
                var originalName = name.Value;
                var originalInternalValues = new Dictionary<ProfileLabel, string>();
                var newInternalLabelValues = new Dictionary<ProfileLabel, string>();
                var originalDisplayValues = new Dictionary<ProfileLabel, string>();
                var newDisplayValues = new Dictionary<ProfileLabel, string>();
                var originalPermissionValues = new Dictionary<ProfileLabel, Dictionary<ContactCategoryType, ProfileLabelPermissionType>>();
                var newPermissionValues = new Dictionary<ProfileLabel, Dictionary<ContactCategoryType, ProfileLabelPermissionType>>();
                var isDirty = isSomethingChanged;
                var subscriptions = new CompositeDisposable();

                // For every label, it stores the current values as originals. Skip(1) ignores the
                // value each property replays on subscription, so only real edits are recorded.
                allSections.Split().SelectMany(section => section.AllProfileLabels)
                    .Subscribe(label =>
                    {
                        originalDisplayValues[label] = label.LabelValue.Value;
                        originalInternalValues[label] = label.Interactive.InternalLabelValue.Value;
                        
                        label.Interactive.InternalLabelValue.Skip(1).Subscribe(newValue =>
                        {
                            newInternalLabelValues[label] = newValue;
                            // Only changes to the internal value, the permissions or the name mark
                            // the profile dirty; a display-value change alone does not.
                            isDirty.Value = true;
                        }).AddTo(subscriptions);

                        label.LabelValue.Skip(1).Subscribe(newValue =>
                        {
                            newDisplayValues[label] = newValue;
                        }).AddTo(subscriptions);
                        
                        
                        // The new-permission map gets its own copy, so edits recorded into it
                        // never alter the snapshot in originalPermissionValues.
                        var categoryLabelPermissions = new Dictionary<ContactCategoryType, ProfileLabelPermissionType>();
                        label.Interactive?.Permissions.ForEach((key, value) =>
                        {
                            categoryLabelPermissions[key] = value.CurrentPermission.Value;
                            value.CurrentPermission.Skip(1).Subscribe(newPermission =>
                            {
                                newPermissionValues[label][key] = newPermission;
                                isDirty.Value = true;
                            }).AddTo(subscriptions);
                        });
                        originalPermissionValues[label] = categoryLabelPermissions;
                        newPermissionValues[label] = categoryLabelPermissions.ToDictionary(item => item.Key, item => item.Value);
                    }).AddTo(subscriptions);

                name.Skip(1).Subscribe(_ =>
                {
                    isDirty.Value = true;
                    QuestTrigger.SelfProfileNickNameEditModeActivated.Execute();
                }).AddTo(subscriptions);

                // Leaving edit mode, by saving, a tab click or other means, disposes all tracking,
                // including this subscription. It then discards pending edits, writes the
                // originals back into the form elements, permissions and name, and clears the
                // dirty flag. After a save the originals already hold the saved values, so this
                // restore re-applies them.
                isInEditMode.WhereFalse().Subscribe(_ =>
                {
                    subscriptions.Dispose();
                    newInternalLabelValues.Clear();
                    newPermissionValues.Clear();
                    newDisplayValues.Clear();
                    
                    originalDisplayValues.ForEach((label, value) => label.Interactive.FormElement.TrySetValue(value));
                    originalPermissionValues.ForEach((label, permissions) =>
                    {
                        permissions.ForEach((key, value) => label.Interactive.Permissions[key].CurrentPermission.Value = value);
                    });
                    name.Value = originalName;
                    
                    isDirty.Value = false;
                }).AddTo(subscriptions);

                // Can execute only while the dirty flag is true.
                return Command.Create(isDirty, () =>
                {
                    QuestTrigger.ProfileInformationSaved.Execute();
                    // The nickname is sent only when it differs from the snapshot, which is then
                    // moved forward.
                    if (name.Value != originalName)
                    {
                        originalName = name.Value;
                        ProfileService.ChangeNickname(name.Value);
                    }
                    newInternalLabelValues.ForEach((label, value) =>
                    {
                        // A value edited and then set back to its original is skipped, so no
                        // service call is made for it.
                        if (value == originalInternalValues[label])
                        return;
                        
                        originalInternalValues[label] = value;
                        ProfileService.ChangeLabelValue(label.ProfileLabelID, value);
                    });
                    // Display values only move the local snapshot forward and are never sent to
                    // the service.
                    newDisplayValues.ForEach((label, value) =>
                    {
                        if (value == originalDisplayValues[label])
                            return;
                        
                        originalDisplayValues[label] = value;
                    });
                    newPermissionValues.ForEach((label, permissions) =>
                        permissions.ForEach((key, value) =>
                        {
                            // Each permission is compared per category, so only the changed
                            // label–category pairs are sent.
                            if (value == originalPermissionValues[label][key])
                                return;
                            originalPermissionValues[label][key] = value;
                            ProfileService.SetProfileLabelPermission(label.ProfileLabelID, key, value);
                        }));
                    
                    // Turns to a freshly built page first. Clearing edit mode afterwards then
                    // fires the restore above on this page's properties, using the snapshots just
                    // updated.
                    OrganizerViewStack.TurnToPageCommand.Execute(Build());
                    
                    isInEditMode.Value = false;
                });
            }
        }
    }
}
