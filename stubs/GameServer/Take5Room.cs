// Stand-in for the game's server: a Take 5 room, whose rules are the project's own
// Take5Model.Deck and Take5Model.GameController.
using System.Collections.Generic;
using System.Linq;
using NetworkingTools;
using Take5Model;

namespace GameServer {
    public class Take5Room : Room {
        static readonly ParameterSpec[] specs = {
            new ParameterSpec("SetNumPlayers", "InvalidNumPlayers", 2, 7),
            new ParameterSpec("SetNumCards", "InvalidNumCards", 1, 10),
        };

        GameController game;
        List<int>[] hands;
        int[] chosen;
        int choosingRow = -1;

        public Take5Room() { Parameters = new[] { 2, 10 }; }
        public override ParameterSpec[] Specs { get { return specs; } }

        public override void StartGame() {
            var deck = new Deck();
            deck.Init();
            int n = Players.Count;
            game = new GameController(n);
            var firstCards = Enumerable.Range(0, 4).Select(i => deck.Draw()).ToList();
            foreach (var card in firstCards) game.AddRow().AddCard(card);
            game.GameBoard.SortRows();
            hands = new List<int>[n];
            for (int i = 0; i < n; i++) {
                hands[i] = Enumerable.Range(0, Parameters[1]).Select(k => deck.Draw().value).ToList();
                var p = Players[i];
                Server.Send(p, "ClientID", i);
                Server.Send(p, "StartGame", new object[] { n }.Concat(Seats()).ToArray());
                foreach (var card in firstCards) Server.Send(p, "NewRow", card.value);
                Server.Send(p, "DealCards", Counted(hands[i].Cast<object>()).ToArray());
                Server.Send(p, "TimeLeft", TimeLeftMs);
            }
            chosen = Enumerable.Repeat(-1, n).ToArray();
        }

        public override void GamePacket(Player p, SerialPacket packet) {
            int i = Players.IndexOf(p);
            if (packet.Header == "ShowCard") {
                int value = packet.ReadInt();
                if (choosingRow >= 0 || !hands[i].Contains(value) || chosen.Length != Players.Count) return;
                if (chosen[i] < 0) ToAll(Server.Packet("CardSelected", i));
                chosen[i] = value;
                if (chosen.All(v => v >= 0)) PlayRound();
            } else if (packet.Header == "ChooseRow" && i == choosingRow) {
                int row = packet.ReadInt();
                if (row < 0 || row >= game.GameBoard.NumRows) return;
                choosingRow = -1;
                ToAll(Server.Packet("RowSelected", row));
                game.SelectRow(row);
                PlayOn();
            }
        }

        void PlayRound() {
            ToAll(Server.Packet("PlayedCards", chosen.Cast<object>().ToArray()));
            for (int i = 0; i < chosen.Length; i++) {
                hands[i].Remove(chosen[i]);
                game.ShowCard(i, new Card(chosen[i]));
                chosen[i] = -1;
            }
            game.SortShownCards();
            PlayOn();
        }

        void PlayOn() {
            choosingRow = game.PlayCardsUntilRowSelect();
            game.GameBoard.SortRows();
            if (choosingRow >= 0 || hands[0].Count > 0) {
                ToAll(Server.Packet("TimeLeft", TimeLeftMs));
            }
        }
    }
}
