using UnityEngine;

public class RollDice : MonoBehaviour {
    public DieVisual[]   dice;         ///< Dice objects. Needed to see which have been selected for roll
    
    private PokerClient     client;     ///< Client for network communication

    void Start() {
        client = FindObjectOfType<PokerClient>();
    }

    /**
     * Create a message containing the flags for rolling and send it over.
     */
    public void Roll(bool hidden) {
        // Bit n selects die n and 128 requests a hidden roll. A hidden roll with dice 0 and 2
        // selected sends 128 | 1 | 4 = 133.
        int flags = 0;
        if (hidden) {
            flags = 128;
        }
        // The order of dice must match the server's die indices. Only indices 0 to 6 stay clear of
        // the hidden bit.
        for (int n = 0; n < dice.Length; n++) {
            if (dice[n].selected) {
                flags |= (1 << n);
            }
        }
        Debug.Log("Roll with flags " + flags);
        client.RollDiceRPC(flags);
    }
}
