using Connect.Common;
using Connect.DependencyInjection;
using Connect.Dice;
using Connect.Games;
using Connect.Games.Types;
using Connect.Games.ViewModels;
using Connect.GUISupport;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Games;
using Connect.Shared.ProtoMessages.Games.ConnectFour;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Google.Protobuf;
using UniRx;
using UnityEngine;
using Xunit;
using Chip = Connect.Games.ConnectFourGameLogic.Player;
using Conversation = Connect.MessengerNetwork.Models.Conversation;

namespace Connect.Tests;

/// <summary>Dice, play requests and Connect Four (J30, J33–J35): the rules, the chat bubble of each play condition, and a
/// game from the dice to its end against a partner the loopback server plays.</summary>
[Collection("ConnectLoopback")]
public class GamesTests
{
    static readonly Guid Me = Desk.Me, Partner = Desk.Partner;

    static ConnectFourGameLogic Play(bool localStarts, string columns)
    {
        var game = new ConnectFourGameLogic(localStarts);
        foreach (var column in columns) Assert.NotEqual(-1, game.PlayColumn(column - '0'));
        return game;
    }

    [Theory]
    [InlineData("0011223", "0,0 1,0 2,0 3,0")]
    [InlineData("0101010", "0,0 0,1 0,2 0,3")]
    [InlineData("01123223433", "0,0 1,1 2,2 3,3")]
    [InlineData("65543443233", "6,0 5,1 4,2 3,3")]
    public void FourInARowWinsInEveryDirectionAndEndsTheGame(string columns, string winningIndices)
    {
        var game = Play(true, columns);

        Assert.Equal(Chip.Local, game.Winner);
        Assert.Equal(winningIndices, string.Join(" ", game.WinningIndices.Select(i => $"{i.X},{i.Y}")));
        Assert.False(game.ItsMyTurn);
        Assert.Equal(-1, game.PlayColumn(5));
    }

    [Fact]
    public void TurnsAlternateFromTheStarterAndAFullColumnIsRefused()
    {
        var game = Play(false, "222222");

        Assert.Equal("OLOLOL", string.Concat(Enumerable.Range(0, 6).Select(row => game.Board.Get(2, row).ToString()[0])));
        Assert.False(game.ItsMyTurn);
        Assert.False(game.CanPlayColumn(2));
        Assert.Equal(-1, game.PlayColumn(2));
        Assert.Equal(Chip.Opponent, game.CurrentPlayer);
        Assert.Null(game.Winner);
    }

    /// <summary>The bubble's view model by kind, its enabled commands, and for a result its score and face.</summary>
    static string Describe(ViewModel viewModel)
    {
        var enabled = viewModel.GetType().GetProperties().Where(p => p.PropertyType == typeof(ReactiveCommand))
            .Where(p => ((ReactiveCommand) p.GetValue(viewModel)).CanExecute.Value).Select(p => p.Name);
        var details = viewModel switch
        {
            MessageContentPlayRequest.Finished finished => new[] { finished.ResponseText },
            MessageContentPlayRequest.Result result => new[] { result.ScoreText, Frames.Await(result.ResponseSprite.Take(1))?.name },
            _ => new string[0]
        };
        return string.Join(" ", new[] { viewModel.GetType().Name }.Concat(details).Concat(enabled).Where(s => s != null));
    }

    [Theory]
    [InlineData(true, PlayCondition.Pending, 0, 0, "You invited someone to play Connect Four.", "Pending CancelCommand")]
    [InlineData(false, PlayCondition.Pending, 0, 0, "You are invited to play Connect Four.", "Pending CancelCommand AcceptCommand")]
    [InlineData(true, PlayCondition.Rejected, 0, 0, "You invited someone to play Connect Four.", "Finished The invitation was rejected.")]
    [InlineData(false, PlayCondition.Canceled, 0, 0, "You are invited to play Connect Four.", "Finished The invitation was canceled.")]
    [InlineData(false, PlayCondition.Accepted, 0, 0, "Playing Connect Four with ben", "Playing StopCommand")]
    [InlineData(true, PlayCondition.Playing, 0, 0, "Playing Connect Four with ben", "Playing StopCommand")]
    [InlineData(true, PlayCondition.Won, 1, 0, "You won against ben in Connect Four!", "Result 1:0 happy face RestartCommand")]
    [InlineData(false, PlayCondition.Lost, 0, 1, "You lost against ben in Connect Four.", "Result 0:1 sad face RestartCommand")]
    [InlineData(true, PlayCondition.Draw, 1, 1, "Draw against ben in Connect Four", "Result 1:1 RestartCommand")]
    [InlineData(true, PlayCondition.Done, 0, 0, "Connect Four with ben was not played.", "Result 0:0")]
    public void ThePlayRequestBubbleShowsEachConditionOfThePlay(bool iSent, PlayCondition condition, int won, int lost, string text, string bubble)
    {
        Desk.LogIn();
        var builder = Injector.Resolve<MessageContentPlayRequest.Builder>();
        var play = new Play
        {
            PlayID = Guid.NewGuid(), GameName = "ConnectFour", Condition = condition, WinCount = won, LoseCount = lost,
            SenderUserID = iSent ? Me : Partner, ReceiverUserID = iSent ? Partner : Me
        };
        Frames.Await(Database.Write(db => db.Add(play)));

        var content = builder.Build(play.PlayID);
        Frames.RunUntil(() => content.MainText.Value != null && content.ActiveViewModel.Value != null);

        Assert.Equal(text, content.MainText.Value);
        Assert.Equal(bubble, Describe(content.ActiveViewModel.Value));
        Assert.Equal(iSent, content.DiceIconIsLeft.Value);
    }

    /// <summary>The partner's side, played by the loopback server: it accepts the request, and answers each move of mine
    /// (or its own first turn) with a chip in columns 6 and 5 by turns, so that my four chips in column 0 win.</summary>
    sealed class Partner_
    {
        public PID MyGame, TheirGame = PID.User(Partner, "partner-game");
        int moves, myChips;

        public byte[] Answer(byte[] frame)
        {
            var remoting = RemotingMessage.Parser.ParseFrom(frame);
            if (remoting.Receiver.Address != $"user:{Partner}") return null;
            IMessage reply = null;
            var to = PID.User(Me, "PlaySystem");
            switch (Any.Unpack(remoting.Message))
            {
                case PlayRequest request:
                    reply = new PlayRequestAccepted { PlayId = request.PlayId, GameActorId = TheirGame.Id };
                    break;
                case GameStarted started:
                    MyGame = started.Opponent;
                    moves = myChips = 0;
                    if (started.ItsMyTurn) reply = Move();
                    to = MyGame;
                    break;
                case ColumnPlayed _:
                    if (++myChips < 4) reply = Move();
                    to = MyGame;
                    break;
            }
            return reply == null ? null : new RemotingMessage { Sender = TheirGame, Receiver = to, Message = Any.Pack(reply) }.ToByteArray();
        }

        ColumnPlayed Move() => new ColumnPlayed { ColumnIndex = moves++ % 2 == 0 ? 6 : 5 };
    }

    [Fact]
    public void TheDiceSendsAPlayRequestThePartnerAcceptsAndTheGameIsPlayedStoppedAndRestarted()
    {
        ActorThread.Run(() =>
        {
            Desk.Connect();
            var partner = new Partner_();
            ConnectLoopback.AnswerFrame = frame =>
            {
                var remoting = RemotingMessage.Parser.ParseFrom(frame);
                return Any.Unpack(remoting.Message) is IsGameAvailableRequest
                    ? new RemotingMessage { Receiver = remoting.Sender, Message = Any.Pack(new IsGameAvailableResponse { GameIsAvailable = true }) }.ToByteArray()
                    : partner.Answer(frame);
            };
            Desk.Actor("Connect.Games.Internal.PlaySystem");
            var focus = Injector.Resolve<IFocusObjectProvider>();
            var games = Injector.Resolve<GamesViewStack>();
            var dice = Injector.Resolve<DiceViewStack>();

            // an online Connect partner in the active conversation: the server says the partner has the game, the dice shows
            var online = new ReactiveProperty<OnlineStatus>(new OnlineStatus { IsOnline = true });
            var chatPayloads = new List<IMessage>();
            var conversation = (Conversation) Activator.CreateInstance(typeof(Conversation), true);
            typeof(Conversation).GetProperty("ChatPartner").SetValue(conversation, new NetworkUserInfo(new ReactiveProperty<string>("ben"),
                _ => Observable.Never<Texture2D>(), online, false, Partner, new NetworkUser("CONNECT", Partner.ToString()), null));
            typeof(Conversation).GetProperty("SendSpecialPayloadCommand").SetValue(conversation, Command.Create<IMessage>(chatPayloads.Add));
            var messenger = Injector.Resolve<IMessengerNetworkService>();
            messenger.ActiveConversation.Value = conversation;
            try
            {
                TestEnvironment.RunFramesUntil(() => dice.Value != null);
                online.Value = new OnlineStatus { IsOnline = false };
                Assert.Null(dice.Value);
                online.Value = new OnlineStatus { IsOnline = true };
                TestEnvironment.RunFramesUntil(() => dice.Value != null);

                // the click sends the request to the partner and puts it into the chat; the partner accepts, the game starts
                var framesBefore = ConnectLoopback.Frames.Count;
                ((Connect.Dice.ViewModels.Dice) dice.Value).ClickCommand.Execute();
                PlayRequest request = null;
                TestEnvironment.RunFramesUntil(() => (request = Desk.Sent<PlayRequest>(framesBefore)) != null);
                Assert.Equal(Partner, request.ReceiverUserId.ToGuid());
                var playID = ((ChatMessagePayloadPlayRequest) Assert.Single(chatPayloads)).PlayId.ToGuid();
                Assert.Equal(playID, request.PlayId.ToGuid());
                var bubble = Injector.Resolve<MessageContentPlayRequest.Builder>().Build(playID);
                TestEnvironment.RunFramesUntil(() => games.Value is ConnectFourModel && bubble.MainText.Value == "Playing Connect Four with ben");
                Assert.IsType<MessageContentPlayRequest.Playing>(bubble.ActiveViewModel.Value);
                Assert.Equal(FocusObject.GamesDisplay, focus.CurrentFocusObject.Value);
                Assert.Null(dice.Value);
                TestEnvironment.RunFramesUntil(() => Desk.Sent<PlayRequestStarted>(framesBefore) != null && partner.MyGame != null);

                // hovering is shown on both sides; a move out of turn is refused; my four chips in column 0 win against the partner's answers
                var model = (ConnectFourModel) games.Value;
                var wins = new List<ConnectFourModel.WinInfo>();
                model.OnWin.Subscribe(wins.Add);
                TestEnvironment.RunFramesUntil(() => model.ItsMyTurn.Value);
                model.HoverOverColumnCommand.Execute(3);
                Assert.Equal(3, model.ChipHoverPosition.Value);
                TestEnvironment.RunFramesUntil(() => Desk.Sent<ColumnHovered>(framesBefore)?.ColumnIndex == 3);
                for (var chip = 0; chip < 4; chip++)
                {
                    model.ClickOnColumnCommand.Execute(0);
                    Assert.False(model.ItsMyTurn.Value);
                    model.ClickOnColumnCommand.Execute(1);
                    TestEnvironment.RunFramesUntil(() => model.ItsMyTurn.Value || wins.Count > 0);
                }
                Assert.Equal(Chip.Local, model.Board.Get(0, 3));
                Assert.Equal(Chip.None, model.Board.Get(1, 0));
                Assert.True(Assert.Single(wins).LocalPlayerWon);
                TestEnvironment.RunFramesUntil(() => bubble.MainText.Value == "You won against ben in Connect Four!");
                Assert.Equal("Result 1:0 happy face RestartCommand", Describe(bubble.ActiveViewModel.Value));
                TestEnvironment.RunFramesUntil(() => Desk.Sent<PlayRequestFinished>(framesBefore)?.WinnerUserId.ToGuid() == Me);

                // the board is torn down on both sides; restart begins a new game, stopping it gives focus back to messaging
                var teardowns = 0;
                model.OnTeardownBoard.Subscribe(_ => teardowns++);
                model.TeardownBoardCommand.Execute();
                Assert.Equal(1, teardowns);
                TestEnvironment.RunFramesUntil(() => Desk.Sent<TeardownBoard>(framesBefore) != null);
                ((MessageContentPlayRequest.Result) bubble.ActiveViewModel.Value).RestartCommand.Execute();
                TestEnvironment.RunFramesUntil(() => games.Value != model && games.Value is ConnectFourModel && bubble.ActiveViewModel.Value is MessageContentPlayRequest.Playing);
                ((MessageContentPlayRequest.Playing) bubble.ActiveViewModel.Value).StopCommand.Execute();
                TestEnvironment.RunFramesUntil(() => games.Value == null && focus.CurrentFocusObject.Value == FocusObject.MessagingDisplay, 15000);
                Assert.Equal("Result 1:0 happy face RestartCommand", Describe(bubble.ActiveViewModel.Value));
                TestEnvironment.RunFramesUntil(() => Desk.Sent<PlayRequestCanceled>(framesBefore) != null);
            }
            finally
            {
                messenger.ActiveConversation.Value = null;
            }
        });
    }
}
