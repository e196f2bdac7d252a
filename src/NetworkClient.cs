using NetworkingTools;
using UnityEngine;

/**
* Base class for room management client objects. Makes sure that we 
* try to subscribe to any lingering connections (kept alive during scene
* transitions)
*/
public class NetworkClient : MonoBehaviour {
   
    /// <summary>
    /// Static so that one connection outlives scene changes and each scene's client can pick it up.
    /// </summary>
    protected static NetworkConnection     connection;
    protected bool                          reading = true;

    public bool Connected       { get { return (connection != null) && (connection.Status == ConnectionStatus.Connected); } }
    public ConnectionStatus Status { get { return connection == null ? ConnectionStatus.Disconnected : connection.Status; } }

    /**
     * To be called by derived classes. If possible subscribe to call-backs.
     */
    protected bool SubscribeIfConnected() {
        if (!Connected) {
            return false;
        }
        connection.SubscribePacketReceiveCallback(PacketReceiveCallback);
        connection.OnDisconnect += DisconnectCallback;
        return true;
    }

    /**
     * This method makes sure that we unsubscribe for network calls
    */
    protected virtual void OnDestroy() {
        if (connection != null) {
            connection.UnSubscribePacketReceiveCallback(PacketReceiveCallback);
            connection.OnDisconnect -= DisconnectCallback;
            // reading is cleared when a client leaves its scene on purpose. The connection then
            // stays open for the next scene; otherwise it is closed here.
            if (reading) { 
                connection.Close();
            }
        }
    }

    protected virtual void PacketReceiveCallback(NetworkPacket packet, NetworkConnection conn) {
    }

    protected virtual void DisconnectCallback(NetworkConnection conn) {
    }

    /// <summary>
    /// Handles packets until connection.Update returns false or a callback clears reading, for
    /// example on a scene change.
    /// </summary>
    protected void ReadUntilStop() {
        if (Connected) {
            while (reading) {
                if (!connection.Update(true)) {
                    break;
                }
            }
        }
    }
}
