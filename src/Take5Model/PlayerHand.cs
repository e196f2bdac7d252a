/*
 * Keeps a player's cards in a list, where they are looked up and removed by value, and removing a
 * value that is not held changes nothing.
 */
using System.Collections.Generic;

namespace Take5Model {
	public class PlayerHand {
		List<Card> cards = new List<Card>();

		public int NumCards { get { return cards.Count; } }

		public void GiveCard( Card card ) {
			cards.Add( card );
		}

		public bool HasCardValue( int value ) {
			return CardIndex( value ) >= 0;
		}

		public void RemoveCardByValue( int value ) {
			int index = CardIndex( value );
			if ( index >= 0 ) {
				cards.RemoveAt( index );
			}
		}

		public void SortCards() {
			cards.Sort( (Card a, Card b) => { return a.value.CompareTo(b.value); } );
		}

		/*
		 * Place of the card in the hand, or -1 when it is not held.
		 */
		public int CardIndex( int value ) {
			// FindIndex returns the first match, so when values repeat only the earliest card is
			// found.
			return cards.FindIndex( c => c.value == value );
		}
	}
}
