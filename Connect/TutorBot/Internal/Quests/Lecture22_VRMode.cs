/*
 * Tutor-bot quest that introduces VR mode through chat payloads and completes the first time VR
 * mode is entered.
 */
namespace Connect.TutorBot.Internal.Quests {
	using Connect.Shared.ProtoMessages;
	using Connect.Shared.ProtoMessages.Chat;
	using Connect.Translation;
	using Connect.Utilities.ExtensionMethods.Reactive;
	using UniRx;
	using Zenject;
	using Observable = UniRx.Observable;

	internal class Lecture22_VRMode : IQuest {
		int _questId;
		int _ignoredQuestsCount;

		public string QuestName {
			get {
				return "Lecture22";
			}
		}

		public Lecture22_VRMode(int questId, int ignoredQuestsCount) {
			_questId = questId;
			_ignoredQuestsCount = ignoredQuestsCount;
		}

		public Any[] QuestContent {
			get {
				// The image payload comes from the Assets bundle by texture id; the text payloads
				// use the keys Quests.Lecture22.Description and Quests.Lecture22.Task, and the
				// first is given _questId+1.
				return new[]{
					Any.Pack(new ChatMessagePayloadText{Text = ("Quests."+QuestName+".Description").tr(_questId+1)}),
					Any.Pack(new ChatMessagePayloadAssetImage{
						AssetBundleType = AssetBundleType.Assets,
						TextureId = 21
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
				// Emits one Unit on the first VRModeEntered value, then completes through Take(1),
				// so entering VR mode again has no further effect here.
				return Observable.Zip(
						QuestTrigger.VRModeEntered
					)
					.Take(1).SelectUnit();
			}
		}
	}
}
