/*
 * Builds the mobile tutorial's ordered quest list and follows the same flow as the desktop list:
 * three quests at construction, the rest appended at first login, then selection of the first
 * quest not recorded as completed. It differs in its quest classes and in always adding three
 * home-scene quests, one of them gyro navigation, when home loads. TutorBotActor resolves this
 * list on mobile platforms, and the CompletedQuests string it reads and extends is the progress
 * record that decides where the tutorial resumes.
 */
using System.Collections.Generic;
using UniRx;
using System.Linq;
using Connect.Settings;
using Zenject;
using Connect.Items;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Assertions;
using Connect.Utilities;
using Connect.DependencyInjection;
using Connect.Account;
using Connect.Shared.ProtoMessages;
using Connect.Actors;
using UnityEngine;
using Connect.TutorBot.Internal.Quests;
using Connect.Logging;
using Connect.Persistence.Entities;
using System;
using UnityEngine.VR;

namespace Connect.TutorBot.Internal
{
    class QuestList : IQuestList
    {
        [Inject] IItemService ItemService;
        [Inject] AppSettings AppSettings;

        private readonly List<IQuest> _quests = new List<IQuest>();
        /// <summary>
        /// Holds only the last announced quest, so a late subscriber gets the current intro but not
        /// earlier ones.
        /// </summary>
        private readonly ReplaySubject<IQuest> _newQuest = new ReplaySubject<IQuest>(1);
        private readonly ReactiveProperty<IQuest> _currentQuest = new ReactiveProperty<IQuest>();


        public IObservable<IQuest> NewQuest => _newQuest;
        public IReadOnlyReactiveProperty<IQuest> CurrentQuest => _currentQuest;
        public IQuest FirstQuest => _quests.FirstOrDefault();


        /// <summary>
        /// Quest ids are taken from Count before each Add, giving 0, 1 and 2 here.
        /// </summary>
        public QuestList()
        {
        
            _quests.Add(new Lecture_SendChatMessage(_quests.Count, 0));
            _quests.Add(new Lecture14_ChatAttachments(_quests.Count, 0));
            _quests.Add(new Lecture1_NavigationInStandardViewport(_quests.Count, 0));
        }

        /// <summary>
        /// Adds exactly three quests with ids 3, 4 and 5, unconditionally, unlike the desktop
        /// version's VR check.
        /// </summary>
        private void AddHomeSceneRelatedQuests()
        {
            _quests.Add (new Lecture20_FreeNavigationMode(_quests.Count, 0));
            _quests.Add (new Lecture21_GyroNavigationMode(_quests.Count, 0));
            _quests.Add(new Lecture22_VRMode(_quests.Count, 0));
        }
           

        [Inject]
        private void Init()
        {
            // Both the home check and the list growth happen once, on the first true login value.
            Injector.Resolve<IAccountService>()
                    .IsLoginComplete
                    .FirstTrue()
                    .Select(_ => AppSettings.LoadLevelHome.Value != LoadLevelLoadType.DontLoad)
                    .Subscribe(homeWillBeLoaded =>
                    {
                        var ignoredQuestsCount = 0;

                        if(homeWillBeLoaded) 
                        {
                            AddHomeSceneRelatedQuests();                    
                        }
                        else 
                        {
                            // The 3 equals the number of home quests skipped. Either way, Lecture2
                            // gets id 6 with home or 3 without.
                            ignoredQuestsCount += 3;
                        }
                        
                        _quests.Add(new Lecture2_SetNameAndPhoto(_quests.Count, ignoredQuestsCount));                                 
                            
                        _quests.Add(new Lecture3_ZoomInMode(_quests.Count,ignoredQuestsCount));

                        _quests.Add(new Lecture4_LinkExternalMessenger(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture5_ContactFinderOpen(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture6_ContactFinderUse(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture7_ContactListFilter(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture8_RemoveContact(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture9_AddContactToCategory(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture10_AskContactToAddYou(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture11_FilterContactsUsingCategory(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture12_EditProfileInformation(_quests.Count, ignoredQuestsCount));

                        _quests.Add(new Lecture13_PreviewYourProfile(_quests.Count, ignoredQuestsCount));

                        _quests.Add( new Lecture16_ClickOnCoin(_quests.Count, ignoredQuestsCount));

                        _quests.Add( new Lecture17_GoBackFromConversation(_quests.Count, ignoredQuestsCount));
                            
                        _quests.Add( new Lecture18_WriteMessageToContact(_quests.Count, ignoredQuestsCount));

                        _quests.Add( new Lecture19_Send3DSticker(_quests.Count, ignoredQuestsCount));

                        _quests.Add( new Lecture23_Album(_quests.Count, ignoredQuestsCount));   
                    });
            // Selection must see the complete list, which depends on the quest-adding login
            // subscription above having run first.
            AppSettings
                .SettingsAreLoaded
                .WhereTrue()
                .Then(_ => Injector.Resolve<IAccountService>().IsLoginComplete.FirstTrue()) // the list is whole once logged in
                .Subscribe(_ =>
                {
                    StartNextQuest();
                });

            Injector
              .Resolve<IAccountService>()
              .IsLoginComplete
              .FirstTrue()
              .Select(_ => new { homeWillBeLoaded = AppSettings.LoadLevelHome.Value != LoadLevelLoadType.DontLoad, mediaWillBeLoaded = AppSettings.LoadLevelMedia.Value != LoadLevelLoadType.DontLoad })
              .Subscribe(val =>
                {
                    // Sends the scene flags computed at first login to the server-side statistics
                    // actor.
                    PID.Server("UserActivityStatisticSystem").Tell(new global::Connect.Shared.ProtoMessages.UserActivityStatistic.ScenesStatus(){HomeActive = val.homeWillBeLoaded, MediaActive = val.mediaWillBeLoaded});
                    Log.Debug("TellServerAboutScenes() executed!; home:{0},media:{1}", val.homeWillBeLoaded, val.mediaWillBeLoaded);
                });
        }

        /// <summary>
        /// Picks the first quest in list order whose name is not listed in CompletedQuests.
        /// NewQuest fires only when ActiveQuestName changes, so a quest already stored as active is
        /// resumed silently while still becoming current. If every name is listed, CurrentQuest
        /// keeps its old value.
        /// </summary>
        private void StartNextQuest()
        {
            var previouslyCompletedQuestNames = AppSettings.CompletedQuests.Value.Split(';');
            foreach(var quest in _quests)
            {
                if (!previouslyCompletedQuestNames.Contains(quest.QuestName))
                {
                    ItemService.TutorialFulfilled(quest.QuestName);
                    if (AppSettings.ActiveQuestName.Value != quest.QuestName)
                    {
                        AppSettings.ActiveQuestName.Value = quest.QuestName;
                        _newQuest.OnNext(quest);
                    }
                    _currentQuest.Value = quest;
                    return;
                }
            }
        }

        /// <summary>
        /// Appends ";" plus the current name to CompletedQuests. Only when the current quest is the
        /// list's last entry is the whole tutorial reported finished; otherwise selection restarts
        /// from the top of the list.
        /// </summary>
        public void CompleteCurrentQuest()
        {
            Assert.That(CurrentQuest.Value != null);
            
            AppSettings.CompletedQuests.Value = $"{AppSettings.CompletedQuests.Value};{CurrentQuest.Value.QuestName}";

            if (_currentQuest.Value == _quests.Last())
            {
               ItemService.TutorialsFinished();
            }
            else
            {
                StartNextQuest();
            }
        }
    }
}
