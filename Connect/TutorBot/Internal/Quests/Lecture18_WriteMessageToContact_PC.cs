/*
 * Describes one tutor-bot quest as chat payloads plus a completion signal. QuestContent and
 * SuccessContent build new arrays of packed messages on every read, with texts looked up by keys
 * formed from QuestName.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * Write Message to Contact imageId:17
    */
    internal class Lecture18_WriteMessageToContact_PC : IQuest
    {
        int _questId;
        int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture18_WriteMessageToContact_PC"; }}

        public Lecture18_WriteMessageToContact_PC (int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent {
            get {
                // The description receives the one-based quest number, so questId 0 shows as 1;
                // the picture is texture 17 of the universal bundle.
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                   Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 17 }),
                   Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr("Quests." + QuestName + ".Task") }),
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
        /// Zip emits once both triggers have fired, in either order; Take(1) then completes the
        /// stream, so the quest is met only once.
        /// </summary>
        public IObservable<Unit> OnConditionMet => Observable.Zip(
            QuestTrigger.ContactProfileOpened,
            QuestTrigger.MessengerNotificationClicked
        ).Take(1).SelectUnit();
    }
}
