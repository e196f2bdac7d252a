/*
 * Enumerates three connection states, each pinned to a fixed integer value.
 */
using System.Net.Sockets;
using UnityEngine;



namespace NetworkingTools {
    public enum ConnectionStatus : int {
        Connecting = 0,
        Connected = 1,
        Disconnected = 2
    }

}
