using NetworkingTools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Client-side view of one game. It reacts to server messages, updates the model and the dice, and
/// shows only the panels the local player may use.
/// </summary>
public class PokerGameManager : MonoBehaviour {

	public Text			InstructionText;		///< Text field to instruct the current player
	public GameObject	AcceptPanel;			///< Panel containing accept/deline buttons
	public GameObject	AcceptButton;			///< Accept button (should be disabled when there's no further bidding possible)
	public GameObject	SelectPanel;			///< Panell containing dice selection buttons
	public GameObject	BidPanel;				///< Panel to create a new bid
	public GameObject	OkPanel;				///< Button with a simple ok
    public GameObject   PlayerPanel;            ///< Panel which shows the players
    public GameObject   PlayerRowPrefab;        ///< Prefab to represent a player position
    public Logger       Log;                    ///< UI to show gameplay events
    public MessagePopup     popup;              ///< Message box to display player mistakes and successes
    
    public event Action Failure;                ///< Failure event. Triggers Bluff or Mistake sound when Audio script is attached
    public event Action Success;                ///< Success event. Triggers BluffCall sound when Audio script is attached

    public DieVisual[]  diceUI;                 ///< Array of dice to show. They are selected in Unity.

    private PokerStateChanger state = null;     ///< Model of the game
    private string[]    playerNames;            ///< Names of all the players
    private int         myID;                   ///< ID of this player

    private SetPlayerInfo[]     playerUI;       ///< References to each of the player UI rows.
    private PokerClient     client;             ///< Client handling communication with the server
    private Countdown   counter;                ///<	for timers which notify players when they are too slow to make a decision

    // Start is called before the first frame update
    void Start() {
        client = GetComponent<PokerClient>();
        counter = FindObjectOfType<Countdown>();
    }
  

    /**
     * Start a new game. Initialize the model. 
     */
    public void StartGame(int numDice, int numPlayers, int endScore, int diceSides, string[] pPlayerNames, int[] icons) {
        // Each game gets a new model, with every score starting at zero.
        state = new PokerStateChanger(numPlayers, endScore, diceSides);
        playerNames = pPlayerNames;

        playerUI = new SetPlayerInfo[numPlayers];

        for (int n = 0; n < numPlayers; n++) {
            SetPlayerInfo item;
            item = Instantiate(PlayerRowPrefab, PlayerPanel.transform).GetComponent<SetPlayerInfo>();
            // Rows stack 55 units apart, starting 33 below the top. The third row (n = 2) sits at
            // y = -143.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(200, -33 - 55 * n);
            item.SetIcon(icons[n]);
            item.SetName(playerNames[n]);
            item.SetScore(0, endScore, false);
            playerUI[n] = item;
        }
        ShowActivePlayer();
    }

    private void ShowActivePlayer() {
        // Only highlights the new active player. The caller must deselect the previous row first,
        // as StartAcceptState does.
        playerUI[state.ActivePlayer].Select(true);
		if (state.ActivePlayer == myID) {
			// Only the local active player gets the pressure timer.
			counter.Pressure(true);
		}
		else {
			counter.Pressure(false);
		}
		Debug.Log("Showing active player");
    }


	/**
	 * The server tells us which ID is ours. We need to keep it so we can adapt the interface: if we are the active player we need to know.
	 */
    public void SetID(int newID) {
        myID = newID;
    }

    /**
     * Start a new state after someone makes a bid.
     * \param newActivePlayer ID of the new active player
     * \param lastBid bid that was just made. This will always be higher than the previous bid.
     */
    public void StartAcceptState(int newActivePlayer, int lastBid) {
        // If OK was not pressed after a call, StartBidState skipped this round's dice, so they are
        // drawn here without animation.
        if (state.Current == PokerState.State.Wait) {
            ShowDice(false);
        }        
        state.SetState(PokerState.State.Accept);
        state.SetBid(lastBid);
        // ActivePlayer is still the bidder here, so the bid is logged under that player's name
        // before the turn passes.
        string message = playerNames[state.ActivePlayer] + " bid: " + lastBid;
        Log.Log(message);
        playerUI[state.ActivePlayer].Select(false);
        state.SetActivePlayer(newActivePlayer);
        ShowActivePlayer();

        ResetUI(); // hide panels and reset interactability settings

        if (state.ActivePlayer == myID) {
            message += "\nAccept bid?";
            AcceptPanel.SetActive(true);
            // Accepting is only offered when a higher bid still exists; at the maximum, only
            // calling remains.
            AcceptButton.SetActive(!state.IsMaxBid(state.LastBid));
        }
        else {
            message += "\n" + playerNames[state.ActivePlayer] + " considers bid";
        }
        InstructionText.text = message;
    }

    /**
     * Start a new state for bid making
     * \param buttonPress True if the new state is initiated by a button press
     * (which means it was time to move onto the next state already).
     */
    public void StartBidState(bool buttonPress = false) {
        // While the OK panel of a call is showing, the server's MakeBid is ignored. EndWaitState
        // replays the step with buttonPress set.
        if (state.Current == PokerState.State.Wait && !buttonPress) {
			return;
		}
		PlayDiceSound();
        ShowDice(true);
        string rollMessage = (myID == state.ActivePlayer ? "You" : playerNames[state.ActivePlayer]);
        rollMessage += " rolled ";
        for (int i =0; i < state.numDice; i++) {
            rollMessage += state.GetDie(i).ShortValue();
        }
        Log.Log(rollMessage);
        state.SetState(PokerState.State.Bid);
        ResetUI();
        if (state.ActivePlayer == myID) {
            // The bid panel opens only after every die stops animating, so the default bid is
            // based on the final faces.
            StartCoroutine(WaitUntilRollDone());
        }
        else {
			InstructionText.text = playerNames[state.ActivePlayer] + " makes a bid";
		}
    }

    private IEnumerator WaitUntilRollDone() {
        while (true) {
            int count = 0;
            foreach (var die in diceUI) {
                if (die.rollDone) {
                    ++count;
                }
            }
            // The loop only ends when exactly numDice dice report done, so diceUI must hold
            // numDice entries.
            if (count == state.numDice) {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        InstructionText.text = "Make your bid";
        BidPanel.SetActive(true);
        int diceVal = state.GetDiceValue();
        // The default bid is the player's own dice value if it beats the last bid, otherwise the
        // next bid above it. For example, dice 5, 1, 3 give 531, and a last bid of 600 leads to
        // GetNextBid(600).
        if (diceVal > state.LastBid) {
            BidPanel.GetComponent<CreateBid>().SetDefault(diceVal);
        }
        else {
            BidPanel.GetComponent<CreateBid>().SetDefault(state.GetNextBid(state.LastBid));
        }
   }

    /**
     * Start new state when a player has made a call.
     * \param success True if the caller was correct.
     */
    public void StartWaitState(bool success) {
        ShowDice(false);
        state.SetState(PokerState.State.Wait);
        // The active player made the call and the previous player made the bid. On success the
        // bidder receives the point; otherwise the caller does.
        int winner = success ? state.PreviousPlayer : state.ActivePlayer;
        int loser = success ? state.ActivePlayer : state.PreviousPlayer;
        // Receiving the point plays the failure sound, and the game-over text names that player as
        // the loser.
        if (winner == myID) {
            Failure?.Invoke();
            if (state.ActivePlayer == myID) {
                popup.ShowText("Mistake!");
            }
            else {
                popup.ShowText("Your bluf was called!");
            }
        }
        else if (loser == myID) {
            Success?.Invoke();
            if (state.ActivePlayer == myID) {
                popup.ShowText("You called the bluf!");
            }
            else {
                popup.ShowText("Your bid holds!");
            }
        }
        state.IncreaseScore(winner, 1);
        playerUI[winner].SetScore(state.PlayerScore(winner), state.endScore, true);
        string message = playerNames[state.ActivePlayer] + " called bid. Dice: " + state.GetDiceValue() + "\n"
                        + playerNames[winner] + " score: " + state.PlayerScore(winner);
        Log.Log(message);
        InstructionText.text = message;
        // Any score reaching endScore ends the game, and the turn timer is hidden.
        if (state.IsGameOver()) {
            Debug.Log("End Game");
            InstructionText.text = "Game Over!\n" + playerNames[winner] + " lost!";
            state.SetState(PokerState.State.End);
            counter.gameObject.SetActive(false);
        }
        else {
            // Resets the bid so the next round may start at any value.
            state.SetBid(0);
        }
        ResetUI();
        // Every player gets the OK button; pressing it calls EndWaitState.
        OkPanel.SetActive(true);
    }

    /**
     * Start new state when the OK button was pressed in Wait state.
     * Start a new state when a new round should begin, or leave the game if the game is over.
     */ 
    public void EndWaitState() {
        Debug.Log("Wait state ended by button press");
        if (state.Current == PokerState.State.Wait) {
            StartBidState(true);
        }
        else if (state.Current == PokerState.State.End) {
            // Leaving is required before another game can start.
            client.LeaveGame();        // return to lobby
        }
    }

    /**
     * Submit a bid on pressing the bid button. Need to make sure it's sufficiently high
     * (both indicated by last required digit being zero and bigger than last bid)
     * \param bid The bid made.
     */
    public void SubmitBid(int bid) {
        // Only checks that the bid is higher than the last one; the server can still answer
        // InvalidBid.
        if (bid > state.LastBid) {
            Debug.Log("Submitting bid " + bid);
            client.BidRPC(bid);
        }
        else {
            InstructionText.text = "The bid needs to be at least " + (state.LastBid + 1);
        }
    }

    /**
     * Accept or call a bid.
     * \param accept False to call (or challenge) the bid. True to accept it. If the latter the player will be in the selecton state.
     */
    public void Accept(bool accept) {
        Debug.Log("Bid accepted: " + accept);
        client.AcceptRPC(accept);
    }

    /**
     * Start a new state where the player selects which dice to keep (or not).
     */
    public void StartSelectState() {
        state.SetState(PokerState.State.Select);
        ShowDice(false);
        string msg = playerNames[state.ActivePlayer] + " accepts the bid and rolls";
        Log.Log(msg);
        if (state.ActivePlayer == myID) {
            // Only the local active player may pick dice to keep.
            ResetUI(selectable:true);
            SelectPanel.SetActive(true);
            InstructionText.text = "Select dice to keep and then roll";
        }
        else {
            InstructionText.text = msg;
            ResetUI();
        }
    }

    /**
     * Server sends an array of avhievd dice after a throw. This method updates our dice model.
     * \param diceSerialized Array of ints representign the die values (which are never changed by the player).
     */
    public void UpdateDice(int[] diceSerialized) {
        Debug.Log("Updating dice model");
        for (int n = 0; n < state.numDice; n++) {
            state.SetDie(n, diceSerialized[n]);
        }
        // Dice are redrawn at once only while selecting; in other states, the next state change
        // shows them.
        if (state.Current == PokerState.State.Select) {
            ShowDice(false);
        }
    }

    private void ShowDice(bool animate = false) {
        // Reads dice 0 to 2 directly, which relies on there being three dice.
        Debug.Log("ShowDice: " + state.GetDie(0).ShortValue() + "/" + state.GetDie(1).ShortValue() + "/" + state.GetDie(2).ShortValue());
        for (int d = 0; d < state.numDice; d++) {
            diceUI[d].UpdateVisual(state.GetDie(d), animate);
        }
    }

    /// <summary>
    /// Hides every action panel; callers then open the one they need.
    /// </summary>
    private void ResetUI(bool selectable = false) {
        SelectPanel.SetActive(false);
        AcceptPanel.SetActive(false);
        BidPanel.SetActive(false);
        OkPanel.SetActive(false);
        for (int d = 0; d < state.numDice; d++) {
            diceUI[d].selectable = selectable;
        }
    }

    /// <summary>
    /// The roll sound depends on the dice that were rolled, not kept. A single hidden rolled die
    /// makes the roll sound closed.
    /// </summary>
    private void PlayDiceSound() {
        bool open = true;
        int num = 0;
        for (int d = 0; d < state.numDice; d++) {
            if (!state.IsKept(d)) {
                ++num;
                if (state.IsHidden(d)) {
                    open = false;
                }
            }
        }
        Debug.Log("Roll open: " + open + " num dice: " + num);
        GetComponent<PokerAudio>().RollDice(open, num);
    }
}
