using System.Collections.Generic;

namespace Take5Model {
	public class Board {
		List<Row> rows = new List<Row>();

		public int NumRows { get { return rows.Count; } }

		public void AddRow( Row row ) {
			rows.Add( row );
		}

		public Row GetRow( int index ) {
			if ( index >= 0 && index < rows.Count ) {
				return rows[index];
			}
			return null;
		}

		/*
		 * The row whose last card is the highest below the card, or null when every row ends higher.
		 */
		public Row GetRowForCard( Card card ) {
			Row best = null;
			foreach ( var row in rows ) {
				if ( row.LastValue < card.value && ( best == null || row.LastValue > best.LastValue ) ) {
					best = row;
				}
			}
			return best;
		}

		public void SortRows() {
			rows.Sort( (Row a, Row b) => { return a.LastValue.CompareTo(b.LastValue); } );
		}
	}
}
