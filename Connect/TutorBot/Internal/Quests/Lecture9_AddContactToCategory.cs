/*
 * Supplies a tutorial quest on putting a contact into a category: a translated description, image
 * and task to post, a success message, and a one-shot signal when a contact is first added to a
 * category. Every read yields fresh arrays and a fresh stream.
 */
namespace Connect.TutorBot.Internal.Quests
{
    using Connect.Shared.ProtoMessages;
    using Connect.Shared.ProtoMessages.Chat;

    using UniRx;

    using Any = Shared.ProtoMessages.Any;

    using Connect.Utilities.ExtensionMethods.Reactive;

    internal class Lecture9_AddContactToCategory : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;
        public string QuestName => "Lecture9";

        public Lecture9_AddContactToCategory(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr($"Quests.{QuestName}.Description", _questId+1)}),
            Any.Pack(new ChatMessagePayloadAssetImage { AssetBundleType = AssetBundleType.TutorBot, TextureId = 9}),
            Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr($"Quests.{QuestName}.Task")}),
        };

        public Any[] SuccessContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText() { Text = Translation.Translator.tr($"Quests.{QuestName}.Success") })
        };
        /// <summary>
        /// Emits once for the first category addition, wrapped by the single-source Zip and reduced
        /// to Unit, then completes.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(QuestTrigger.ContactAddedToCategory)
           .Take(1)
           .SelectUnit();

    }
}
