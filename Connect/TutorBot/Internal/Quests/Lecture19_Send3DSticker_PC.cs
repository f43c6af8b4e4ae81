/*
 * Supplies a tutor-bot quest whose chat content is a translated description, a picture and a task
 * line, followed on success by one translated line. Its completion stream needs a swipe in the
 * smilies window and a 3D sticker being sent.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * Send 3DSmile imageId:18.
    */
    internal class Lecture19_Send3DSticker_PC: IQuest
    {
        int _questId;
        int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture19_Send3DSticker_PC"; }}

		public Lecture19_Send3DSticker_PC (int questId, int ignoredQuestsCount)
        {
			_questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent
        {
            get
            {
                // Rebuilt on each read; the description key is
                // "Quests.Lecture19_Send3DSticker_PC.Description" filled with questId + 1, so
                // questId 18 gives 19.
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                   Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 18 }),
                   Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr("Quests." + QuestName + ".Task") }),
                };
            }
        }

        public Any[] SuccessContent
        {
            get
            {
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Success") })
                };
            }
        }

       /// <summary>
       /// Zip pairs the first value of each trigger, whichever arrives first, and Take(1) completes
       /// after that pair.
       /// </summary>
       public IObservable<Unit> OnConditionMet => Observable.Zip(
          QuestTrigger.swipeInSmiliesWindow,
          QuestTrigger.Sticker3DSent
       ).Take(1).SelectUnit();
    }
}
