/*
 * Defines the tutor-bot quest for VR mode, whose texts come from translation keys built from
 * QuestName and whose picture is texture 25 of the universal bundle.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * VR mode imageId:25.
    */
    internal class Lecture22_VRMode_PC: IQuest
    {
        int _questId;
        int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture22_VRMode_PC"; }}

		public Lecture22_VRMode_PC (int questId, int ignoredQuestsCount)
		{
			_questId = questId;
			_ignoredQuestsCount = ignoredQuestsCount;
		}

		public Any[] QuestContent {
            get {
                // Each read builds new payloads; the description shows questId + 1, so numbering
                // starts at 1.
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                   Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 25 }),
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
       /// ReturnUnit emits one Unit and completes as soon as it is subscribed, so this quest counts
       /// as met without any user action.
       /// </summary>
       public IObservable<Unit> OnConditionMet => Observable.ReturnUnit();
	}
}
