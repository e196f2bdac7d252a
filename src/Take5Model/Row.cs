using System.Collections.Generic;

namespace Take5Model {
	public class Row {
		const int MaxCards = 5;
		List<Card> cards = new List<Card>();

		public int Points {
			get {
				int points = 0;
				foreach ( var c in cards ) {
					points += c.points;
				}
				return points;
			}
		}

		// 0 while the row is empty
		public int LastValue { get { return cards.Count == 0 ? 0 : cards[cards.Count - 1].value; } }

		/*
		 * Adds the card and returns the points taken: a card lower than the last one, or a sixth
		 * card, takes the row and starts it anew alone. Otherwise 0.
		 */
		public int AddCard( Card card ) {
			int points = 0;
			if ( cards.Count > 0 && ( card.value < LastValue || cards.Count >= MaxCards ) ) {
				points = Points;
				cards.Clear();
			}
			cards.Add( card );
			return points;
		}
	}
}
