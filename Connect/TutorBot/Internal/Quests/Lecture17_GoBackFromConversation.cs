/*
 * Tutor-bot quest whose messages introduce and confirm the return-from-conversation task. Its
 * completion signal comes from the GoBackFromConversation trigger, and it keeps only its
 * constructor values.
 */
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.TutorBot.Internal.Quests
{
    internal class Lecture17_GoBackFromConversation : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;

        public string QuestName => "Lecture17";

        public Lecture17_GoBackFromConversation(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }


        /// <summary>
        /// A new array on each access holds three payloads: the numbered description, an image from
        /// the Bot asset bundle, and the task text. _questId 5 renders as 6.
        /// </summary>
        public Any[] QuestContent => new[]
            { Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Description", _questId + 1) }), Any.Pack(new ChatMessagePayloadAssetImage() { AssetBundleType = AssetBundleType.Bot, TextureId = 16}), Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Task") }) };

        public Any[] SuccessContent => new[] { Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Success") }) };

        /// <summary>
        /// Emits one Unit and then completes, however often the trigger fires afterwards.
        /// </summary>
        public IObservable<Unit> OnConditionMet => QuestTrigger.GoBackFromConversation.Zip().Take(1).SelectUnit();
    }
}
