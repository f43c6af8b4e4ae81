/*
 * Defines the tutor-bot quest that asks for a profile photo and name. Its content is a translated
 * description, texture 2 from the universal bundle and a task line; its success reply is one
 * translated line.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
     * set name and photo
     * Set Profile Photo and Name imageId:2
     */
    internal class Lecture2_SetNameAndPhoto_PC: IQuest
    {
        int _questId;
        int _ignoredQuestsCount;

		public string QuestName { get { return "Lecture2_SetNameAndPhoto_PC"; }}

		public Lecture2_SetNameAndPhoto_PC (int questId, int ignoredQuestsCount)
		{
			_questId = questId;
			_ignoredQuestsCount = ignoredQuestsCount;
		}

		public Any[] QuestContent {
            get {
                // Built anew on each read; questId + 1 turns the zero-based id into the shown
                // number, so 1 becomes 2.
                return new Any[]{
                    Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                    Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 2 }),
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
       /// Needs both the change-photo command and nickname edit mode, in either order; Zip waits
       /// for both and Take(1) completes after the pair.
       /// </summary>
       public IObservable<Unit> OnConditionMet => Observable.Zip(
          QuestTrigger.ChangeProfilePhotoCommandExecuted,
          QuestTrigger.SelfProfileNickNameEditModeActivated
       ).Take(1).SelectUnit();
	}
}
