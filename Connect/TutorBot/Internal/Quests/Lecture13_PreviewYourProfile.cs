/*
 * A tutor-bot quest sends a numbered description, an image from the scene asset bundle and a task
 * text, then waits for the user to preview their profile. QuestContent and SuccessContent build a
 * new array of packed chat payloads on every read. Their texts come from translation keys built
 * from QuestName. OnConditionMet reports success once, on the first
 * PreviewHowCategorySeeYourProfile trigger.
 */
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.TutorBot.Internal.Quests
{
    class Lecture13_PreviewYourProfile : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;
        /// <summary>
        /// The stem of every translation key here, e.g. "Quests.Lecture13.Task".
        /// </summary>
        public string QuestName { get { return "Lecture13"; } }

        public Lecture13_PreviewYourProfile(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent
        {
            get
            {
                return new[]
                {
                    Any.Pack(new ChatMessagePayloadText
                    {
                        Text = $"Quests.{QuestName}.Description".tr(_questId+1)
                    }),
                    Any.Pack(new ChatMessagePayloadAssetImage
                    {
                        AssetBundleType = AssetBundleType.SceneAsset,
                        TextureId = 13
                    }),
                    Any.Pack(new ChatMessagePayloadText
                    {
                        Text = $"Quests.{QuestName}.Task".tr()
                    }),
                };
            }
        }

        public Any[] SuccessContent
        {
            get
            {
                return new[]
                {
                    Any.Pack(new ChatMessagePayloadText
                    {
                        Text = $"Quests.{QuestName}.Success".tr()
                    }),
                };
            }
        }

        public IObservable<Unit> OnConditionMet
        {
            get
            {
                return
                    Observable.Zip(QuestTrigger.PreviewHowCategorySeeYourProfile)
                                .Take(1)
                                .SelectUnit();
            }

        }

    }
}
