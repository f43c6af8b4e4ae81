/*
 * Tutor-bot quest that presents album instructions in chat and completes when the album is first
 * opened.
 */
namespace Connect.TutorBot.Internal.Quests {
	using Connect.Shared.ProtoMessages;
	using Connect.Shared.ProtoMessages.Chat;
	using Connect.Translation;
	using Connect.Utilities.ExtensionMethods.Reactive;
	using UniRx;
	using Zenject;
	using Observable = UniRx.Observable;

	internal class Lecture23_Album : IQuest {
		int _questId;
		int _ignoredQuestsCount;

		public string QuestName {
			get {
				return "Lecture23";
			}
		}

		/// <summary>
		/// ignoredQuestsCount is optional here and defaults to 0, so this quest can be created with
		/// a quest id alone.
		/// </summary>
		public Lecture23_Album(int questId, int ignoredQuestsCount = 0) {
			_questId = questId;
			_ignoredQuestsCount = ignoredQuestsCount;
		}

		public Any[] QuestContent {
			get {
				// Quest id 4 would show 5 in the description, since _questId+1 is passed to the
				// translation.
				return new[]{
					Any.Pack(new ChatMessagePayloadText{Text = ("Quests."+QuestName+".Description").tr(_questId+1)}),
					Any.Pack(new ChatMessagePayloadAssetImage{
						AssetBundleType = AssetBundleType.Assets,
						TextureId = 22
					}),
					Any.Pack(new ChatMessagePayloadText{Text = ("Quests."+QuestName+".Task").tr()}),
				};
			}
		}

		public Any[] SuccessContent {
			get {
				return new[]{
					Any.Pack(new ChatMessagePayloadText{Text = ("Quests."+QuestName+".Success").tr()})
				};
			}
		}

		public IObservable<Unit> OnConditionMet {
			get {
				// Take(1) turns the AlbumOpened stream into a one-shot completion signal.
				return Observable.Zip(
						QuestTrigger.AlbumOpened
					)
					.Take(1).SelectUnit();
			}
		}
	}
}
