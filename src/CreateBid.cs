/*
 * Builds a bid one typed digit at a time and hands it to the scene's PokerGameManager once numDice
 * digits have been entered.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * Script to handle bid creation in the Poker game
 */
public class CreateBid : MonoBehaviour {
    public Text     valueDisplay;
    public int      numDice;

    private int     digitIndex;
    private int     currentValue;
    private PokerGameManager     manager;

    public void SetDigit(int digit) {
        if (digitIndex == 0) {
            currentValue = 0;
        }
        // Digits append on the right: with numDice 3, typing 2, 5, 1 shows 2, 25, 251.
        currentValue *= 10;
        currentValue += digit;
        valueDisplay.text = currentValue.ToString();

        // Wraps to zero after numDice digits, so the next digit starts a fresh number and
        // SubmitBid sends only complete bids.
        digitIndex = (digitIndex + 1) % numDice;
    }

    public void SubmitBid() {
        if (digitIndex == 0) {
            manager.SubmitBid(currentValue);
        }
    }

    public void SetDefault(int bid) {
        currentValue = bid;
        digitIndex = 0;
        valueDisplay.text = currentValue.ToString();
    }

    // Start is called before the first frame update
    void Start() {
        manager = FindObjectOfType<PokerGameManager>();
    }
}
