/*
 * Defines the tutor-bot quest for gyro navigation, completed the first time the device is shaken.
 * Unlike the other quests here, its picture is not fixed but is chosen from the two constructor
 * arguments.
 */
using System;
using UniRx;

using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.TutorBot.Internal.Quests
{
    /**
    * gyro navigation mode
    */
    internal class Lecture21_GyroNavigationMode_PC: IQuest
    {
        int _questId;
        int _ignoredQuestsCount;
        public string QuestName { get { return "Lecture21_GyroNavigationMode_PC"; }}

        public Lecture21_GyroNavigationMode_PC (int questId, int ignoredQuestsCount)
        {
            _questId = questId;
            _ignoredQuestsCount = ignoredQuestsCount;
        }

        public Any[] QuestContent {
            get {
                // The description gets questId + 1 as the shown quest number.
                return new Any[]{
                   Any.Pack(new ChatMessagePayloadText{ Text = Translation.Translator.tr("Quests." + QuestName + ".Description", _questId + 1) }),
                   Any.Pack(new ChatMessagePayloadAssetImage{AssetBundleType = AssetBundleType.Universal, TextureId = _questId + _ignoredQuestsCount }),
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
       /// Take(1) ends the stream after the first shake, so later shakes report nothing.
       /// </summary>
       public IObservable<Unit> OnConditionMet => Observable.Zip(
          QuestTrigger.DeviceWasShaken
       ).Take(1).SelectUnit();
	}
}
