/*
 * Checks the model and networking libraries directly, without the engine. It covers Take5 card
 * points, rows, the board, the hand and the deck, then GameController's round flow with a row
 * choice. It also covers Poker bid order and die state, SerialPacket round trips, and a loopback
 * TCP exchange. Each test builds its own objects, so the tests share no state.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetworkingTools;
using Take5Model;

/// <summary>The libraries' own calls, and the rules that the games rest on.</summary>
public class LibraryTests {
    /// <summary>
    /// Builds a row by adding cards in order, ignoring what AddCard returns.
    /// </summary>
    static Row RowOf(params int[] values) {
        var row = new Row();
        foreach (var v in values) row.AddCard(new Card(v));
        return row;
    }

    [Fact]
    public void Take5Rules() {
        // Card points by value: 1 gives 1, 5 gives 2, 10 gives 3, 11 gives 5 and 55 gives 7.
        Assert.Equal(new[] { 1, 2, 3, 5, 7 }, new[] { 1, 5, 10, 11, 55 }.Select(v => new Card(v).points));

        var row = RowOf(10, 20, 30, 40, 50);
        Assert.Equal(3 + 3 + 3 + 3 + 3, row.Points);
        // A sixth card takes the full row, returning its 15 points and leaving 60 alone in the
        // row.
        Assert.Equal(15, row.AddCard(new Card(60)));
        Assert.Equal(60, row.LastValue);
        Assert.Equal(0, row.AddCard(new Card(61)));
        // A card below the last value also takes the row, here 60 and 61 for 3 plus 1, and starts
        // it again with 44.
        Assert.Equal(3 + 1, row.AddCard(new Card(44)));
        Assert.Equal(44, row.LastValue);

        var board = new Board();
        var low = RowOf(5);
        var high = RowOf(40);
        board.AddRow(high);
        board.AddRow(low);
        // A card goes to the row whose last value is highest below it; 3 fits no row, and GetRow
        // past the end gives null.
        Assert.Same(high, board.GetRowForCard(new Card(41)));
        Assert.Same(low, board.GetRowForCard(new Card(39)));
        Assert.Null(board.GetRowForCard(new Card(3)));
        Assert.Null(board.GetRow(2));
        board.SortRows();
        Assert.Same(low, board.GetRow(0));

        var hand = new PlayerHand();
        foreach (var v in new[] { 30, 7, 99 }) hand.GiveCard(new Card(v));
        hand.SortCards();
        Assert.Equal(new[] { 0, 1, 2 }, new[] { 7, 30, 99 }.Select(hand.CardIndex));
        hand.RemoveCardByValue(30);
        Assert.False(hand.HasCardValue(30));
        Assert.Equal(1, hand.CardIndex(99));

        var deck = new Deck();
        deck.Init();
        // All 104 draws together hold each value from 1 to 104 once, after which Draw returns
        // null.
        var drawn = Enumerable.Range(0, 104).Select(i => deck.Draw().value).ToList();
        Assert.Equal(Enumerable.Range(1, 104), drawn.OrderBy(v => v));
        Assert.Null(deck.Draw());
    }

    [Fact]
    public void GameControllerStopsForRowChoiceAndAddsScores() {
        var game = new GameController(2);
        game.AddRow().AddCard(new Card(20));
        game.AddRow().AddCard(new Card(50));
        game.ShowCard(0, new Card(55));
        game.ShowCard(1, new Card(10));
        game.SortShownCards();
        // Player 1's 10 is below both rows, so play stops and returns 1 for that player's choice.
        Assert.Equal(1, game.PlayCardsUntilRowSelect());
        game.SelectRow(1);
        Assert.Equal(-1, game.PlayCardsUntilRowSelect());
        // Player 1 takes the 50 row for 3 points and 10 starts it; 55 then lands after 20 in row
        // 0.
        Assert.Equal(3, game.GetScore(1));
        Assert.Equal(10, game.GameBoard.GetRow(1).LastValue);
        Assert.Equal(55, game.GameBoard.GetRow(0).LastValue);

        foreach (var v in new[] { 56, 57, 58, 59 }) {
            Assert.Equal(0, game.GetScore(0));
            game.ShowCard(0, new Card(v));
            game.SortShownCards();
            Assert.Equal(-1, game.PlayCardsUntilRowSelect());
        }
        // Row 0 holds 20, 55, 56, 57 and 58, so 59 takes it for 3 plus 7 plus 1 plus 1 plus 1
        // points.
        Assert.Equal(3 + 7 + 1 + 1 + 1, game.GetScore(0));
        Assert.Equal(0, game.GetMinPointsRowIndex());
    }

    [Fact]
    public void PokerModel() {
        var state = new PokerStateChanger(2, 3, 6);
        state.SetDie(0, 5);
        state.SetDie(1, 1);
        state.SetDie(2, 3);
        // Dice 5, 1 and 3 read as 531, the digits from high to low.
        Assert.Equal(531, state.GetDiceValue());
        Assert.Equal(532, state.GetNextBid(531));
        // 533 steps to 541, passing over values such as 534 whose digits rise, and 555 steps to
        // 611.
        Assert.Equal(541, state.GetNextBid(533));
        Assert.Equal(611, state.GetNextBid(555));
        Assert.True(state.IsMaxBid(666));
        Assert.False(state.IsMaxBid(665));

        var die = new Die(6, 4, true, true);
        Assert.Equal(192, die.SerializeState(false));
        Assert.Equal(196, die.SerializeState(true));
        var copy = new Die(6);
        copy.DeserializeState(die.SerializeState(false));
        // Serialized without reveal, the copy shows an unknown value marked kept and is hidden;
        // with reveal, the value 4 comes through.
        Assert.Equal("?(k)", copy.ShortValue());
        Assert.True(copy.hidden);
        copy.DeserializeState(die.SerializeState(true));
        Assert.Equal(4, copy.value);
        for (int i = 0; i < 50; i++) Assert.InRange(copy.Roll(), 1, 6);
        // Rolling clears kept and gives values from 1 to 6.
        Assert.False(copy.kept);

        state.SetActivePlayer(0);
        // With player 0 active, the previous player wraps round to 1.
        Assert.Equal(1, state.PreviousPlayer);
        state.IncreaseScore(1, 3);
        Assert.True(state.IsGameOver());
    }

    [Fact]
    public void SerialPacketAndTcpConnection() {
        var sent = new SerialPacket("Hello").AddInt(7).AddString("abc").AddFloat(1.5f).Serialize();
        var read = new SerialPacket(sent.Data);
        Assert.Equal("Hello", read.Header);
        Assert.Equal(7, read.ReadInt());
        Assert.Equal("abc", read.ReadString());
        Assert.Equal(1.5f, read.ReadFloat());
        Assert.Equal("Hello,7,abc,1.5", read.ToString());
        var wrong = new SerialPacket(sent.Data);
        // Reading a string where an int was written throws, and a packet that has been serialized
        // takes no more values.
        Assert.Throws<Exception>(() => wrong.ReadString());
        Assert.Throws<Exception>(() => sent.AddInt(1));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        SerialPacket atServer = null, atClient = null;
        var client = new TcpNetworkConnection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, (p, c) => atClient = new SerialPacket(p.Data));
        // AcceptTcpClient blocks until the client's connect arrives, so the client must be created
        // first.
        var server = new TcpNetworkConnection(listener.AcceptTcpClient(), (p, c) => atServer = new SerialPacket(p.Data));
        Assert.True(SpinWait.SpinUntil(() => client.Status == ConnectionStatus.Connected, 5000));
        client.Send(new SerialPacket("Ping").AddString("from client"));
        // Packets reach the handler only when Update is called, hence the polling loops.
        Assert.True(SpinWait.SpinUntil(() => { server.Update(); return atServer != null; }, 5000));
        server.Send(new SerialPacket("Pong").AddInt(42));
        Assert.True(SpinWait.SpinUntil(() => { client.Update(); return atClient != null; }, 5000));
        Assert.Equal("from client", atServer.ReadString());
        Assert.Equal(42, atClient.ReadInt());

        bool closed = false;
        client.OnDisconnect += c => closed = true;
        client.Close();
        // Close raises OnDisconnect before it returns.
        Assert.True(closed);
        Assert.Equal(ConnectionStatus.Disconnected, client.Status);
        listener.Stop();
    }
}
