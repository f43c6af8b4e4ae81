/*
 * Supplies a tutorial quest on filtering the contact list, posting a translated description, image
 * and task, then a success text, and signalling completion once the filter button is first used.
 * Content arrays and the stream are created anew on every read.
 */
namespace Connect.TutorBot.Internal.Quests
{
    using Connect.Shared.ProtoMessages;
    using Connect.Shared.ProtoMessages.Chat;

    using UniRx;

    using Connect.Utilities.ExtensionMethods.Reactive;

    using Any = Shared.ProtoMessages.Any;

    /// <summary>
    /// Show how to filter the contact list.
    /// </summary>
    internal class Lecture7_ContactListFilter : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;
        public string QuestName => "Lecture7";

        public Lecture7_ContactListFilter(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }
        public Any[] QuestContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr($"Quests.{QuestName}.Description", _questId+1)}),
            Any.Pack(new ChatMessagePayloadAssetImage { AssetBundleType = AssetBundleType.TutorBot, TextureId = 7}),
            Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr($"Quests.{QuestName}.Task")}),
        };

        public Any[] SuccessContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText() { Text = Translation.Translator.tr($"Quests.{QuestName}.Success") })
        };
        /// <summary>
        /// Emits one Unit for the first filter-button trigger and then completes; Zip over one
        /// source only wraps each value in a list.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(QuestTrigger.ContactFilterButtonCLicked)
           .Take(1)
           .SelectUnit();
    }
}
