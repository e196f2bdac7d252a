using System.Collections.Generic;

namespace Take5Model {
	public class Card {
		public readonly int value;
		public readonly int points;

		public Card( int pValue ) {
			value = pValue;
			points = 0;
			// Points add up. For example, 55 gives 2 + 5 = 7, 50 gives 3, 11 gives 5, and 100
			// gives 3.
			if ( value % 10 == 5) { points += 2;} // cow heads
			if ( value % 10 == 0 ) { points += 3; }
			// Matches doubled digits 11 through 99. Single digits never match, because value / 10
			// is 0 and value % 10 is not.
			if ( value % 10 == value / 10) { points += 5; }
			if ( points == 0 ) { points++; } // normal card
		}

		public override string ToString() {
			return string.Format("C:{0}({1})", value, points );
		}
	}

	public class Deck {
		List<Card> cards = new List<Card>();
		System.Random rnd = new System.Random();

		public void Init( bool shuffle = true ) {
			cards.Clear();
			for ( int i = 1 ; i <= 104 ; i++ ) {
				cards.Add( new Card(i) );
			}
			if ( shuffle ) {
				Shuffle();
			}
		}

		public void Shuffle() {
			for ( int i = 0 ; i < cards.Count ; i++ ) {
				// Fisher–Yates: each position swaps with a uniformly chosen position at or after
				// it, giving a uniform permutation.
				int rnd_i = rnd.Next(cards.Count - i ) + i; // [i, size) range
				if ( rnd_i != i ) {
					Card tmp = cards[i];
					cards[i] = cards[rnd_i];
					cards[rnd_i] = tmp;
				}
			}
		}

		/// <summary>
		/// Takes from the end of the list and returns null once the deck is empty.
		/// </summary>
		public Card Draw() {
			if ( cards.Count == 0 ) {
				return null;
			}
			Card c = cards[cards.Count - 1];
			cards.RemoveAt(cards.Count - 1);
			return c;
		}
	}

	struct PlayerCard {
		public int playerID;
		public Card card;

		public PlayerCard( int pPlayerID, Card pCard ) {
			playerID = pPlayerID;
			card = pCard;
		}
	}

	public class GameController {
		Board board;
		PlayerScore[] scores;
		public Board GameBoard { get { return board; } }
		public int NumPlayers { get { return scores.Length; } }

		List<PlayerCard> shownCards = new List<PlayerCard>();
		int selectedRow = -1;

		public GameController( int numPlayers ) {
			scores = new PlayerScore[numPlayers];
			for ( int i = 0 ; i < numPlayers ; i++ ) {
				scores[i] = new PlayerScore();
			}
			board = new Board();
		}

		public int GetScore( int playerIndex ) {
			return scores[playerIndex].Points;
		}

		/*
		 * Adds a new empty row to the board.
		 */
		public Row AddRow() {
			Row row = new Row();
			board.AddRow( row );
			return row;
		}

		/// <summary>
		/// Scans from the last row with a strict less-than, so on equal points the lowest index
		/// wins.
		/// </summary>
		public int GetMinPointsRowIndex() {
			int minIndex = 0;
			int minPoints = int.MaxValue;
			for ( int i = board.NumRows - 1 ; i >= 0 ; i-- ) {
				if( board.GetRow(i).Points < minPoints ) {
					minPoints = board.GetRow(i).Points;
					minIndex = i;
				}
			}
			return minIndex;
		}

		/**
		 * Used to tell the controller which cards were picked by which players
		 */
		public void ShowCard( int playerID, Card card ) {
			shownCards.Add( new PlayerCard( playerID, card ) );
		}

		/// <summary>
		/// Call after all ShowCard calls for the round. It also clears any row choice left from the
		/// previous round.
		/// </summary>
		public void SortShownCards() {
			shownCards.Sort( (PlayerCard a, PlayerCard b) => { return a.card.value.CompareTo(b.card.value); } );
			selectedRow = -1;
		}

		public void SelectRow( int pSelectedRow ) {
			selectedRow = pSelectedRow;
		}

		/*
		 * Plays the shown cards in order, until a player needs to select a row.
		 * An int is returned: if it is -1, no player needs to select a row (finished)
		 * If not, the player who needs to select a row is returned.
		 */
		public int PlayCardsUntilRowSelect() {
			// Plays lowest first. A pending selectedRow is used only by the next card that fits no
			// row. When a choice is needed, the card stays queued, so call again after SelectRow.
			while ( shownCards.Count > 0 ) {
				// find card
				var pc = shownCards[0];
				Row row = board.GetRowForCard( pc.card );
				if ( row == null ) {
					if ( selectedRow >= 0 ) {
						row = board.GetRow( selectedRow );
						selectedRow = -1;
					}
					else {
						return pc.playerID;
					}
				}

				shownCards.RemoveAt(0);
				int points = row.AddCard( pc.card );
				scores[pc.playerID].AddPoints(points);

			}
			return -1;
		}

	}

	public class PlayerScore {
		public int Points { get; private set; }

		public void AddPoints( int increment ) {
			Points += increment;
		}

		public void ResetScore() {
			Points = 0;
		}
	}
}
