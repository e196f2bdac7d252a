/*
 * Drives the client's scenes end to end. Alice is played through the engine host, and Bob, where a
 * second player is needed, through a Remote connection to the same in-process server. Each
 * assertion reads the text dump from Screen. UntilShown and UntilScene run frames until the client
 * has handled the server's replies, so a check never races the network. The tests cover login, the
 * lobby, room setup, a full Take5 game, Poker bids and calls, and the error and lost-connection
 * paths that end back on Login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>What the client does, through the example's scenes, and the error paths.</summary>
public class ClientTests : GameTest {
    [Fact]
    public void LogInOpensTheLobby() {
        LogIn("Alice");
        // The lobby is recognised by its button for creating a Take5 room.
        Assert.Contains("CreateTake5", Screen);
    }

    [Fact]
    public void LogInErrors() {
        OpenLogin();
        // The check is made right after the click with no frames run, so "localhost" is refused as
        // an address before any connection is tried.
        EngineHost.TypeInto("IP", "localhost");
        EngineHost.TypeInto("Name", "Alice");
        EngineHost.Click("Login");
        Assert.Contains("Feedback: \"Not a valid IP address\"", Screen);

        // The Remote constructor waits for WelcomeLobby, so the name Bob is already taken on the
        // server when Alice asks for it.
        new Remote(server.Port, "Bob");
        EngineHost.TypeInto("IP", "127.0.0.1");
        EngineHost.TypeInto("Name", "Bob");
        EngineHost.Click("Login");
        UntilShown("Name already exists");
        // A name of a single space is refused too, with a message different from the duplicate
        // case.
        EngineHost.TypeInto("Name", " ");
        EngineHost.Click("Login");
        UntilShown("Name is invalid");

        // With the server gone, the first login attempt reports the dropped link and the next
        // reports that no connection can be made; the client stays on Login for both.
        StopServer();
        EngineHost.TypeInto("Name", "Carol");
        EngineHost.Click("Login");
        UntilShown("Disconnected from server");
        EngineHost.Click("Login");
        UntilShown("Cannot connect to server");
        Assert.Equal("Login", EngineHost.SceneName);
    }

    [Fact]
    public void CreatePrivateRoom() {
        LogIn("Alice");
        // Toggling Public before creating makes the room private, which is why Bob's listing below
        // finds nothing.
        EngineHost.Click("Public");
        EngineHost.Click("CreatePoker");
        UntilScene("PokerRoom");
        UntilShown("RoomText: \"Room: ");
        var bob = new Remote(server.Port, "Bob");
        bob.Send("ListRooms");
        var codes = bob.Expect("RoomCodes");
        // Both counts in the RoomCodes reply are zero, so the private room is not listed.
        Assert.Equal(0, codes.ReadInt());
        Assert.Equal(0, codes.ReadInt());
    }

    [Fact]
    public void JoinRoomByCode() {
        var bob = new Remote(server.Port, "Bob");
        bob.Send("CreateRoom", 1);
        string code = bob.Expect("RoomJoined").ReadString();
        LogIn("Alice");
        // The code is typed in lower case, and the Code field then shows it in upper case, as the
        // next assertion expects.
        EngineHost.TypeInto("Code", code.ToLower());
        EngineHost.Click("Join");
        Assert.Contains("Code: \"" + code + "\"", Screen);
        UntilScene("Take5Room");
        UntilShown("Waiting for room owner to start game");
        Assert.Contains("Room: " + code, Screen);
        // Alice joined a room she does not own, so owner controls such as PlayersUp are not shown.
        Assert.DoesNotContain("PlayersUp", Screen);
    }

    [Fact]
    public void LobbyErrors() {
        var bob = new Remote(server.Port, "Bob");
        bob.Send("CreateRoom", 1);
        string code = bob.Expect("RoomJoined").ReadString();
        // Once Carol has joined Bob's room, the room turns Alice away.
        new Remote(server.Port, "Carol").Send("JoinRoom", code);
        LogIn("Alice");
        EngineHost.TypeInto("Code", code);
        EngineHost.Click("Join");
        UntilShown("Room doesn't accept new players");
        // The code is picked to differ from the real one, so it is sure to be unknown.
        EngineHost.TypeInto("Code", code == "ZZZZ" ? "YYYY" : "ZZZZ");
        EngineHost.Click("Join");
        UntilShown("Invalid room code");
        // Bob's room already counts against a limit of one, so Alice's create request is refused.
        server.RoomLimit = 1;
        EngineHost.Click("CreateTake5");
        UntilShown("Server full - no rooms can be created");
    }

    [Fact]
    public void ListOpenRooms() {
        LogIn("Alice");
        EngineHost.Click("ListRooms");
        // With no rooms yet, the list shows its empty message instead of buttons.
        UntilShown("No open rooms available");
        var bob = new Remote(server.Port, "Bob");
        bob.Send("CreatePokerRoom", 1);
        string code = bob.Expect("PokerRoomJoined").ReadString();
        EngineHost.Click("ListRooms");
        UntilShown("PokerRooms");
        Assert.Contains("RoomButton(Clone): \"" + code + "\"", Screen);
        // Closing the list removes the cloned buttons; opening it again rebuilds them from a fresh
        // reply.
        EngineHost.Click("CloseRooms");
        Assert.DoesNotContain("RoomButton", Screen);
        EngineHost.Click("ListRooms");
        UntilShown("RoomButton");
        // Clicking a listed room joins it, which opens the Poker room scene.
        EngineHost.Click("PokerRooms/RoomButton(Clone)");
        UntilScene("PokerRoom");
        UntilShown("Room: " + code);
    }

    [Fact]
    public void WaitInRoom() {
        CreateRoom("Alice", "CreateTake5", "Take5Room");
        UntilShown("Tip: \"Waiting for more players\"");
        // Sounds are written to Console.Out, so output is captured here and restored in finally
        // even when an assertion fails.
        var output = Console.Out;
        var sounds = new StringWriter();
        Console.SetOut(sounds);
        try {
            var bob = new Remote(server.Port, "Bob");
            bob.Send("JoinRoom", RoomCode);
            // Players are listed one per line in the order they joined.
            UntilShown("PlayerList: \"Alice\nBob\"");
            UntilShown("Tip: \"Ready to start\"");
            Assert.Contains("Sound: Player joined", sounds.ToString());
            // A new player starts with icon 1; clicking icon 7 only shows on the player list after
            // it has gone through the server.
            Assert.Contains("PlayerIcon(Clone): <Icon 1>", Screen);
            ClickLine("Icon(Clone): <Icon 7>");
            UntilShown("PlayerIcon(Clone): <Icon 7>");
        } finally {
            Console.SetOut(output);
        }
    }

    [Fact]
    public void RunRoomAsOwner() {
        CreateRoom("Alice", "CreateTake5", "Take5Room");
        // Owner controls: players goes from 2 to 3, cards already at 10 cannot go higher, and
        // Start with Alice alone is refused.
        EngineHost.Click("PlayersUp");
        UntilShown("Players: \"3\"");
        UntilShown("Cards: \"10\"");
        EngineHost.Click("CardsUp");
        UntilShown("Tip: \"Parameter out of range\"");
        EngineHost.Click("Start");
        UntilShown("Tip: \"Waiting for more players\"");
        EngineHost.Click("Leave");
        UntilScene("Lobby");
    }

    [Fact]
    public void PlayTake5() {
        var bob = RoomWithBob("CreateTake5", "Take5Room");
        EngineHost.Click("Start");
        UntilScene("Take5");
        bob.Expect("LoadGame");
        var deal = bob.Expect("DealCards");
        // DealCards carries a count followed by that many card values, which makes up Bob's hand.
        var hand = Enumerable.Range(0, deal.ReadInt()).Select(i => deal.ReadInt()).ToList();
        Assert.Equal(10, hand.Count);
        UntilShown("Countdown: \"Time:");
        // The board is counted by its screen lines ending in "] Row"; four are expected.
        Assert.Equal(4, Screen.Split('\n').Count(l => l.Contains("] Row")));

        // Bob answers every TimeLeft with a row (taken only when it is his to choose) and a card.
        int frame = 0;
        Until(() => {
            foreach (var packet in bob.Receive()) {
                if (packet.Header == "PlayedCards") {
                    packet.ReadInt();
                    // The first int of PlayedCards is skipped and the second is a card value;
                    // removing a value that Bob never held leaves the hand unchanged.
                    hand.Remove(packet.ReadInt());
                } else if (packet.Header == "TimeLeft") {
                    bob.Send("ChooseRow", 0);
                    // Once his hand is empty, Bob sends no card.
                    if (hand.Count > 0) bob.Send("ShowCard", hand[0]);
                }
            }
            string screen = Screen;
            // Alice acts only every 30 frames so that a click is not repeated before the screen
            // has caught up. A pending row choice comes first; otherwise she plays her first card
            // while the countdown and her hand are shown.
            if (++frame % 30 == 0 && screen.Contains("Choose a row to take")) {
                EngineHost.Click("Row0");
            } else if (frame % 30 == 0 && screen.Contains("Countdown: \"Time:") && screen.Contains("\nHand\n")) {
                EngineHost.Click("Hand/Card(Clone)");
            }
            // The loop ends on either outcome of the game, a winner or a tie.
            return screen.Contains(" wins!\"") || screen.Contains("It's a tie!");
        }, "the end of the game");
        Assert.DoesNotContain("Hand", Screen);
        EngineHost.Click("Leave");
        UntilScene("Lobby");
    }

    [Fact]
    public void PlayPoker() {
        var bob = RoomWithBob("CreatePoker", "PokerRoom");
        // EndScore goes from 3 down to 1, so a single decided round ends the game.
        EngineHost.Click("EndScoreDown");
        UntilShown("EndScore: \"2\"");
        EngineHost.Click("EndScoreDown");
        UntilShown("EndScore: \"1\"");
        EngineHost.Click("Start");
        UntilScene("Poker");
        UntilShown("Instruction: \"Make your bid\"");
        Assert.Contains("Name: \"Bob\"", Screen);
        // Alice's bid is read off the screen before clicking, to compare it with what Bob
        // receives.
        string bid = System.Text.RegularExpressions.Regex.Match(Screen, "BidValue: \"(\\d+)\"").Groups[1].Value;
        EngineHost.Click("Bid");
        var accept = bob.Expect("AcceptBid");
        // AcceptBid is expected to carry 1 and then Alice's bid value.
        Assert.Equal(1, accept.ReadInt());
        Assert.Equal(int.Parse(bid), accept.ReadInt());
        UntilShown("Bob considers bid");

        bob.Send("Call");
        UntilShown("Popup: \"Your bid holds!\"");
        UntilShown("Game Over!\nBob lost!");
        Assert.Contains("Score: \"1/1\"", Screen);
        Assert.Contains("Bob called bid. Dice: " + bid, Screen);
        EngineHost.Click("Ok");
        UntilScene("Lobby");
    }

    [Fact]
    public void PokerBidsAcceptsAndCalls() {
        var bob = RoomWithBob("CreatePoker", "PokerRoom");
        EngineHost.Click("Start");
        UntilShown("Make your bid");
        // Bid types the digits on the bid panel and then submits them.
        Bid("111");
        bob.Expect("AcceptBid");
        bob.Send("Accept");
        bob.Expect("Select");
        bob.Send("Throw", 0);
        bob.Expect("MakeBid");
        bob.Send("Bid", 221);
        UntilShown("Bob bid: 221\nAccept bid?");

        EngineHost.Click("Accept");
        UntilShown("Select dice to keep and then roll");
        EngineHost.Click("Die0");
        EngineHost.Click("Roll");
        UntilShown("Make your bid");
        Bid("111");
        // After Bob's 221, a bid of 111 is refused with 222 as the lowest allowed.
        UntilShown("The bid needs to be at least 222");
        Bid("666");
        bob.Expect("AcceptBid");
        bob.Send("Call");
        UntilShown("OkPanel");
        // The dice are random, so either result of the call is accepted.
        Assert.Matches("Popup: \"(Your bluf was called!|Your bid holds!)\"", Screen);

        // Bob, who called, opens the next round with the highest bid: Alice can only call.
        bob.Send("Bid", 666);
        UntilShown("Bob bid: 666\nAccept bid?");
        // No Accept button line is shown, which leaves Call as Alice's only answer to 666.
        Assert.DoesNotMatch("\\] Accept\n", Screen);
        EngineHost.Click("Call");
        UntilShown("Alice called bid.");
        Assert.Matches("Popup: \"(Mistake!|You called the bluf!)\"", Screen);
    }

    /// <summary>
    /// Each digit is a button under BidPanel, clicked in the order given.
    /// </summary>
    static void Bid(string digits) {
        foreach (char digit in digits) EngineHost.Click("BidPanel/" + digit);
        EngineHost.Click("Bid");
    }

    [Fact]
    public void LostConnectionReturnsToLogin() {
        LogIn("Alice");
        StopServer();
        // After the server stops, using the connection from the lobby must bring the client back
        // to Login.
        EngineHost.Click("ListRooms");
        UntilScene("Login");
    }

    [Fact]
    public void LostConnectionInGameReturnsToLogin() {
        RoomWithBob("CreatePoker", "PokerRoom");
        EngineHost.Click("Start");
        UntilShown("Make your bid");
        StopServer();
        // The same return to Login is required when the connection drops during a game.
        EngineHost.Click("Bid");
        UntilScene("Login");
    }
}
