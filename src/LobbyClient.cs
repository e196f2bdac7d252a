/*
 * Lobby-scene network client that sends create, join and list requests and turns the server's
 * replies into LobbyManager and ShowRooms calls. Start checks SubscribeIfConnected and falls back
 * to the login scene. When localTest is set, it instead opens a TCP connection to port 51112 on
 * the local machine. Update calls ReadUntilStop every frame. A room-joined reply clears reading as
 * the room scene loads. A disconnect of the current connection returns the user to login.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using NetworkingTools;


public class LobbyClient : NetworkClient
{
	public bool localTest = false;
	private LobbyManager manager;

	public ShowRooms roomShower;
	
    // Start is called before the first frame update
    void Start()
    {
	    manager = GetComponent<LobbyManager>();
	    if (!localTest)
	    {
		    if (!SubscribeIfConnected())
		    {
			    Debug.Log("LobbyClient: not connected. Returning to start screen. Status: " + Status);
			    manager.LoadLoginScene();
		    }
	    }
	    else
	    {
		    //create a local TCP connection if there is none - for debug only
		    if (connection == null)
		    {
			    Debug.Log("LobbyClient: TEST MODE: creating new local connection");
			    connection = new TcpNetworkConnection("127.0.0.1", 51112,
				    new NetworkConnection.PacketReceiveCallback(PacketReceiveCallback), false, true);
			    connection.OnDisconnect += DisconnectCallback;
		    }

	    }
	    
    }

    public void CreateRoom(bool pub = true)
    {
	    // The public flag travels as an int: 1 for public, 0 for private.
	    connection.Send(new SerialPacket("CreateRoom").AddInt(pub?1:0));
		
    }

    public void CreatePokerRoom(bool pub = true)
    {
	    connection.Send(new SerialPacket("CreatePokerRoom").AddInt(pub?1:0));
    }
    
    public void JoinRoom(string roomCode)
    {
	    connection.Send(new SerialPacket("JoinRoom").AddString(roomCode));
    }

    public void ListRooms()
    {
	    connection.Send(new SerialPacket("ListRooms"));
    }
    
    protected override void PacketReceiveCallback(NetworkPacket packet, NetworkConnection conn)
    {
	    var packets = new SerialPacket(packet.Data);

	    Debug.Log("LobbyClient: received a packet: " + packets);

	    switch (packets.Header)
	    {
		    case "RoomFull":
			    manager.DisplayError("Room doesn't accept new players");
			    break;
		    
		    case "ServerFull":
			    manager.DisplayError("Server full - no rooms can be created");
			    break;

		    case "InvalidRoomCode":
			    manager.DisplayError("Invalid room code");
			    break;

		    case "RoomJoined":
			    manager.LoadRoomScene(packets.ReadString());
			    // Reading is cleared right after the scene load is requested, so this client
			    // handles no more packets once it is leaving the lobby.
			    this.reading = false;
			    Debug.Log("LobbyClient: loading room scene. Stopping reading.");
			    break;

		    case "PokerRoomJoined":
			    manager.LoadPokerRoomScene(packets.ReadString());
			    this.reading = false;
			    Debug.Log("LobbyClient: loading poker room scene. Stopping reading.");
			    break;

		    case "RoomCodes":
			    
			    // The payload order is: the Take5 count, that many codes, the poker count, then
			    // that many codes. For example, 2, AB, CD, 0 lists two Take5 rooms and no poker
			    // rooms.
			    int numberOfTake5Rooms = packets.ReadInt();
			    for (int i = 0; i < numberOfTake5Rooms; ++i)
			    {
				    roomShower.AddTake5Room(packets.ReadString());
			    }

			    int numberOfPokerRooms = packets.ReadInt();
			    for (int i = 0; i < numberOfPokerRooms; ++i)
			    {
				    roomShower.AddPokerRoom(packets.ReadString());
			    }

			    if (numberOfPokerRooms + numberOfTake5Rooms > 0)
			    {
				    roomShower.Show();
			    }
			    else
			    {
				    roomShower.Hide();
				    manager.DisplayError("No open rooms available");
			    }
			    
			    break;
	    }
    }
    
    protected override void DisconnectCallback(NetworkConnection conn)
    {
	    // Only a drop of the connection this client currently holds counts, so a callback for an
	    // older connection is ignored.
	    if (conn == connection)
	    {
		    Debug.Log("Lobby client: we're disconnected");
		    connection = null;
		    manager.LoadLoginScene();
	    }
    }
    
    // Update is called once per frame
    void Update()
    {
	    ReadUntilStop();
    }

}
