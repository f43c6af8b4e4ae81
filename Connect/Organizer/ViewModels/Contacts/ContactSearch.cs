using System;
using System.Linq;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Organizer.ViewModels.Profiles;
using Connect.Profiles;
using Connect.TutorBot;
using Connect.User.Service;
using Connect.User.ViewModels;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Translation;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels.Contacts
{
	// This model partially reuses the data already present in the profile representations for contact recommendations and a contact's profile.
	// Ideally, we could have a contact object to which the profiles were filtered first and that contact's profile definition would be shown.
	// This way, the search parameters shown would only be the enabled label from reverse peers' contact.
	// Currently we show all profile labels available inside Organizer.
	public class ContactSearch : StackedViewModel
	{
		public IReadOnlyReactiveProperty<string>       Label         { get; private set; }
		public FormElementInput                       Name          { get; private set; }
		public IReadOnlyReactiveProperty<ProfileSection[]> Sections      { get; private set; }
		public ReactiveCommand                        SearchCommand { get; private set; }

		internal class Builder
		{
			[Inject] private IUserService UserService;
			[Inject] private IProfileService ProfileService;
			[Inject] private OrganizerViewStack OrganizerViewStack;
			[Inject] private ContactRecommendations.Builder ContactRecommendationsBuilder;
			[Inject] private ProfileSection.Builder ProfileSectionModelBuilder;

			public ContactSearch Build()
			{
				ContactSearch vm = new ContactSearch();
				vm.Label = Translator.tr2(R.ContactSearch);
				vm.Name = new FormElementInput("", "");
				vm.Sections = ProfileService
					.GetAllProfileSectionDefinition()
					.Split()
					.Select(s => ProfileSectionModelBuilder.BuildEditable(s, Observable.Return<Predicate<ProfileLabel>>(_ => true)))
					.ToArray()
					.ToReactiveProperty();
				vm.SearchCommand = OrganizerViewStack.CreateLoadCommand(() => {
					// Values are read when the command runs, not when Build runs. Only labels with
					// a non-empty LabelValue are sent. ToDictionary throws if one ProfileLabelID
					// appears in two sections.
					var labels = vm.Sections.Value.SelectMany(sec => sec.AllProfileLabels)
					               .Where(label => !string.IsNullOrEmpty(label.LabelValue.Value))
					               .ToDictionary(label => label.ProfileLabelID, label => label.Interactive.InternalLabelValue.Value);
					var source = UserService.SearchUsers(labels);
					return ContactRecommendationsBuilder.Build(source);
				});

				// == Quest ==
				QuestTrigger.ContactFinderEntered.Execute();
				// Runs in addition to the load on each search click, so each click fires the
				// trigger once.
				vm.SearchCommand.Subscribe(_ => QuestTrigger.ContactSearchButtonClicked.Execute());

				return vm;
			}
		}
	}
}
