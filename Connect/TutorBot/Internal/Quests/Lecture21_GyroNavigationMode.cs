/*
 * Tutor-bot quest about gyro navigation that supplies its start and success chat payloads and
 * reports completion on the first device shake.
 */
namespace Connect.TutorBot.Internal.Quests {
	using Connect.Shared.ProtoMessages;
	using Connect.Shared.ProtoMessages.Chat;
	using Connect.Translation;
	using Connect.Utilities.ExtensionMethods.Reactive;
	using UniRx;
	using Zenject;
	using Observable = UniRx.Observable;

	internal class Lecture21_GyroNavigationMode : IQuest {
		int _questId;
		int _ignoredQuestsCount;

		public string QuestName {
			get {
				return "Lecture21";
			}
		}

		public Lecture21_GyroNavigationMode(int questId, int ignoredQuestsCount) {
			_questId = questId;
			_ignoredQuestsCount = ignoredQuestsCount;
		}

		public Any[] QuestContent {
			get {
				// Returns three payloads in a new array per read: the translated description with
				// _questId+1 as argument, an Assets bundle image, and the translated task.
				return new[]{
					Any.Pack(new ChatMessagePayloadText{Text = ("Quests."+QuestName+".Description").tr(_questId+1)}),
					Any.Pack(new ChatMessagePayloadAssetImage{
						AssetBundleType = AssetBundleType.Assets,
						TextureId = 20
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
				// Shakes after the first are ignored because Take(1) completes the stream, and a
				// single-source Zip adds no waiting.
				return Observable.Zip(
						QuestTrigger.DeviceWasShaken
					)
					.Take(1).SelectUnit();
			}
		}
	}
}
