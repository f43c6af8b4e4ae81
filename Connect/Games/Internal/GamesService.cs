/*
 * Gives the client its entry points for games. User actions (send, accept, reject, cancel,
 * restart) become play messages sent to both users' PlaySystem actors, and plays can be read as
 * observables through a cache. Two methods run at injection time to wire the reactive side.
 * StartGames stops and starts the matching IGame whenever PlaySystem.ActivePlay changes.
 * UpdateCanSendPlayRequest keeps the send command's enabled state in step with the active play,
 * the active conversation, the partner's online status and whether either side owns the game.
 * Games are looked up by GameName, so that name must match exactly one registered game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Actors;
using Connect.Games.Types;
using Connect.MessengerNetwork;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods.Reactive;
using Google.Protobuf;
using UniRx;
using Zenject;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Games;
using ObservableExt = Connect.Utilities.ExtensionMethods.Reactive.Extensions;
using Assert = Connect.Utilities.Assertions.Assert;
using Connect.Items;
using Connect.User.Service;

namespace Connect.Games.Internal
{
    internal class GamesService : IGamesService
    {
        #region Handlers

        /// <summary>
        /// Executes SendPlayRequest, and only while CanSendPlayRequest is true.
        /// </summary>
        public UniRx.ReactiveCommand SendPlayRequestCommand { get; }

        public System.Guid CreatePlayRequest(Connect.Games.Types.IGame game, System.Guid partner)
        {
            return this.PlaySystem.CreatePlayRequest(game, partner);
        }

        public void AcceptRequest(Connect.Persistence.Entities.Play play)
        {
            // Only the receiver may accept. It spawns its own game actor here and sends that
            // actor's ID, which PlaySystem.AcceptRequest stores as ReceiverActorID.
            Assert.That(play.ReceiverUserID == this.UserService.LocalUserID);
            TellBoth(play, new Connect.Shared.ProtoMessages.Games.PlayRequestAccepted
            {
                PlayId = play.PlayID.ToUUID(),
                GameActorId = this.GetGame(play).SpawnActor(play.PlayID).Id
            });
        }

        public void RejectRequest(Connect.Persistence.Entities.Play play)
        {
            // The same receiver-only rule as AcceptRequest.
            Assert.That(play.ReceiverUserID == this.UserService.LocalUserID);

            TellBoth(play, new PlayRequestRejected {PlayId = play.PlayID.ToUUID()});
        }

        /// <summary>
        /// No user check, so either party may cancel.
        /// </summary>
        public void CancelRequest(Connect.Persistence.Entities.Play play)
        {
            TellBoth(play, new PlayRequestCanceled {PlayId = play.PlayID.ToUUID()});
        }

        /// <summary>
        /// Handled by PlaySystem.StartPlay, which asserts the play is pending. That holds after
        /// FinishPlay has put the ID back into the pending list.
        /// </summary>
        public void RestartPlay(Connect.Persistence.Entities.Play play)
        {
            TellBoth(play, new PlayRequestStarted { PlayId = play.PlayID.ToUUID() });
        }
        #endregion

        #region Read Handlers
        public IObservable<Connect.Persistence.Entities.Play> GetPlayAndUpdates(System.Guid playID)
        {
            // The cache is keyed by play ID, with PlaySystem.GetPlayWithUpdates as the source.
            return this._cachedPlayInfos.Lookup(playID, this.PlaySystem.GetPlayWithUpdates);
        }
        #endregion

        #region Utility functions
        private Connect.Games.Types.IGame GetGame(Connect.Persistence.Entities.Play play)
        {
            // Single throws if no game, or more than one game, has the play's name.
            return this.Games.Single(g => g.GameName == play.GameName);
        }

        /// <summary>
        /// Both users' PlaySystem actors get the message, so each client updates its own play
        /// state.
        /// </summary>
        private static void TellBoth(Connect.Persistence.Entities.Play play, IMessage message)
        {
            PID.User(play.SenderUserID, "PlaySystem").Tell(message);
            PID.User(play.ReceiverUserID, "PlaySystem").Tell(message);
        }
        #endregion

        #region Injections
        [Zenject.InjectAttribute]
        private PlaySystem PlaySystem;

        [Zenject.InjectAttribute]
        private Connect.Items.IItemService ItemService;

        [Zenject.InjectAttribute]
        private Connect.User.Service.IUserService UserService;

        [Zenject.InjectAttribute]
        private Connect.MessengerNetwork.IMessengerNetworkService MessengerNetworkService;

        [Zenject.InjectAttribute]
        private System.Collections.Generic.List<Connect.Games.Types.IGame> Games;

        [Zenject.InjectAttribute]
        private Connect.Games.Types.MessageContentPlayRequest.Builder MessageContentPlayRequestBuilder;
        #endregion

                #region Dependencies
        /// <summary>
        /// Returns the injected list itself; SendPlayRequest and UpdateCanSendPlayRequest use its
        /// first entry.
        /// </summary>
        public IList<IGame> AvailableGames => this.Games;
        #endregion

        #region State and Initialization
        private readonly ReactiveCache<Guid, Play> _cachedPlayInfos = new ReactiveCache<Guid, Play>(TimeSpan.MaxValue);

        /// <summary>
        /// Starts false and is fed only by UpdateCanSendPlayRequest.
        /// </summary>
        private readonly ReactiveProperty<bool> CanSendPlayRequest = new ReactiveProperty<bool>(initialValue: false);

        public GamesService()
        {
            this.SendPlayRequestCommand = Command.Create(this.CanSendPlayRequest, this.SendPlayRequest);
        }

        private void SendPlayRequest()
        {
            // Assumes a conversation with a partner ID. The command is enabled only when
            // UpdateCanSendPlayRequest found a partner ID.
            var conversation = this.MessengerNetworkService.ActiveConversation.Value;
            var chatPartner = conversation.ChatPartner.ConnectUserID;

            // Always offers the first registered game.
            var game = this.AvailableGames[0];

            var playID = this.CreatePlayRequest(game, chatPartner.Value);

            // The play ID rides in the chat payload, so the partner's client can look up the play.
            conversation.SendSpecialPayloadCommand.Execute(new ChatMessagePayloadPlayRequest
            {
                PlayId = playID.ToUUID()
            });
        }

        /// <summary>
        /// Zenject calls [Inject] methods after field injection, so PlaySystem is already available
        /// here.
        /// </summary>
        [Inject]
        private void StartGames()
        {
            // The old play is stopped before the new one starts, so a switch tears the previous
            // game down first.
            this.PlaySystem.ActivePlay.ObserveChanges()
                .Subscribe(c =>
                {
                    if(c.OldValue != null)
                        this.GetGame(c.OldValue).Stop(c.OldValue);
                    if(c.NewValue != null)
                        this.GetGame(c.NewValue).Start(c.NewValue);
                });
        }

        [Inject]
        private void UpdateCanSendPlayRequest()
        {
            this.PlaySystem.ActivePlay
                .CombineLatest(
                    this.MessengerNetworkService.ActiveConversation,
                    (activePlay, activeConversation) =>
                    {
                        // No new request can be sent while a play is active.
                        if(activePlay != null)
                            return Observable.Return(false);

                        var chatPartner = activeConversation?.ChatPartner;
                        var chatPartnerID = chatPartner?.ConnectUserID;
                        if(chatPartnerID == null)
                            return Observable.Return(false);

                        var chatPartnerIsOnline =
                            chatPartner.OnlineStatus.Select(os => os?.IsOnline ?? false);

                        // Checks only the first registered game's item definition.
                        var localUserHasGames =
                            this.ItemService.GetActivatedItems(this.AvailableGames.First().ItemDefinitionID)
                                .Select(items => items.Any());

                        // A server request is made each time the active play or the active
                        // conversation changes.
                        var chatPartnerHasGame =
                            PID
                                .Server("PlaySystem")
                                .Request<IsGameAvailableResponse>(new IsGameAvailableRequest
                                {
                                    UserId = chatPartnerID.Value.ToUUID()
                                })
                                .Select(r => r.GameIsAvailable);

                        // Enabled when (the local user has the game OR the partner does) AND the
                        // partner is online. Example: no local item, partner has the game and is
                        // online gives true; if the partner goes offline it gives false.
                        return localUserHasGames
                            .Or(chatPartnerHasGame)
                            .And(chatPartnerIsOnline);
                    })
                .Flatten()
                .Subscribe(this.CanSendPlayRequest);
        }
        #endregion
    }
}
