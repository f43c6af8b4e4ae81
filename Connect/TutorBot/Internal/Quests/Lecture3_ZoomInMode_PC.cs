/*
 * Defines the tutor-bot quest for zoom-in mode, with texture 3 from the universal bundle between
 * translated description and task texts, and a translated success line.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * zoomIn Mode imageId:3
    */
    internal class Lecture3_ZoomInMode_PC: IQuest
    {
        int _questId;
        int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture3_ZoomInMode_PC"; }}

		public Lecture3_ZoomInMode_PC (int questId, int ignoredQuestsCount)
		{
			_questId = questId;
			_ignoredQuestsCount = ignoredQuestsCount;
		}

		public Any[] QuestContent {
            get {
                // The description is filled with questId + 1, the one-based quest number.
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                   Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 3 }),
                   Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr("Quests." + QuestName + ".Task") }),
                };
            }
        }

        public Any[] SuccessContent {
            get {
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Success") })
                };
            }
        }

       /// <summary>
       /// Zip emits only once all three triggers (a contact-changing swipe, entering zoom-in mode
       /// and leaving it) have each fired at least once; their order is not checked, and Take(1)
       /// completes after that.
       /// </summary>
       public IObservable<Unit> OnConditionMet => Observable.Zip(
          QuestTrigger.SwipeToChangeContact,
          QuestTrigger.ZoomInModeEntered,
          QuestTrigger.ZoomInModeExited
       ).Take(1).SelectUnit();
	}
}
