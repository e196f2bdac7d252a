using UnityEngine;

internal class PokerStateChanger : PokerState
{

    public PokerStateChanger(int pNumPlayers, int pEndScore, int pDiceSides) : base(pNumPlayers, pEndScore, pDiceSides)
    {
    }

    // Simple mutators that assume the model is valid
    public void SetBid(int newBid)
    {
        LastBid = newBid;
    }

    public void SetActivePlayer(int playerIndex)
    {
        ActivePlayer = playerIndex;
    }

    public void SetScore(int playerIndex, int score)
    {
        playerScores[playerIndex] = score;
    }

    public void IncreaseScore(int playerIndex, int add)
    {
        // No cap or winner check here; the total may pass the end score.
        playerScores[playerIndex] += add;
    }

    public void SetState(State newState)
    {
        Current = newState;
    }

    // Deserializes a single die from a provided state int (uses Dice implementation)
    public void SetDie(int index, int encodedState)
    {
        // Out-of-range indices, negatives included, are silently ignored, leaving every die
        // unchanged rather than throwing.
        if (index >= 0 && index < numDice)
        {
            dice[index].DeserializeState(encodedState);
        }
    }
}
