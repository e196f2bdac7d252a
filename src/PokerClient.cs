using NetworkingTools;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;


/**
 * PokerClient
 * 
 * Handles all network communications for the Poker Game
 * Each player should have instance of this client for the duration of the game
 * 
 * Derived from the NetworkClient, meaning that it picks up the connection
 * that was kept alive from the previous scenes.
 */
public class PokerClient : NetworkClient {

    public string       LoginScene;				///< name of the scene containing the login interface
    public string       LobbyScene;                 ///< name of the scene containing the lobby interface
    public string       RoomScene;                  ///< name of the scene containing the room manager (list of ongoing games)
    public bool         localTest;					///< if true we are testing locally and we should immediately connect to the server
   
    private PokerGameManager manager;               ///< within a room, this object handles communication with the pokermanager
    private Countdown   counter;                    ///< countdown for each player

    private int         numDice;                    ///< number of dice in use


    /// <summary>
    /// Without localTest, the client needs a connected static connection left by earlier scenes.
    /// </summary>
    void Start() {
        manager = GetComponent<PokerGameManager>();  
		counter = FindObjectOfType<Countdown>();

		// Opens its own connection to a fixed local address and port instead of using the one from
		// the login scene.
		if (localTest) {	// for local testing, we need to start our very own connection.
			connection = new TcpNetworkConnection("127.0.0.1", 51112, PacketReceiveCallback);
		}
		else {
			// Without a live connection nothing can be sent or received, so play returns to login.
			if (!SubscribeIfConnected()) {	// for real connections, we should receive a connection through the static class.
				Debug.Log("RoomClient: not connected. Returning to start screen. Status: " + Status);
				GoToLogin();
			}
		}
    }

	
	/**
	 * Return to the login screen
	 */
	private void GoToLogin() {
		SceneManager.LoadScene(LoginScene);
		// Clearing reading stops ReadUntilStop and keeps OnDestroy from closing the connection, so
		// the next scene's client can take it over.
		reading = false;
	}

    /**
     * Return to the room manager
     */
    private void GoToRoom() {
        SceneManager.LoadScene(RoomScene);
        // Same handover as GoToLogin.
        reading = false;
    }

    /**
	 * Return to the lobby
	 */
    private void GoToLobby() {
		SceneManager.LoadScene(LobbyScene);
        // Same handover as GoToLogin.
        reading = false;
	}

	/**
	 * Send command to start the game
	 */
	public void StartRPC() {
		connection.Send(new SerialPacket("Start"));
	}
	
	/**
	 * Make a bid and send it to the server
	 */
	public void BidRPC(int bid) {
		connection.Send(new SerialPacket("Bid").AddInt(bid));
	}
	
	/**
	 * Accept or do not accept latest bit
	 * \param accept True to accept the bid.
	 */
	public void AcceptRPC(bool accept) {
		if (accept) {
			connection.Send(new SerialPacket("Accept"));
		}
		else {
			connection.Send(new SerialPacket("Call"));
		}
	}

	/**
	 * Roll the dice. 
	 * \param flags Each low bit represents the selection of one die; bit value 128 requests a hidden roll. 
	 */
	public void RollDiceRPC(int flags) {
        connection.Send(new SerialPacket("Throw").AddInt(flags));
    }

	/**
	 * Leave the game. If the game ends, this needs to be called before
     * You can return to the room manager and start a new game.
	 */
	public void LeaveGame() {
        connection.Send(new SerialPacket("Leave"));
	}

    /**
     * Ask for where
     */
    public void AskWhere() {
        connection.Send(new SerialPacket("Where"));
    }

    /// <summary>
    /// Each Read call consumes the next field, so the reads in every case must follow the server's
    /// field order exactly. Header strings must also match the server exactly.
    /// </summary>
    protected override void PacketReceiveCallback(NetworkPacket packet, NetworkConnection conn) {
		SerialPacket     pck = new SerialPacket(packet.Data);

        Debug.Log("NetworkClient: received a packet: " + pck);
		
        switch (pck.Header) {
			case "ClientID":				 // our own player ID
				manager.SetID(pck.ReadInt());
				break;
		
            case "StartGame":				 // start game
                // Kept for the dice packets, which carry no count of their own.
                numDice = pck.ReadInt();
                int numPlayers = pck.ReadInt();
				int endScore = pck.ReadInt();
				int diceSides = pck.ReadInt();
                string[] pNames = new string[numPlayers];
                int[] icons = new int[numPlayers];
                // Name and icon alternate for each player.
                for (int i = 0; i < numPlayers; i++) {
                    pNames[i] = pck.ReadString();
                    icons[i] = pck.ReadInt();
                }
                manager.StartGame(numDice, numPlayers, endScore, diceSides, pNames, icons);
                break;

            case "DicePublic":				// update dice.
            case "DiceReveal":				
                // Both headers carry numDice values in the same layout.
                int[] pDice = new int[numDice];
                for (int dn = 0; dn < numDice; dn++) {
                    pDice[dn] = pck.ReadInt();
                }
                manager.UpdateDice(pDice);
                break;

            case "CallFail":
                manager.StartWaitState(false);
                break;
            
			case "CallSucces":
                manager.StartWaitState(true);
                break;

            case "MakeBid":
                manager.StartBidState();
                break;

            case "AcceptBid":
                // C# evaluates arguments left to right, so the first int is the new active player
                // and the second is the bid.
                manager.StartAcceptState(pck.ReadInt(), pck.ReadInt());
                break;

            case "Select":
                manager.StartSelectState();
                break;

            case "InvalidBid":
                Debug.Log("Invalid bid");
                // indicated wrong bid by player
                break;

            case "WrongState":
                Debug.Log("Wrong state!");
                break;

            case "NotActivePlayer":
                Debug.Log("Not active player!");
                break;

            case "PokerRoomJoined":
                GoToRoom();
                break;

            case "WelcomeLobby":
                GoToLobby();
                break;

            case "TimeLeft":
                // Remaining time in milliseconds.
                int millis = pck.ReadInt();
                counter.SetCountdownMS(millis);
                break;

            // Keep-alive packets need no action, but they must be listed because the default case
            // throws.
            case "HeartBeat":
            case "Ping":
                break;

            default:
                // An unlisted header throws inside the receive callback.
                throw new Exception("NetworkClient: got unknown packet with header " + pck.Header);
        }
    }


    /**
	 * \Brief Called when the connection receives a disconnect event
	 * \Param conn The connection that was originally connected. technically this should be the same as connection.
     * Handle losing connection with a server. Note that if we're at start screen, losing connection is normal.
	 */
	protected override void DisconnectCallback(NetworkConnection conn) {
		// Only our own connection's disconnect counts. Clearing it makes Connected false and makes
		// OnDestroy skip unsubscribing and closing.
		if (conn == connection) {
	        Debug.Log("Game client: we're disconnected");
	        connection = null;
			GoToLogin();
        }
    }

    private void Update() {
        // Handles incoming packets once per frame.
        ReadUntilStop();        
    }



}
