// Stand-in for the game's server: a Poker (dice) room, whose rules are the project's own Die and
// PokerStateChanger.
using System.Linq;
using NetworkingTools;

namespace GameServer {
    public class PokerRoom : Room {
        const int NumDice = 3;
        static readonly ParameterSpec[] specs = {
            new ParameterSpec("SetNumPlayers", "InvalidNumPlayers", 2, 7),
            new ParameterSpec("SetEndScore", "InvalidEndScore", 1, 9),
            new ParameterSpec("SetDiceSides", "InvalidDiceSides", 2, 9),
        };

        PokerStateChanger state;

        public PokerRoom() { Parameters = new[] { 2, 3, 6 }; }
        public override ParameterSpec[] Specs { get { return specs; } }

        public override void StartGame() {
            int n = Players.Count;
            state = new PokerStateChanger(n, Parameters[1], Parameters[2]);
            for (int i = 0; i < n; i++) {
                Server.Send(Players[i], "ClientID", i);
                Server.Send(Players[i], "StartGame", new object[] { NumDice, n, Parameters[1], Parameters[2] }.Concat(Seats()).ToArray());
            }
            NewRound();
        }

        void NewRound() {
            for (int d = 0; d < NumDice; d++) {
                state.GetDie(d).Roll();
                state.GetDie(d).hidden = true;
            }
            SendDice("DicePublic", false);
            ToAllTimed("MakeBid");
            state.SetState(PokerState.State.Bid);
        }

        void SendDice(string header, bool showAll) {
            for (int i = 0; i < Players.Count && i < state.numPlayers; i++) {
                bool show = showAll || i == state.ActivePlayer;
                Server.Send(Players[i], header, Enumerable.Range(0, NumDice).Select(d => (object)state.GetDie(d).SerializeState(show)).ToArray());
            }
        }

        void ToAllTimed(string header, params object[] values) {
            ToAll(Server.Packet(header, values));
            ToAll(Server.Packet("TimeLeft", TimeLeftMs));
        }

        /// <summary>Three digits, each from 1 to the sides, none higher than the one before it.</summary>
        bool ValidBid(int bid) {
            int hundreds = bid / 100, tens = bid / 10 % 10, units = bid % 10;
            return bid > state.LastBid && bid < 1000 && units >= 1 && hundreds <= state.diceSides
                && hundreds >= tens && tens >= units;
        }

        public override void GamePacket(Player p, SerialPacket packet) {
            var phase = state.Current;
            var expected = packet.Header == "Bid" ? PokerState.State.Bid
                : packet.Header == "Throw" ? PokerState.State.Select
                : packet.Header == "Accept" || packet.Header == "Call" ? PokerState.State.Accept
                : (PokerState.State?)null;
            if (expected == null) return;
            if (phase != expected) {
                Server.Send(p, "WrongState");
                return;
            }
            if (Players.IndexOf(p) != state.ActivePlayer) {
                Server.Send(p, "NotActivePlayer");
                return;
            }
            switch (packet.Header) {
                case "Bid":
                    int bid = packet.ReadInt();
                    if (!ValidBid(bid)) {
                        Server.Send(p, "InvalidBid");
                        return;
                    }
                    state.SetBid(bid);
                    state.SetActivePlayer((state.ActivePlayer + 1) % state.numPlayers);
                    state.SetState(PokerState.State.Accept);
                    ToAllTimed("AcceptBid", state.ActivePlayer, bid);
                    break;
                case "Accept":
                    state.SetState(PokerState.State.Select);
                    SendDice("DicePublic", false);
                    ToAllTimed("Select");
                    break;
                case "Throw":
                    int flags = packet.ReadInt();
                    for (int d = 0; d < NumDice; d++) {
                        var die = state.GetDie(d);
                        if ((flags & (1 << d)) != 0) {
                            die.kept = true;
                        } else {
                            die.Roll();
                            die.hidden = (flags & 128) != 0;
                        }
                    }
                    state.SetState(PokerState.State.Bid);
                    SendDice("DicePublic", false);
                    ToAllTimed("MakeBid");
                    break;
                case "Call":
                    SendDice("DiceReveal", true);
                    bool success = state.GetDiceValue() < state.LastBid;
                    ToAll(Server.Packet(success ? "CallSucces" : "CallFail"));
                    state.IncreaseScore(success ? state.PreviousPlayer : state.ActivePlayer, 1);
                    if (state.IsGameOver()) {
                        state.SetState(PokerState.State.End);
                    } else {
                        state.SetBid(0);
                        NewRound();
                    }
                    break;
            }
        }
    }
}
