/*
 * Supplies a tutorial quest on removing a contact, with a translated description, image, task and
 * success text. It counts as done when the removal confirmation is first shown, so the contact
 * need not actually be removed.
 */
namespace Connect.TutorBot.Internal.Quests
{
    using Connect.Shared.ProtoMessages;
    using Connect.Shared.ProtoMessages.Chat;
    using UniRx;

    using Connect.Utilities.ExtensionMethods.Reactive;

    using Any = Shared.ProtoMessages.Any;

    /// <summary>
    /// Show how to remove a contact.
    /// </summary>
    internal class Lecture8_RemoveContact : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;
        public string QuestName => "Lecture8";

        public Lecture8_RemoveContact(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr($"Quests.{QuestName}.Description", _questId+1)}),
            Any.Pack(new ChatMessagePayloadAssetImage { AssetBundleType = AssetBundleType.TutorBot, TextureId = 8}),
            Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr($"Quests.{QuestName}.Task")}),
        };

        public Any[] SuccessContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText() { Text = Translation.Translator.tr($"Quests.{QuestName}.Success") })
        };
        /// <summary>
        /// Completes on the confirmation prompt appearing rather than on a confirmed removal;
        /// Take(1) stops after that first trigger.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(QuestTrigger.ContactRemoveConfirmationShowed)
           .Take(1)
           .SelectUnit();

    }
}
