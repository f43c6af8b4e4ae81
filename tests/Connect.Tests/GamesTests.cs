/*
 * Tests the four-in-a-row game at three levels: the rules of ConnectFourGameLogic alone, the
 * play-request chat bubble built from a stored Play row for each condition, and whole games
 * between the local client and a Peer connected to ChatClient.Server. The Play helper feeds column
 * digits to a fresh game, and Describe flattens a bubble's view model into one comparable string.
 * Bubble waits for a request's bubble to appear in a conversation. The networked tests wait on the
 * peer for each expected message, then run frames until the view models, the Games and Dice view
 * stacks and the focus reflect the step.
 */
using Connect.DependencyInjection;
using Connect.Games;
using Connect.Games.Types;
using Connect.Games.ViewModels;
using Connect.GUISupport;
using Connect.Letter.ViewModels;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Games;
using Connect.Shared.ProtoMessages.Games.ConnectFour;
using Connect.Shared.ProtoMessages.Items;
using Connect.UnityBridge.Provider;
using UniRx;
using Xunit;
using Chip = Connect.Games.ConnectFourGameLogic.Player;
using ChatMessage = Connect.Shared.ProtoMessages.Chat.ChatMessage;
using ViewStacks = Connect.Globals.ViewStacks;

namespace Connect.Tests;

/// <summary>Dice, play requests and Connect Four (J30, J33–J35): the rules, the chat bubble of each play condition, and the
/// game between the client in this process and another user through the stand-in server, from either side's request.</summary>
[Collection("ConnectLoopback")]
public class GamesTests
{
    /// <summary>
    /// Each character is a column digit, and moves alternate from the starter. Every move must be
    /// accepted, meaning PlayColumn does not return -1.
    /// </summary>
    static ConnectFourGameLogic Play(bool localStarts, string columns)
    {
        var game = new ConnectFourGameLogic(localStarts);
        foreach (var column in columns) Assert.NotEqual(-1, game.PlayColumn(column - '0'));
        return game;
    }

    /// <summary>
    /// Winning indices are column,row pairs. For "0011223" the moves are local 0, opponent 0, local
    /// 1, opponent 1, local 2, opponent 2, local 3, which puts local chips on row 0 of columns 0 to
    /// 3. In the diagonal rows, opponent chips stack under the local ones the same way.
    /// </summary>
    [Theory]
    [InlineData("0011223", "0,0 1,0 2,0 3,0")]
    [InlineData("0101010", "0,0 0,1 0,2 0,3")]
    [InlineData("01123223433", "0,0 1,1 2,2 3,3")]
    [InlineData("65543443233", "6,0 5,1 4,2 3,3")]
    public void FourInARowWinsInEveryDirectionAndEndsTheGame(string columns, string winningIndices)
    {
        // After the winning move the winner is the local player, it is no one's turn, and any
        // further move is refused.
        var game = Play(true, columns);

        Assert.Equal(Chip.Local, game.Winner);
        Assert.Equal(winningIndices, string.Join(" ", game.WinningIndices.Select(i => $"{i.X},{i.Y}")));
        Assert.False(game.ItsMyTurn);
        Assert.Equal(-1, game.PlayColumn(5));
    }

    [Fact]
    public void TurnsAlternateFromTheStarterAndAFullColumnIsRefused()
    {
        // The opponent starts, and six chips fill column 2 from the bottom as Opponent, Local,
        // Opponent, Local, Opponent, Local, read by first letter.
        var game = Play(false, "222222");

        Assert.Equal("OLOLOL", string.Concat(Enumerable.Range(0, 6).Select(row => game.Board.Get(2, row).ToString()[0])));
        Assert.False(game.ItsMyTurn);
        // Six chips fill the column, so it is refused. After an even number of moves the turn is
        // the opponent's again, and alternating chips never make four.
        Assert.False(game.CanPlayColumn(2));
        Assert.Equal(-1, game.PlayColumn(2));
        Assert.Equal(Chip.Opponent, game.CurrentPlayer);
        Assert.Null(game.Winner);
    }

    /// <summary>The bubble's view model by kind, its enabled commands, and for a result its score and face.</summary>
    static string Describe(ViewModel viewModel)
    {
        // Collects the names of the ReactiveCommand properties whose CanExecute is true.
        var enabled = viewModel.GetType().GetProperties().Where(p => p.PropertyType == typeof(ReactiveCommand))
            .Where(p => ((ReactiveCommand) p.GetValue(viewModel)).CanExecute.Value).Select(p => p.Name);
        // Finished adds its response text, and Result adds its score text and the name of the
        // first sprite it emits. A null name is dropped by the final filter, so the Draw row
        // expects "Result 1:1 RestartCommand".
        var details = viewModel switch
        {
            MessageContentPlayRequest.Finished finished => new[] { finished.ResponseText },
            MessageContentPlayRequest.Result result => new[] { result.ScoreText, Frames.Await(result.ResponseSprite.Take(1))?.name },
            _ => new string[0]
        };
        return string.Join(" ", new[] { viewModel.GetType().Name }.Concat(details).Concat(enabled).Where(s => s != null));
    }

    /// <summary>
    /// Each row gives who sent the request, the condition and the win and loss counts, then the
    /// expected main text and Describe string. For example, Won with 1 and 0 gives "Result 1:0
    /// happy face RestartCommand", and Done enables no command.
    /// </summary>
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
        ChatClient.Run(() =>
        {
            Desk.StoreNames();
            var play = new Play
            {
                PlayID = Guid.NewGuid(), GameName = "ConnectFour", Condition = condition, WinCount = won, LoseCount = lost,
                SenderUserID = iSent ? ChatClient.UserID : Desk.Ben, ReceiverUserID = iSent ? Desk.Ben : ChatClient.UserID
            };
            // The Play row is written and awaited first, so the builder finds it by PlayID.
            Frames.Await(Database.Write(db => db.Add(play)));

            var content = Injector.Resolve<MessageContentPlayRequest.Builder>().Build(play.PlayID);
            // The builder fills the text and the view model later, so frames run until both are
            // set.
            Frames.RunUntil(() => content.MainText.Value != null && content.ActiveViewModel.Value != null);

            Assert.Equal(text, content.MainText.Value);
            Assert.Equal(bubble, Describe(content.ActiveViewModel.Value));
            // The dice icon is on the left exactly when the local user sent the request.
            Assert.Equal(iSent, content.DiceIconIsLeft.Value);
        });
    }

    /// <summary>The bubble of the play request in the letter's conversation.</summary>
    static MessageContentPlayRequest Bubble(ActiveConversation letter, Guid playID)
    {
        MessageContentPlayRequest bubble = null;
        // Reads the conversation's messages again each frame until a play-request content with
        // this ID has its main text, with a limit of 20000.
        TestEnvironment.RunFramesUntil(() => (bubble = letter.Messages.Select(m => m.Content).OfType<MessageContentPlayRequest>()
            .FirstOrDefault(c => c.PlayID == playID)) != null && bubble.MainText.Value != null, 20000);
        return bubble;
    }

    [Fact]
    public void TheDiceSendsAPlayRequestThePartnerAcceptsAndTheGameIsPlayedStoppedAndRestarted()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var me = ChatClient.UserID;
            // The partner's game actor "7" is given as the sender of the partner's game messages
            // below.
            var theirGame = PID.User(peer.ID, "7");
            var focus = Injector.Resolve<IFocusObjectProvider>();
            var dice = ViewStacks.Dice;
            var games = ViewStacks.Games;

            // the partner owns the game, is a contact and online, and is the partner of the letter: the dice shows
            peer.Send(PID.Server("ItemSystem"), new UnlockItemRequest { UnlockCode = "CONNECT4" }, PID.User(peer.ID, "ItemSystem"));
            peer.WaitFor<UnlockItemResponse>();
            var letter = ChatTests.OpenLetterWith(peer);
            TestEnvironment.RunFramesUntil(() => dice.Value != null, 20000);
            // The server console shows the play system asked whether the partner owns the game and
            // got yes.
            Assert.Contains($"PlaySystem: user {me} asks whether user {peer.ID} has Connect Four: yes", ChatClient.Server.Console);

            // the click sends the partner the request and puts it into the chat; the partner accepts and the game starts
            ((Connect.Dice.ViewModels.Dice) dice.Value).ClickCommand.Execute();
            // The request names the local user as sender and the partner as receiver. Its PlayId
            // links the bubble and every later message.
            var request = peer.WaitFor<PlayRequest>();
            Assert.Equal((me, peer.ID), (request.SenderUserId.ToGuid(), request.ReceiverUserId.ToGuid()));
            var playID = request.PlayId.ToGuid();
            // A chat message counts only if the peer can open it as a play-request payload
            // carrying the same ID.
            peer.WaitFor<ChatMessage>(m => (peer.Open(m) as ChatMessagePayloadPlayRequest)?.PlayId.ToGuid() == playID);
            var bubble = Bubble(letter, playID);
            Assert.Equal("You invited someone to play Connect Four.", bubble.MainText.Value);
            // The acceptance names the partner's game actor, and the peer then receives
            // GameStarted and PlayRequestStarted.
            peer.Send(PID.User(me, "PlaySystem"), new PlayRequestAccepted { PlayId = request.PlayId, GameActorId = theirGame.Id });
            var started = peer.WaitFor<GameStarted>();
            peer.WaitFor<PlayRequestStarted>();
            // Frames run until the game model is in the Games stack and the bubble shows Playing.
            // By then the focus is on the games display and the dice is gone.
            TestEnvironment.RunFramesUntil(() => games.Value is ConnectFourModel && bubble.ActiveViewModel.Value is MessageContentPlayRequest.Playing);
            Assert.StartsWith("Playing Connect Four with peer-", bubble.MainText.Value);
            Assert.Equal(FocusObject.GamesDisplay, focus.CurrentFocusObject.Value);
            Assert.Null(dice.Value);

            // hovering is shown on both sides; a move out of turn is refused; my four chips in column 0 win
            var model = (ConnectFourModel) games.Value;
            var wins = new List<ConnectFourModel.WinInfo>();
            model.OnWin.Subscribe(wins.Add);
            var partnerMoves = 0;
            // The partner alternates between columns 6 and 5, with an even count choosing 6. It
            // therefore never gets four in one column and never touches columns 0 and 1.
            void PartnerMoves() => peer.Send(started.Opponent, new ColumnPlayed { ColumnIndex = partnerMoves++ % 2 == 0 ? 6 : 5 }, theirGame);
            // started is the GameStarted the peer received, so ItsMyTurn true means the partner
            // moves first.
            if (started.ItsMyTurn) PartnerMoves();
            TestEnvironment.RunFramesUntil(() => model.ItsMyTurn.Value);
            // Hovering over column 3 shows locally and reaches the partner as ColumnHovered 3.
            model.HoverOverColumnCommand.Execute(3);
            Assert.Equal(3, model.ChipHoverPosition.Value);
            peer.WaitFor<ColumnHovered>(m => m.ColumnIndex == 3);
            for (var chip = 1; chip <= 4; chip++)
            {
                // After the click on column 0 it is not the local turn, so the click on column 1
                // is refused. The peer's ColumnPlayed count equals the chips played, and square
                // (1,0) stays empty.
                model.ClickOnColumnCommand.Execute(0);
                Assert.False(model.ItsMyTurn.Value);
                model.ClickOnColumnCommand.Execute(1);
                TestEnvironment.RunFramesUntil(() => peer.All<ColumnPlayed>().Count == chip);
                // The fourth chip wins, so no partner move follows it.
                if (chip == 4) break;
                PartnerMoves();
                TestEnvironment.RunFramesUntil(() => model.ItsMyTurn.Value);
            }
            // The fourth chip lands on row 3 of column 0.
            Assert.Equal(Chip.Local, model.Board.Get(0, 3));
            Assert.Equal(Chip.None, model.Board.Get(1, 0));
            Assert.True(Assert.Single(wins).LocalPlayerWon);
            // The partner learns the result through PlayRequestFinished, which names the local
            // user as winner.
            Assert.Equal(me, peer.WaitFor<PlayRequestFinished>().WinnerUserId.ToGuid());
            peer.Send(started.Opponent, new GameStopped(), theirGame); // the partner's client stops the game on both sides too
            TestEnvironment.RunFramesUntil(() => bubble.ActiveViewModel.Value is MessageContentPlayRequest.Result && bubble.MainText.Value.StartsWith("You won"));
            Assert.Equal("Result 1:0 happy face RestartCommand", Describe(bubble.ActiveViewModel.Value));

            // the board is torn down on both sides; restart from the board before it clears begins a new game whose board
            // stays after the three seconds, stopping it gives focus back to messaging
            var teardowns = 0;
            // The teardown fires once locally and is sent to the peer, while the model stays in
            // the Games stack.
            model.OnTeardownBoard.Subscribe(_ => teardowns++);
            model.TeardownBoardCommand.Execute();
            Assert.Equal(1, teardowns);
            peer.WaitFor<TeardownBoard>();
            Assert.Same(model, games.Value);
            var restarted = DateTime.UtcNow;
            // Restarting before the board clears sends the peer a second GameStarted. A new model
            // replaces the old one, and the bubble returns to Playing.
            model.RestartGameCommand.Execute();
            TestEnvironment.RunFramesUntil(() => peer.All<GameStarted>().Count == 2 && games.Value != model && bubble.ActiveViewModel.Value is MessageContentPlayRequest.Playing);
            // Frames run until more than four seconds after the restart, past the three-second
            // clearing, and the new game must still be shown with focus on games.
            TestEnvironment.RunFramesUntil(() => DateTime.UtcNow > restarted.AddSeconds(4));
            Assert.IsType<ConnectFourModel>(games.Value);
            Assert.Equal(FocusObject.GamesDisplay, focus.CurrentFocusObject.Value);
            ((MessageContentPlayRequest.Playing) bubble.ActiveViewModel.Value).StopCommand.Execute();
            // Stopping sends PlayRequestCanceled. Games then empties, focus returns to messaging
            // and the dice comes back, while the bubble still shows 1:0.
            peer.WaitFor<PlayRequestCanceled>();
            TestEnvironment.RunFramesUntil(() => games.Value == null && focus.CurrentFocusObject.Value == FocusObject.MessagingDisplay && dice.Value != null, 15000);
            Assert.Equal("Result 1:0 happy face RestartCommand", Describe(bubble.ActiveViewModel.Value));
        });
    }

    [Fact]
    public void APartnersInvitationIsRejectedOrAcceptedInTheLetterAndThePartnerBegins()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var me = ChatClient.UserID;
            var letter = ChatTests.OpenLetterWith(peer);
            // The local account public key is fetched so the peer's SendChat can address a chat
            // message the client reads.
            byte[] myKey = null;
            Injector.Resolve<Connect.Crypto.ICryptoService>().GetAccountPublicKey().Subscribe(k => myKey = k);
            TestEnvironment.RunFramesUntil(() => myKey != null);
            // Sends the partner's PlayRequest, naming its actor "7", and a chat message with the
            // same play ID, then waits for the bubble.
            MessageContentPlayRequest Invite()
            {
                var playID = Guid.NewGuid();
                var request = new PlayRequest { PlayId = playID.ToUUID(), GameName = "ConnectFour", SenderUserId = peer.ID.ToUUID(), ReceiverUserId = me.ToUUID(), SenderGameActorId = "7" };
                peer.Send(PID.User(me, "PlaySystem"), request);
                peer.SendChat(me, myKey, new ChatMessagePayloadPlayRequest { PlayId = request.PlayId });
                return Bubble(letter, playID);
            }

            var first = Invite();
            Assert.Equal("You are invited to play Connect Four.", first.MainText.Value);
            ((MessageContentPlayRequest.Pending) first.ActiveViewModel.Value).CancelCommand.Execute();
            // Canceling a received pending invitation rejects it, and the peer gets
            // PlayRequestRejected with the bubble's PlayID.
            Assert.Equal(first.PlayID, peer.WaitFor<PlayRequestRejected>().PlayId.ToGuid());
            TestEnvironment.RunFramesUntil(() => Describe(first.ActiveViewModel.Value) == "Finished The invitation was rejected.");

            // accepting tells the partner which of my actors plays; the partner starts the play and begins the game
            var second = Invite();
            ((MessageContentPlayRequest.Pending) second.ActiveViewModel.Value).AcceptCommand.Execute();
            // The acceptance carries the local GameActorId, which the later GameStarted and
            // ColumnPlayed are addressed to.
            var accepted = peer.WaitFor<PlayRequestAccepted>();
            Assert.Equal(second.PlayID, accepted.PlayId.ToGuid());
            // PlayRequestStarted alone turns the bubble to Playing; the board appears only after
            // GameStarted.
            peer.Send(PID.User(me, "PlaySystem"), new PlayRequestStarted { PlayId = accepted.PlayId });
            TestEnvironment.RunFramesUntil(() => second.ActiveViewModel.Value is MessageContentPlayRequest.Playing);
            peer.Send(PID.User(me, accepted.GameActorId), new GameStarted { Opponent = PID.User(peer.ID, "7"), ItsMyTurn = false });
            TestEnvironment.RunFramesUntil(() => ViewStacks.Games.Value is ConnectFourModel);
            var model = (ConnectFourModel) ViewStacks.Games.Value;
            // GameStarted with ItsMyTurn false lets the partner begin. Its move in column 2 lands
            // at (2,0) as an opponent chip, and the turn passes to the local player.
            Assert.False(model.ItsMyTurn.Value);
            peer.Send(PID.User(me, accepted.GameActorId), new ColumnPlayed { ColumnIndex = 2 }, PID.User(peer.ID, "7"));
            TestEnvironment.RunFramesUntil(() => model.ItsMyTurn.Value);
            Assert.Equal(Chip.Opponent, model.Board.Get(2, 0));

            // the partner stops the game: the bubble shows the result, and the focus goes back to messaging
            peer.Send(PID.User(me, "PlaySystem"), new PlayRequestCanceled { PlayId = accepted.PlayId });
            // After the partner cancels, the bubble shows a Result and Games is emptied, with a
            // limit of 15000.
            TestEnvironment.RunFramesUntil(() => second.ActiveViewModel.Value is MessageContentPlayRequest.Result && ViewStacks.Games.Value == null, 15000);
            // The main text names the partner by the name the letter shows.
            Assert.Equal("Draw against " + letter.ChatPartner.Name.Value + " in Connect Four", second.MainText.Value);
        });
    }
}
