/*
 * Defines the tutor-bot quest for opening the album, shown with texture 22 of the universal bundle
 * and completed on the first album opening.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * Album imageId:22
    */
    internal class Lecture23_Album_PC: IQuest
    {
        int _questId;
        int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture23_Album_PC"; }}

        /// <summary>
        /// ignoredQuestsCount defaults to 0 here, so this quest can be built from a quest id alone.
        /// </summary>
        public Lecture23_Album_PC (int questId, int ignoredQuestsCount = 0)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent {
            get {
                // Payload order is description, picture, task; the description carries questId +
                // 1.
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                   Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 22 }),
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Task") }),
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
        /// Take(1) keeps only the first AlbumOpened value, after which the stream completes.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(
            QuestTrigger.AlbumOpened
        ).Take(1).SelectUnit();
    }
}
