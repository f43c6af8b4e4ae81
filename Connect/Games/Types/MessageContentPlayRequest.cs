/*
 * Describes a game play request shown as a message, driven entirely by one stream of Play updates.
 * Builder fetches that stream by play ID and derives four reactive properties from it: whether the
 * message is visible, its translated main text, which side the dice icon sits on, and a view model
 * chosen by the play's condition. Each nested view model carries the commands or text for one
 * stage: Pending, Finished, Playing or Result. On every update a new view model is built, with
 * commands bound to that Play snapshot.
 */
using System;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Persistence.Entities;
using Connect.Translation;
using Connect.User.Service;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Games.Types
{
    public class MessageContentPlayRequest : IMessageContent
    {
        public Guid PlayID { get; }
        /// <summary>
        /// Reads MainText at call time, so the description reflects the latest update.
        /// </summary>
        public string GetDescription() => "🎲 " + MainText.Value;
        
        public IReadOnlyReactiveProperty<bool> IsVisible { get; }
        public IReadOnlyReactiveProperty<string> MainText { get; }
        public IReadOnlyReactiveProperty<bool> DiceIconIsLeft { get; }
        public IReadOnlyReactiveProperty<ViewModel> ActiveViewModel { get; }

        public MessageContentPlayRequest(
            Guid playID,
            IReadOnlyReactiveProperty<bool> isVisible,
            IReadOnlyReactiveProperty<string> mainText,
            IReadOnlyReactiveProperty<bool> diceIconIsLeft,
            IReadOnlyReactiveProperty<ViewModel> activeViewModel)
        {
            PlayID = playID;
            IsVisible = isVisible;
            MainText = mainText;
            DiceIconIsLeft = diceIconIsLeft;
            ActiveViewModel = activeViewModel;
        }

        public class Pending : ViewModel
        {
            public ReactiveCommand CancelCommand { get; }
            public ReactiveCommand AcceptCommand { get; }
            
            public Pending(ReactiveCommand cancelCommand, ReactiveCommand acceptCommand)
            {
                CancelCommand = cancelCommand;
                AcceptCommand = acceptCommand;
            }
        }

        public class Finished : ViewModel
        {
            public string ResponseText { get; }

            public Finished(string responseText)
            {
                ResponseText = responseText;
            }
        }

        public class Playing : ViewModel
        {
            public ReactiveCommand StopCommand { get; }
            /// <summary>
            /// Start and pause are created disabled; only StopCommand acts while a play is running.
            /// </summary>
            public ReactiveCommand StartCommand { get; } = Command.CreateDisabled();
            public ReactiveCommand PauseCommand { get; } = Command.CreateDisabled();

            public Playing(ReactiveCommand stopCommand)
            {
                StopCommand = stopCommand;
            }
        }

        public class Result : ViewModel
        {
            public string ScoreText { get; }
            public IObservable<Sprite> ResponseSprite { get; }
            public ReactiveCommand RestartCommand { get; }

            public Result(string scoreText, IObservable<Sprite> responseSprite, ReactiveCommand restartCommand)
            {
                ScoreText = scoreText;
                ResponseSprite = responseSprite;
                RestartCommand = restartCommand;
            }
        }

        
        /// <summary>
        /// Its services arrive through Zenject field injection, so instances must come from the
        /// container; a Builder created with new would have null fields.
        /// </summary>
        public class Builder
        {
            [Inject] private IGamesService GamesService;
            [Inject] private IUserService UserService;
            [Inject] private IGameSpritesProvider GameSpritesProvider;

            public MessageContentPlayRequest Build(Guid playID)
            {
                // All four derived properties below subscribe to this single play stream.
                var play = GamesService
                    .GetPlayAndUpdates(playID)
                    .WhereNotNull()
                    .ToReplaySubject(1, true);
                
                return new MessageContentPlayRequest(
                    playID,
                    GetIsVisible(play),
                    GetMainText(play),
                    GetDiceIconIsLeft(play),
                    GetViewModel(play));
            }

            /// <summary>
            /// Hidden only once the play is Removed; every other condition keeps the message
            /// visible.
            /// </summary>
            private IReadOnlyReactiveProperty<bool> GetIsVisible(IObservable<Play> play)
            {
                return play
                    .Select(p => p.Condition != PlayCondition.Removed)
                    .ToReactiveProperty();
            }
            
            private IReadOnlyReactiveProperty<string> GetMainText(IObservable<Play> play)
            {
                // Pairs each play with its receiver and sender names: t.Item1 is the play, Item2
                // the receiver's name and Item3 the sender's. The other user is the receiver when
                // the local user sent the request, and the sender otherwise. Argument order
                // differs between keys (Drawn, Won and Lost pass the other user first), so each
                // call must match its template. Finished with 0 wins and 0 losses reads as not
                // played, while a tally such as 2:1 reads as played. Any condition with no case
                // throws.
                return play
                    .SelectTuple(p => UserService.GetUserInfo(p.ReceiverUserID).Name, 
                                 p => UserService.GetUserInfo(p.SenderUserID).Name)
                    .Select(t =>
                    {
                        var p = t.Item1;
                        var receiverUserName = t.Item2;
                        var senderUserName = t.Item3;
                        var senderIsLocalUser = p.SenderUserID == UserService.LocalUserID;
                        var otherUser = senderIsLocalUser ? receiverUserName : senderUserName;
                        var gameName = Translator.tr($"GameName.{p.GameName}");
                        switch (p.Condition)
                        {
                            case PlayCondition.Pending:
                            case PlayCondition.Cancelled:
                            case PlayCondition.Rejected:
                                return senderIsLocalUser
                                    ? Translator.tr("R.PlayRequestSent", gameName)
                                    : Translator.tr("R.PlayRequestReceived", gameName);
                            case PlayCondition.Accepted:
                            case PlayCondition.Playing:
                            case PlayCondition.Stopped:
                                return Translator.tr("R.PlayRequestPlaying", gameName, otherUser);
                            case PlayCondition.Drawn:
                                return Translator.tr("R.PlayRequestDraw", otherUser, gameName);
                            case PlayCondition.Won:
                                return Translator.tr("R.PlayRequestWon", otherUser, gameName);
                            case PlayCondition.Lost:
                                return Translator.tr("R.PlayRequestLost", otherUser, gameName);
                            case PlayCondition.Finished:
                                return (p.WinCount + p.LoseCount) == 0
                                    ? Translator.tr("R.PlayRequestNotPlayed", gameName, otherUser)
                                    : Translator.tr("R.PlayRequestPlayed", gameName, otherUser);
                            case PlayCondition.Removed:
                                return "";
                        }
                        throw new ArgumentOutOfRangeException();
                    })
                    .ToReactiveProperty();
            }
            
            /// <summary>
            /// True when the local user sent the request, so the icon side follows who sent it.
            /// </summary>
            private IReadOnlyReactiveProperty<bool> GetDiceIconIsLeft(IObservable<Play> play)
            {
                return play
                    .Select(p => p.SenderUserID == UserService.LocalUserID)
                    .ToReactiveProperty();
            }
            
            /// <summary>
            /// Maps each condition to its stage: Pending; Finished for cancelled or rejected;
            /// Playing for accepted, playing or stopped; Result for any ended state; and null once
            /// Removed.
            /// </summary>
            private IReadOnlyReactiveProperty<ViewModel> GetViewModel(IObservable<Play> play)
            {
                return play
                    .Select(p =>
                    {
                        switch (p.Condition)
                        {
                            case PlayCondition.Pending:
                                return new Pending(GetCancelCommand(p), GetAcceptCommand(p));
                            case PlayCondition.Cancelled:
                            case PlayCondition.Rejected:
                                // The cast gives the lambda ViewModel as a common return type;
                                // without it the compiler cannot infer one from the differing
                                // subclasses.
                                return (ViewModel)new Finished(GetResponseText(p));
                            case PlayCondition.Accepted:
                            case PlayCondition.Playing:
                            case PlayCondition.Stopped:
                                return new Playing(GetStopCommand(p));
                            case PlayCondition.Won:
                            case PlayCondition.Lost:
                            case PlayCondition.Drawn:
                            case PlayCondition.Finished:
                                return new Result(GetScoreText(p), GetResponseSprite(p), GetRestartCommand(p));
                            case PlayCondition.Removed:
                                return null;
                        }
                        throw new ArgumentOutOfRangeException();
                    })
                    .ToReactiveProperty();
            }

            /// <summary>
            /// Returns text only for Rejected and Cancelled, the two conditions GetViewModel sends
            /// here; any other condition yields null.
            /// </summary>
            private string GetResponseText(Play play)
            {
                switch (play.Condition)
                {
                    case PlayCondition.Rejected: 
                        return Translator.tr("R.PlayRejected");
                    case PlayCondition.Cancelled: 
                        return Translator.tr("R.PlayCanceled");
                }
                return null;
            }
            
            /// <summary>
            /// Formats wins before losses, so 3 wins and 1 loss give "3:1". Conditions with no case
            /// throw.
            /// </summary>
            private string GetScoreText(Play play)
            {
                switch (play.Condition)
                {
                    case PlayCondition.Pending:
                    case PlayCondition.Rejected:
                    case PlayCondition.Cancelled:
                    case PlayCondition.Playing:
                    case PlayCondition.Removed:
                        return null;
                    case PlayCondition.Won:
                    case PlayCondition.Lost:
                    case PlayCondition.Drawn:
                    case PlayCondition.Stopped:
                    case PlayCondition.Finished: 
                        return $"{play.WinCount}:{play.LoseCount}";
                }
                throw new ArgumentOutOfRangeException();
            }
            
            /// <summary>
            /// Won and Lost decide the face directly. For Drawn or Finished the tally decides: 2:1
            /// gives the happy face, 1:2 the sad one, and a tie such as 1:1 a single null sprite.
            /// The cast on null lets the generic type be inferred as Sprite.
            /// </summary>
            private IObservable<Sprite> GetResponseSprite(Play play)
            {
                if (play.Condition == PlayCondition.Won)
                    return GameSpritesProvider.GetHappyFace();
                if (play.Condition == PlayCondition.Lost)
                    return GameSpritesProvider.GetSadFace();
                if (play.WinCount > play.LoseCount)
                    return GameSpritesProvider.GetHappyFace();
                if (play.WinCount < play.LoseCount)
                    return GameSpritesProvider.GetSadFace();
                return Connect.Utilities.ExtensionMethods.Reactive.Extensions.YieldObservable((Sprite) null);
            }

            /// <summary>
            /// When the receiver cancels, the request is rejected; when the sender cancels, it goes
            /// through CancelRequest.
            /// </summary>
            private ReactiveCommand GetCancelCommand(Play play)
            {
                return play.ReceiverUserID == UserService.LocalUserID
                    ? Command.Create(() => GamesService.RejectRequest(play))
                    : Command.Create(() => GamesService.CancelRequest(play));
            }
            
            /// <summary>
            /// Only the receiver can accept; the sender gets a disabled command.
            /// </summary>
            private ReactiveCommand GetAcceptCommand(Play play)
            {
                return play.ReceiverUserID == UserService.LocalUserID
                    ? Command.Create(() => GamesService.AcceptRequest(play))
                    : Command.CreateDisabled();
            }

            /// <summary>
            /// Stopping a running play uses the same CancelRequest call that the sender uses on a
            /// pending request.
            /// </summary>
            private ReactiveCommand GetStopCommand(Play play)
            {
                return Command.Create(() => GamesService.CancelRequest(play));
            }
            
            private ReactiveCommand GetRestartCommand(Play play)
            {
                // Observable.Return emits once, so this command's enabled state is fixed: off when
                // the play is Finished, on for Won, Lost and Drawn. A later update builds a new
                // command.
                var isEnabled = Observable.Return(play.Condition != PlayCondition.Finished);
                return Command.Create(isEnabled, () => GamesService.RestartPlay(play));
            }
        }
    }
}
