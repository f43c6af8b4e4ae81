/*
 * Tutor-bot quest whose success signal is the ContactRemoveConfirmationShowed trigger. The content
 * properties give its introductory and success chat payloads, and the translated keys follow the
 * QuestName prefix.
 */
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.TutorBot.Internal.Quests
{
    internal class Lecture8_RemoveContact_PC : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;

        public string QuestName => "Lecture8_RemoveContact_PC";

        public Lecture8_RemoveContact_PC(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }


        /// <summary>
        /// The description, image and task are packed into Any in the order they are shown. A
        /// questId of 7 is displayed as 8.
        /// </summary>
        public Any[] QuestContent => new[]
            { Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Description", _questId + 1) }), Any.Pack(new ChatMessagePayloadAssetImage() { AssetBundleType = AssetBundleType.Bot, TextureId = 8}), Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Task") }) };

        public Any[] SuccessContent => new[] { Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Success") }) };

        /// <summary>
        /// The first matching trigger value completes the quest stream, because Take(1) ends the
        /// subscription.
        /// </summary>
        public IObservable<Unit> OnConditionMet => QuestTrigger.ContactRemoveConfirmationShowed.Zip().Take(1).SelectUnit();
    }
}
