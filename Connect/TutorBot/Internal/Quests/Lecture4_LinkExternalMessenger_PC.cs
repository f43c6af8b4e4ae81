/*
 * Defines the tutor-bot quest for linking an external messenger. Reads of QuestContent and
 * SuccessContent return newly built arrays of packed chat payloads whose texts come from keys
 * "Quests.Lecture4_LinkExternalMessenger_PC" plus ".Description", ".Task" or ".Success".
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * linking with external messenger
    * Link an External Messenger imageId:4
    */
    internal class Lecture4_LinkExternalMessenger_PC : IQuest
    {
        int _questId;
        int _ignoredQuestsCount;

        public string QuestName { get { return "Lecture4_LinkExternalMessenger_PC"; } }

          public Lecture4_LinkExternalMessenger_PC(int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent
        {
            get
            {
                // The description gets questId + 1 as its argument, so questId 3 shows as 4;
                // texture 4 comes from the universal bundle.
                return new Any[]{
                    Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                    Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = 4 }),
                    Any.Pack(new ChatMessagePayloadText { Text = Translation.Translator.tr("Quests." + QuestName + ".Task") }),
                };
            }
        }

        public Any[] SuccessContent
        {
            get
            {
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Success") })
                };
            }
        }

       /// <summary>
       /// Met on the first long click of the external messenger icon; Take(1) then completes the
       /// stream, so repeat clicks are ignored.
       /// </summary>
       public IObservable<Unit> OnConditionMet => Observable.Zip(
          QuestTrigger.ExternalMessengerIconLongClicked
       ).Take(1).SelectUnit();
    }
}
