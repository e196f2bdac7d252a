/*
 * Login-scene network client that opens a TCP connection to a typed server address and sends the
 * player name. Replies arrive in PacketReceiveCallback while Update calls ReadUntilStop. A welcome
 * reply stops reading and moves to the lobby. Name errors and a disconnect are shown through
 * LoginManager.
 */
using System.Net;
using UnityEngine;

using NetworkingTools;

public class LoginClient : NetworkClient
{	
    private LoginManager manager;
    
    public int ServerPort = 51112;

    // Start is called before the first frame update
    void Start()
    {
	    
        manager = GetComponent<LoginManager>();
    }

    public bool Login(string serverIP)
    {
	    IPAddress address;
	    // TryParse accepts only literal IPv4 or IPv6 addresses, not host names. An existing
	    // connection is closed before the new one replaces it.
	    if (IPAddress.TryParse(serverIP, out address))
	    {
		    if (connection != null)
		    {
			    connection.Close();
		    }
		    
		    connection = new TcpNetworkConnection(serverIP, ServerPort, PacketReceiveCallback, false, true);
		    connection.OnDisconnect += DisconnectCallback;

		    return true;
	    }
	    else
	    {
		    manager.DisplayError("Not a valid IP address");
	    }

	    return false;
    }

    public void SetName(string name)
    {
	    Debug.Log("LoginClient: trying to set name to " + name);
	    if (Connected)
	    {
		    connection.Send(new SerialPacket("SetName").AddString(name));
	    }
	    else
	    {
		    Debug.Log("LoginClient: cannot set name status=" + connection.Status);
	    }
    }
    
    protected override void PacketReceiveCallback(NetworkPacket packet, NetworkConnection conn)
    {
	    var packets = new SerialPacket(packet.Data);

	    Debug.Log("NetworkClient: received a packet: " + packets);

	    switch (packets.Header)
	    {
		    case "WelcomeLobby":
			    Debug.Log("Login server: moving to lobby");
			    // Reading stops before the lobby loads, so no further packets are processed by
			    // this client.
			    this.reading = false;
			    manager.LoadLobby();
			    break;
		    
		    case "NameTaken":
			    manager.DisplayError("Name already exists");
			    break;

		    case "InvalidName":
			    manager.DisplayError("Name is invalid");
			    break;
	    }
    }
    
    protected override void DisconnectCallback(NetworkConnection conn)
    {
	    // A disconnect from a connection that has since been replaced is ignored.
	    if (conn == connection)
	    {
		    Debug.Log("Login client: we're disconnected");
		    connection = null;
		    manager.DisplayError("Disconnected from server");
	    }
    }
    
   // Update is called once per frame
    void Update()
    {   
		ReadUntilStop();
    }

    

}
