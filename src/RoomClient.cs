/*
 * Room-scene network client that sends start, leave, icon and parameter requests and turns the
 * server's packets into RoomManager calls. Start checks SubscribeIfConnected or, with localTest
 * set, opens a local TCP connection on port 51112. Update calls ReadUntilStop every frame. Packets
 * that load another scene clear reading. Any header not matched in the switch is shown as an
 * error.
 */
using UnityEngine;

using NetworkingTools;



public class RoomClient : NetworkClient
{
	private RoomManager manager;

	public bool localTest = false;
	
    // Start is called before the first frame update
    void Start()
    {
	    manager = GetComponent<RoomManager>();
	    if (!localTest)
	    {
		    // Normal path: arriving from server. Verify connection and subscribe to packets.
		    if (!SubscribeIfConnected())
		    {
			    Debug.Log("RoomClient: not connected. Returning to start screen. Status: " + Status);
			    manager.GoToLogin();
		    }
	    }
	    else
	    {
		    // For testing purposes only, if you're loading the game scene directly. Since there isn't a persistent network connection, you'll have to create one.
		    Debug.Log("RoomClient: Local test - creating connection");
		    if (connection == null)
		    {
			    connection = new TcpNetworkConnection("127.0.0.1", 51112,
				    new NetworkConnection.PacketReceiveCallback(PacketReceiveCallback), false, true);
			    connection.OnDisconnect += DisconnectCallback;
		    }
	    }
	    
        
    }

    public void SendIntPacket(string PacketName, int value)
    {
	    // RoomManager.SetIntParam uses this for parameter changes: the name identifies the
	    // parameter request and the value is the proposed new setting.
	    connection.Send(new SerialPacket(PacketName).AddInt(value));
	}

    public void StartGame()
    {
	    connection.Send(new SerialPacket("Start"));
	}

    public void LeaveRoom()
    {
	    connection.Send(new SerialPacket("Leave"));
	}    

    public void SelectIcon(int index)
    {
	    connection.Send(new SerialPacket("SelectIcon").AddInt(index));
    }
    
    protected override void PacketReceiveCallback(NetworkPacket packet, NetworkConnection conn)
    {
	    var packets = new SerialPacket(packet.Data);
	    Debug.Log("NetworkClient: received a packet: " + packets);

	    switch (packets.Header)
	    {
		    case "RoomOwner":
			    manager.SetOwner();
			    break;
		    
		    case "LoadGame":
			    Debug.Log("RoomClient: loading game scene. Stop reading");
			    manager.LoadGame();
			    this.reading = false;
			    break;

		    case "PlayerNames":
			    // Names arrive as a count followed by that many strings, and the array is sized
			    // straight from the count.
			    var players = new string[packets.ReadInt()];
			    for (int i = 0; i < players.Length; ++i)
			    {
				    players[i] = packets.ReadString();
			    }
			    manager.UpdatePlayerList(players);
			    
			    break;
		    
		    case "PlayerIcons":
			    var iconsIndex = new int[packets.ReadInt()];
			    for (int i = 0; i < iconsIndex.Length; ++i)
			    {
				    iconsIndex[i] = packets.ReadInt();
			    }
			    manager.UpdatePlayerIcons(iconsIndex);
			    break;

		    case "GameParameters":
			    // This packet carries no count: exactly numParameters ints are read in
			    // parameter-index order. RoomManager also takes index 0 as the target player
			    // count.
			    for (int i = 0; i < manager.numParameters; ++i)
			    {
				    manager.SetValue(i, packets.ReadInt());
			    }
			    break;

		    case "WaitingForMorePlayers":
			    Debug.Log("RoomClient: Waiting for more players");
			    manager.ShowError("Waiting for more players", true);
			    break;

		    case "WelcomeLobby":
			    manager.LoadLobby();
			    this.reading = false;
			    break;

		    // StartPing is matched here so it does not fall through to the error case.
		    case "StartPing":
			    break;

		    default:
			    // Unrecognised headers become error packet names, which RoomManager displays and
			    // passes to any SetParameter registered for that name.
			    manager.ShowError(packets.Header);
			    break;
			    
	    }
    }
    
    protected override void DisconnectCallback(NetworkConnection conn)
    {
	    if (conn == connection)
	    {
		    Debug.Log("Lobby client: we're disconnected");
		    connection = null;
		    manager.GoToLogin();
	    }
    }

    // Update is called once per frame
    void Update()
    {
	    ReadUntilStop();
    }
}
