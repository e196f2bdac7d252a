using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a die which contains a value and knowledge of the number of sides.
/// </summary>
public class Die : IComparable {
    public readonly int sides;  // number of sides to die -- slicnce we need to be able to sort dice
    public int value;
    public bool kept;
    public bool hidden;

    public Die(int pSides, int pValue = 1, bool pKept = false, bool pHidden = false) {
        sides = pSides;
        value = pValue;
        kept = pKept;
        hidden = pHidden;
    }

    public int Roll() {
        // Next(sides) returns 0..sides-1, so the value is 1..sides. A rolled die is no longer
        // kept.
        value = (1 + rnd.Next(sides));
        kept = false;
        return value;
    }

    /// <summary>
    /// Creates an int with the die value in 6 lowest hit, it's state of keeping in one more significant bit all other bits empty.
    /// </summary>
    public int SerializeState(bool showAll) {
        // Value in bits 0 to 5, kept adds 64, hidden adds 128. A hidden die's value is sent as 0
        // unless showAll is set. A kept hidden 4 becomes 192, or 196 with showAll. Values must
        // stay below 64.
        return (showAll || !hidden ? value : 0) + (kept ? 64 : 0) + (hidden ? 128 : 0);
    }

    /// <summary>
    /// restores the die state from a serialized state.
    /// </summary>
    /// <param name="pValue"></param>
    public void DeserializeState(int pValue) {
        kept = (pValue & 64) > 0;
        hidden = (pValue & 128) > 0;
        // A hidden die whose value was withheld reads back as 0.
        value = pValue & 63;
    }

    private int SortValue() {
        // Lower sorts first: hidden dice, then kept, then higher value. The three parts stay in
        // separate ranges. With six sides, a hidden kept 6 scores 0 and a shown rolled 1 scores 5
        // + 6 + 12 = 23.
        return (sides - value) + (kept ? 0 : sides) + (hidden ? 0 : 2 * sides);
    }
    public int CompareTo(object other) {
        if (other is Die) {
            return SortValue().CompareTo((other as Die).SortValue());
        }
        // Anything that is not a Die compares as equal.
        return 0;
    }

    public string ShortValue() {
        string msg;

        // 0 means the value is unknown to this player.
        if (value == 0) {
            msg = "?";
        }
        else {
            msg = value.ToString();
        }
        if (kept) {
            msg += "(k)";
        } else {
            msg += "(r)";
        }
        return msg;
    }

    public override string ToString() {
        return "Die value: " + value + " kept: " + kept + " hidden: " + hidden;
    }

	/// <summary>
	/// One shared generator for all dice.
	/// </summary>
	public static System.Random rnd = new System.Random();

}

/// <summary>
/// Representation of the game as seen from each player's perspective.
/// </summary>
class PokerState {
    public readonly int numPlayers;     // Total number of players.
    /// <summary>
    /// The constructor overrides these defaults, and numDice is always 3.
    /// </summary>
    public readonly int numDice = 3;    // Number of dice is fixed.
    public readonly int diceSides = 6;  // Number of sides in a die
    public readonly int endScore = 5;   // Score at which the game is won.

    public enum State { Start, Bid, Accept, Wait, Select, End };
    public State Current { get; protected set; }        // Current game state.
    public int ActivePlayer { get; protected set; }     // ID of the active player.
    public int LastBid { get; protected set; }          // Last bid which was made.
    public int PreviousPlayer {         // Player who made the last bid.
		// The seat before the active one, wrapping around. With four players, the previous player
		// of 0 is 3.
		get { return (ActivePlayer + numPlayers - 1) % numPlayers; }
	}

    protected List<Die> dice;                           // Numbers of dice on the table.
    protected int[] playerScores;                       // Scores of each player
    private List<int> values;                           // List of dice values for bidding purposes

    public PokerState(int pNumPlayers, int pEndScore, int pDiceSides) {
        numPlayers = pNumPlayers;
        numDice = 3;
        diceSides = pDiceSides;
        endScore = pEndScore;
        Initialize();
    }

    public bool IsGameOver() {
        for (int n = 0; n < numPlayers; n++) {
            if (playerScores[n] >= endScore) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Return value of specified die
    /// </summary>
    public int GetDieValue(int index) {
        if (index >= 0 && index < numDice) {
            return dice[index].value;
        }
        // -1 for an index outside the dice.
        return -1;
    }

    /// <summary>
    /// Sorted ascending with the smallest die in the units place, so dice 5, 1, 3 give 1 + 30 + 500
    /// = 531. Each value must be below 10. The values list is shared scratch space with GetNextBid.
    /// </summary>
    public int GetDiceValue() {
		if ((values == null) || (values.Count != numDice)) {
			values = new List<int>();
            for (int n = 0; n < numDice; n++) {
                values.Add(dice[n].value);
            }
        } else {
            for (int n = 0; n < numDice; n++) {
                values[n] = dice[n].value;
            }
        }
        values.Sort();
		int power = 1;
        int diceValue = 0;
        for (int n = 0; n < numDice; n++) {
            diceValue += values[n] * power;
            power *= 10;
        }
        return diceValue;
    }

    /// <summary>
    /// Maximal when every digit is at least diceSides, for example 666 with three six-sided dice.
    /// </summary>
    public bool IsMaxBid(int bid) {
        int power = 1;
        for (int n = 0; n < numDice; n++) {
            if (((bid / power) % 10) < diceSides) {
                return false;
            }
            power *= 10;
        }
        return true;
    }

    /// <summary>
    /// Smallest bid above the given one whose digits do not increase from hundreds to units. A
    /// units digit that has caught up with the next digit resets to 1 and carries upward. For
    /// example, 531 becomes 532, 533 becomes 541, and 555 becomes 611.
    /// </summary>
    public int GetNextBid(int bid) {
        // Only the size of the list matters here; the loop below overwrites every entry.
        if ((values == null) || (values.Count != numDice)) {
            values = new List<int>();
            for (int n = 0; n < numDice; n++) {
                values.Add(1);
            }
        }
        int power = 1;
        for (int n = 0; n < numDice; n++) {
            values[n] = (bid / power) % 10;
            power *= 10;
        }
        for (int n = 0; n < numDice; n++) {
            if ((n < numDice - 1) && (values[n] >= values[n + 1])) {
                values[n] = 1;
            }
            else {
                values[n] ++;
                break;
            }
        }
        int nextValue = 0;
        power = 1;
        for (int n = 0; n < numDice; n++) {
            nextValue += values[n] * power;
            power *= 10;
        }
        return nextValue;
    }

    public Die GetDie(int index) {
        if (index >= 0 && index < numDice) {
            return dice[index];
        }
        // null for an index outside the dice.
        return null;
    }

    public bool IsHidden(int index) {
        return (index >= 0) && (index < numDice) && dice[index].hidden;
    }

    public bool IsKept(int index) {
        return (index >= 0) && (index < numDice) && dice[index].kept;
    }

    public int PlayerScore(int index) {
        if (index >= 0 && index < numPlayers) {
            return playerScores[index];
        }
        // 0 for an index outside the players.
        return 0;
    }

    /// <summary>
    /// Populates dice array, makes the first player active and resets scores.
    /// </summary>
    private void Initialize() {
        // Player 0 starts, with no bid, every die showing 1, and all scores at zero.
        ActivePlayer = 0;
        LastBid = 0;
        dice = new List<Die>();
        for (int n = 0; n < numDice; n++) {
            dice.Add(new Die(diceSides, 1, false, false));
        }
        playerScores = new int[numPlayers];
        Current = State.Start;
    }
}
