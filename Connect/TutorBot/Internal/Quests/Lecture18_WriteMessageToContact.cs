/*
 * Tutor-bot quest that needs two separate user actions before it succeeds. The content properties
 * produce translated chat payloads, and OnConditionMet joins two trigger streams into one
 * completion signal.
 */
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.TutorBot.Internal.Quests
{
    internal class Lecture18_WriteMessageToContact : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;

        public string QuestName => "Lecture18";

        public Lecture18_WriteMessageToContact(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }


        /// <summary>
        /// The description number is one-based: questId 2 is shown as 3. Each read packs new
        /// payloads.
        /// </summary>
        public Any[] QuestContent => new[]
            { Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Description", _questId + 1) }), Any.Pack(new ChatMessagePayloadAssetImage() { AssetBundleType = AssetBundleType.Bot, TextureId = 17}), Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Task") }) };

        public Any[] SuccessContent => new[] { Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Success") }) };

        /// <summary>
        /// Observable.Zip pairs emissions by index, so the first value appears only after both
        /// triggers have fired at least once, in either order. Take(1) then ends the stream.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(QuestTrigger.ContactProfileOpened, QuestTrigger.MessengerNotificationClicked).Take(1).SelectUnit();
    }
}
