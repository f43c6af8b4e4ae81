/*
 * Defines the quest named Lecture11. It sends a translated description, a scene-asset image and a
 * translated task. Its condition is met on the first firing of
 * QuestTrigger.ContactsWasFilteredUsingCategory.
 */
using Connect.Actors;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using Connect.UnityBridge.Provider;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Connect.DependencyInjection;

namespace Connect.TutorBot.Internal.Quests
{
    class Lecture11_FilterContactsUsingCategory : IQuest
    {
        private int _questId;
        private int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture11"; } }

        /// <summary>
        /// Both values come from the quest list: the index at insertion and the ignored count
        /// chosen at login.
        /// </summary>
        public Lecture11_FilterContactsUsingCategory(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent
        {
            get
            {
                // Each read packs fresh payloads. The description is translated with a 1-based
                // position, so index 12 on mobile without home yields 13.
                return new[]
                {
                    Any.Pack(new ChatMessagePayloadText
                    {
                        Text = $"Quests.{QuestName}.Description".tr(_questId+1)
                    }),
                    Any.Pack(new ChatMessagePayloadAssetImage
                    {
                        AssetBundleType = AssetBundleType.SceneAsset,
                        TextureId = 11
                    }),
                    Any.Pack(new ChatMessagePayloadText
                    {
                        Text = $"Quests.{QuestName}.Task".tr()
                    })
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
                // One firing of the trigger is mapped to Unit and the stream then ends, so the
                // subscriber completes this quest once per subscription.
                return
                    Observable.Zip(QuestTrigger.ContactsWasFilteredUsingCategory)
                                .Take(1)
                                .SelectUnit();
            }

        }

    }
}
