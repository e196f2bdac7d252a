/*
 * Drives the client side of a Take 5 table as a state machine stepped from Unity's Update. The
 * Take5Client component calls the public setters SetNumPlayers, AddRow, SetLocalPlayerID and
 * DealCards, and each one sets a bit in initializationState; once all four bits are set,
 * WaitForStart moves to ChooseCard. PlayedCards receives the round's cards, and PlayCards places
 * them in ascending order, one every playCardTimeSec, onto the row the board picks. When no row
 * fits, SelectRow waits for AnyPlayerSelectsRow to supply one. When the queue is empty, the next
 * round starts, or GameEnd names the lowest score. localTest stands in for the server with
 * keyboard and random input.
 */
using System;
using NetworkingTools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Take5Model;

public class Take5GameManager : MonoBehaviour {
	
	/// <summary>
	/// Delay before the first card of a round and between each placed card.
	/// </summary>
	[SerializeField] float playCardTimeSec = 1f;

	enum State { WaitForStart, ChooseCard, PlayCards, SelectRow, GameEnd }
	State current;
	/// <summary>
	/// Row chosen for the current card, set by AnyPlayerSelectsRow; -1 means none yet, and
	/// StartPlayCards resets it.
	/// </summary>
	int selectedRow = -1;

	public int NumPlayers;
	/// <summary>
	/// SetNumPlayers reads this when it runs to decide which slot gets LocalPlayerInfo, so the
	/// layout follows the index set at that moment.
	/// </summary>
	[SerializeField] int LocalPlayerIndex;
	[SerializeField] PlayerInfo PlayerInfoPrefab;
	[SerializeField] CardUI CardPrefab;
	[SerializeField] BoardManager board;
	[SerializeField] PlayerHandManager hand;
	[SerializeField] PlayerInfo LocalPlayerInfo;
	[SerializeField] GameObject SelectRowUI;
	[SerializeField] Text WinnerText;
	[SerializeField] public IconSet icons;
	public bool localTest;

	List<PlayerInfo> playerInfo;

	/// <summary>
	/// Queue of this round's cards, sorted ascending in StartPlayCards; playedBy maps each CardUI
	/// instance to its player index for scoring.
	/// </summary>
	List<CardUI> playedCardUIs;
	Dictionary<CardUI, int> playedBy;
	int localPlayerSelectedCardValue;
	int localPlayerSelectedRow;
	float nextPlayTime;
	/// <summary>
	/// Bit flags 1, 2, 4 and 8 from the four setup calls; WaitForStart waits for the sum 15.
	/// </summary>
	int initializationState;
	Take5Client network;
	Countdown counter;
	AudioFeedback audioPlayer;

	public void SetNumPlayers( int numPlayers ) {
		NumPlayers = numPlayers;
		playerInfo = new List<PlayerInfo>();
		for ( int i = 0 ; i < NumPlayers ; i++ ) {
			if ( i == LocalPlayerIndex ) {
				playerInfo.Add( LocalPlayerInfo );
				LocalPlayerInfo.SetName("Local player");
			}
			else {
				// Skips the local player's slot: with LocalPlayerIndex 1, players 0, 2 and 3 get
				// pos 0, 1 and 2, x positions 0, 3 and 6, and the names Player 1 to 3.
				int pos = i > LocalPlayerIndex ? i - 1 : i;
				var obj = Instantiate( PlayerInfoPrefab, transform );
				obj.transform.localPosition = new Vector3( pos * 3, 0f, 0f );
				obj.SetName( "Player " + ( pos + 1 ) );
				playerInfo.Add( obj );
			}
		}
		initializationState |= 1;
	}

	public void SetPlayerName( int index, string name ) {
		playerInfo[index].SetName( name );
	}

	public void SetPlayerIcon( int index, int icon ) {
		// Clamps the icon into range, for example 7 with five icons becomes 4.
		if ( icon < 0 ) icon = 0;
		if ( icon >= icons.icons.Length ) {
			Debug.Log("GameManager warning: there are less than " + icon + " icons in my icon set!");
			icon = icons.icons.Length - 1;
		}
		playerInfo[index].SetIcon(icons.icons[icon]);
	}

	public void AddRow( int cardValue ) {
		// Each row starts with one card, and the rows are then re-sorted and redrawn.
		board.AddRow().AddCard( CreateCardWithValue(cardValue), transform, 0 );
		board.SortAndDisplayRows();

		initializationState |= 2;
	}

	public void SetLocalPlayerID( int ID ) {
		LocalPlayerIndex = ID;

		initializationState |= 4;
	}

	public void DealCards( List<int> cardValues ) {
		foreach ( var c in cardValues ) {
			hand.AddCard( CreateCardWithValue( c ) );
		}
		initializationState |= 8;
	}

	public void AnyPlayerChoosesCard( int playerID ) {
		// Other players show a face-down card (-1); for the local player the card is already
		// selected, so only the countdown pressure is lifted.
		if ( playerID != LocalPlayerIndex ) {
			playerInfo[playerID].CreateCard( -1 );
			audioPlayer.PlayCardSound();
			
		}
		else {
			counter.Pressure( false );
		}
	}

	public void AnyPlayerSelectsRow( int rowNumber ) {
		selectedRow = rowNumber;
	}

	public void PlayedCards( List<int> cardValuesForPlayers ) {
		// Accepted only during ChooseCard, with one value per player indexed by player.
		if ( current != State.ChooseCard ) {
			throw new Exception("Received PlayedCards packet while in state " + current);
		}
		if ( NumPlayers != cardValuesForPlayers.Count ) {
			throw new Exception("PlayedCards: number does not match number of players");
		}
		playedCardUIs = new List<CardUI>();
		playedBy = new Dictionary<CardUI, int>();
		for ( int i = 0 ; i < NumPlayers ; i++ ) {
			CardUI card = null;
			if ( i == LocalPlayerIndex ) {
				// The local card moves from the hand to the play point over 0.5 s; if the hand
				// yields null, ShowCard below is used as for other players.
				card = hand.RemoveCard( cardValuesForPlayers[i] );
				card.transform.parent = LocalPlayerInfo.PlayPoint;
				card.GetComponent<MoveTo>().MoveToPositionRotation( Vector3.zero, Quaternion.identity, 0.5f );
			}
			if ( card == null ) {
				card = playerInfo[i].ShowCard( cardValuesForPlayers[i] );
			}
			playedCardUIs.Add( card );
			// Keyed by CardUI instance, so the owner survives the later sort.
			playedBy[card] = i;
		}
		SetState( State.PlayCards );
	}

	void Start() {
		network = GetComponent<Take5Client>();
		counter = FindObjectOfType<Countdown>();
		audioPlayer = GetComponent<AudioFeedback>();
		hand.OnCardSelect += PlayerSelectsCard;
		board.OnRowSelect += LocalPlayerSelectsRow;
		SetState( State.WaitForStart );

		// Builds a game without a server: four rows with values from 1 to 104 (Range's int maximum
		// is exclusive), random icons, then straight to ChooseCard.
		if ( localTest ) {
			for ( int i = 0 ; i < 4 ; i++ ) {
				AddRow( UnityEngine.Random.Range( 1, 105 ) );
			}
			SetNumPlayers( NumPlayers );
			for ( int i = 0 ; i < NumPlayers ; i++ ) {
				SetPlayerIcon( i, UnityEngine.Random.Range( 0, icons.icons.Length ) );
			}
			SetLocalPlayerID( LocalPlayerIndex );
			SetState( State.ChooseCard );
		}
	}

	public void PlayerSelectsCard( CardUI card ) {
		// Only the value goes to the server; the local copy is used by localTest's F10 round.
		network.SendSelectCard(card.Value);
		Debug.Log( "Player selected card: " + card.card );
		localPlayerSelectedCardValue = card.Value;
	}

	/* called from the BoardManager script */
	public void LocalPlayerSelectsRow( int index ) {
		network.SendSelectRow(index);
		Debug.Log( "Player selected row: " + index );
		localPlayerSelectedRow = index;
	}

	CardUI CreateRandomCard() {
		CardUI card = Instantiate<CardUI>(CardPrefab).GetComponent<CardUI>();
		card.InitializeCard( UnityEngine.Random.Range( 1, 104 ) );
		return card;
	}

	CardUI CreateCardWithValue( int value ) {
		CardUI card = Instantiate<CardUI>(CardPrefab).GetComponent<CardUI>();
		card.InitializeCard( value );
		return card;
	}

	/// <summary>
	/// Entering a state runs its Start method once, and Update then runs its per-frame step.
	/// </summary>
	void SetState( State newState ) {
		current = newState;
		switch ( current ) {
		case State.WaitForStart : StartWait();break;
		case State.ChooseCard : StartChooseCard();break;
		case State.PlayCards : StartPlayCards();break;
		case State.SelectRow : StartSelectRow();break;
		case State.GameEnd : StartGameEnd();break;
		}
		Debug.Log("New state: " + current);
	}

	void StartWait() {
		counter.Show(false);
		SelectRowUI.SetActive( false );
		hand.CanSelect = false;
		board.CanSelectRow = false;
	}

	void StartChooseCard() {
		counter.Show( true );
		counter.Pressure(true);
		SelectRowUI.SetActive( false );
		hand.CanSelect = true;
		board.CanSelectRow = false;
		localPlayerSelectedCardValue = -1;
	}

	void StartPlayCards() {
		counter.Show(false);
		SelectRowUI.SetActive( false );
		// The first card is placed only after one interval.
		nextPlayTime = Time.time + playCardTimeSec;
		board.CanSelectRow = false;
		selectedRow = -1;
		if ( playedCardUIs == null || playedCardUIs.Count == 0 ) {
			throw new Exception("GameManager: starting play cards state, but playedCardUIs is empty");
		}
		hand.CanSelect = false;
		// Ascending order puts the lowest card first, which PlayCards and StartSelectRow both take
		// from index 0.
		playedCardUIs.Sort( (CardUI a, CardUI b) => { return a.Value.CompareTo(b.Value); } );
	}

	void StartSelectRow() {
		counter.Show( true );
		hand.CanSelect = false;
		localPlayerSelectedRow = -1;
		if ( playedCardUIs == null || playedCardUIs.Count == 0 ) {
			throw new Exception("GameManager: starting play cards state, but playedCardUIs is empty");
		}
		// Only the owner of the lowest remaining card picks a row; everyone else waits.
		if ( playedBy[playedCardUIs[0]] == LocalPlayerIndex ) {
			SelectRowUI.SetActive( true );
			board.CanSelectRow = true;
			audioPlayer.PlayRowSelect();
			Debug.Log("LOCAL PLAYER: PLEASE SELECT A ROW");
			counter.Pressure( true );
		}
		else {
			SelectRowUI.SetActive( false );
			board.CanSelectRow = false;
			counter.Pressure( false );
		}
	}

	void StartGameEnd() {
		counter.Show(false);
		SelectRowUI.SetActive( false );
		hand.CanSelect = false;
		board.CanSelectRow = false;
		// Lowest score wins, and tie counts the players sharing it: scores 5, 3, 3 give low 3 and
		// tie 2, so it's a tie.
		int low = int.MaxValue;
		int tie = 0;
		int lowPlayer = 0;
		for ( int i = 0 ; i < NumPlayers ; i++ ) {
			int value = playerInfo[i].GetScore();
			if ( value < low ) {
				lowPlayer = i;
				low = value;
				tie = 1;
			}
			else if ( value == low ) {
				tie++;
			}
		}

		if (tie>1) {
			WinnerText.text = "It's a tie!";
		} else {
			WinnerText.text = playerInfo[lowPlayer].PlayerName + " wins!";
		}

		WinnerText.gameObject.SetActive(true);
	}

    /// <summary>
    /// Test input: number keys make other players choose, and F10 resolves the round like
    /// PlayedCards but with random values for other players and no checks.
    /// </summary>
    void ChooseCard() {
		if ( localTest ) {
			for ( int i = 0 ; i < NumPlayers ; i++ ) {
				if ( i != LocalPlayerIndex ) {
					if ( Input.GetKeyDown( i.ToString() ) ) {
						AnyPlayerChoosesCard( i );
					}
				}
			}
		
			if ( Input.GetKeyDown( KeyCode.F10 ) ) {
				playedCardUIs = new List<CardUI>();
				playedBy = new Dictionary<CardUI, int>();
				for ( int i = 0 ; i < NumPlayers ; i++ ) {
					CardUI card = null;
					if ( i == LocalPlayerIndex && localPlayerSelectedCardValue >= 0 ) {
						card = hand.RemoveCard( localPlayerSelectedCardValue );
						card.transform.parent = LocalPlayerInfo.PlayPoint;
						card.GetComponent<MoveTo>().MoveToPositionRotation( Vector3.zero, Quaternion.identity, 0.5f );
					}
					if ( card == null ) {
						card = playerInfo[i].ShowCard( UnityEngine.Random.Range( 1, 104 ) );
					}
					playedCardUIs.Add( card );
					playedBy[card] = i;
				}
				SetState( State.PlayCards );
			}
		}
	}

	void PlayCards() {
		// Places at most one card per interval.
		if ( Time.time > nextPlayTime ) {
			if ( playedCardUIs.Count == 0 ) {
				if ( hand.NumCards > 0 ) {
					SetState( State.ChooseCard );
				}
				else {
					SetState( State.GameEnd );
				}
			}
			else {
				// playedCardUIs is sorted, first one is next card to play
				CardUI c = playedCardUIs[0];
				// Null when the card fits no row.
				RowManager row = board.GetRowForCard( c.card );
				if ( row != null ) {
					MoveNextCardToRow(row);
				}
				else {
					// Need the player to select the row
					SetState( State.SelectRow );
				}
			}
		}
	}

	void MoveNextCardToRow( RowManager rowMan ) {
		CardUI c = playedCardUIs[0];
		int p = playedBy[c];
		playedCardUIs.RemoveAt(0); // remove first element.

		Debug.Log("Playing card " + c.Value + " played by player " + p + " to row " + rowMan.name );
		// Read before AddCard: when the card is below the row's current last value, the row's
		// place among rows can change, so the rows are re-sorted afterwards.
		bool row_is_sorted = rowMan.row.LastValue > c.Value;
		// A positive result is added to the player's score, with a sound for the local player.
		int row_points = rowMan.AddCard( c, playerInfo[p].DiscardPile, playerInfo[p].GetScore() );
		if ( row_points > 0 ) {
			Debug.Log("Player " + p + " collected " + row_points + " points" );
			playerInfo[p].AddScore( row_points );
			if ( p == LocalPlayerIndex ) {
				GetComponent<AudioFeedback>().PlayKnor();
			}
		}
		if ( row_is_sorted ) {
			board.SortAndDisplayRows();
		}
		nextPlayTime = Time.time + playCardTimeSec; // Delay before next card is played
		// When called from SelectRow this returns to PlayCards; from PlayCards it skips SetState
		// so StartPlayCards doesn't re-sort or reset selectedRow again.
		if (current!=State.PlayCards) {
			SetState( State.PlayCards );
		}
	}

	void SelectRow() {
		int playerID = playedBy[playedCardUIs[0]];
		if ( localTest ) {
			if ( playerID == LocalPlayerIndex ) {
				// A local choice is passed on only when it is a valid row index.
				if ( localPlayerSelectedRow >= 0 && localPlayerSelectedRow < board.NumRows ) {
					AnyPlayerSelectsRow( localPlayerSelectedRow );
				}
			}
			else {
				AnyPlayerSelectsRow( UnityEngine.Random.Range( 0, board.NumRows ) );
			}
		}
		// Stays in this state frame after frame until a row arrives.
		if ( selectedRow >= 0 ) {
			RowManager row = board.GetRowByIndex( selectedRow );
			MoveNextCardToRow( row );
		}
	}

	void WaitForStart() {
		if (Input.GetKeyDown(KeyCode.F12)) {
			Debug.Log( "Waiting for start. Init state: " + initializationState );
		}
		// All four setup bits are set.
		if (initializationState == (1 + 2 + 4 + 8)) {
			audioPlayer.PlayShuffle();
			SetState( State.ChooseCard );
		}
	}

	void Update() {
		// GameEnd has no per-frame step.
		switch ( current ) {
		case State.WaitForStart: WaitForStart();break;
		case State.ChooseCard: ChooseCard();break;
		case State.PlayCards: PlayCards();break;
		case State.SelectRow: SelectRow();break;
		}
	}
}
