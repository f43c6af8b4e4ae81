/*
 * Contracts for tutorial quests, each giving chat content, success content and a completion
 * signal, and for a list exposing the first, current and newly started quest.
 */
namespace Connect.TutorBot.Internal
{
    using Shared.ProtoMessages;

    using UniRx;

    internal interface IQuest
    {
        string QuestName { get;}
        Any[] QuestContent { get; }
        
        Any[] SuccessContent { get; }
        IObservable<Unit> OnConditionMet { get;}
    }

    internal interface IQuestList
    {
        IReadOnlyReactiveProperty<IQuest> CurrentQuest{get ;}
        IQuest FirstQuest {get;}
        IObservable<IQuest> NewQuest { get; } 
        void CompleteCurrentQuest();
    }
}
