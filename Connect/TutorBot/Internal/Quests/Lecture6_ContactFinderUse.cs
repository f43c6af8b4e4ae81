/*
 * Supplies a tutorial quest on finding contacts: a translated description, an image and a task
 * text to post, a success message, and a stream that completes on the first contact-search click.
 * Each property read builds new arrays and a new stream.
 */
namespace Connect.TutorBot.Internal.Quests
{
    using Connect.Shared.ProtoMessages;
    using Connect.Shared.ProtoMessages.Chat;
    using UniRx;

    using Connect.Utilities.ExtensionMethods.Reactive;

    using Any = Shared.ProtoMessages.Any;
    using Translator = Translation.Translator;

    /// <summary>
    /// Show how to find contacts .
    /// </summary>
    internal class Lecture6_ContactFinderUse : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;
        public string QuestName => "Lecture6";

        public Lecture6_ContactFinderUse(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText { Text = Translator.tr($"Quests.{QuestName}.Description", _questId+1)}),
            Any.Pack(new ChatMessagePayloadAssetImage { AssetBundleType = AssetBundleType.TutorBot, TextureId = 6}),
            Any.Pack(new ChatMessagePayloadText { Text = Translator.tr($"Quests.{QuestName}.Task")}),
        };

        public Any[] SuccessContent => new Any[]
        {
            Any.Pack(new ChatMessagePayloadText() { Text = Translator.tr($"Quests.{QuestName}.Success") })
        };
        /// <summary>
        /// A single-source Zip wraps each trigger value in a one-element list; Take(1) ends the
        /// stream after the first click, which is reduced to Unit.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(QuestTrigger.ContactSearchButtonClicked)
              .Take(1)
              .SelectUnit();
    }
}
