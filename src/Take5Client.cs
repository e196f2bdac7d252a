/*
 * Network client for the game scene: it reads packets every frame and dispatches each one by
 * header to the Take5GameManager on the same object or to the scene's Countdown. It also sends the
 * local player's card and row choices. On start it returns to the login scene unless it can
 * subscribe to an existing connection, and a disconnect of that connection also returns to login.
 * RoomJoined and WelcomeLobby switch scenes, and each scene switch sets reading to false.
 */
using NetworkingTools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Take5Client : NetworkClient {

    public string LoginScene;
    public string LobbyScene;
    public string RoomScene;

    private Take5GameManager manager;
    private Countdown counter;

    // Use this for initialization
    void Start() {
        manager = GetComponent<Take5GameManager>();
        counter = GameObject.FindObjectOfType<Countdown>();
        if (!SubscribeIfConnected()) {
            Debug.Log("RoomClient: not connected. Returning to start screen. Status: " + Status);
            GoToLogin();
        }
    }

    void GoToLogin() {
        SceneManager.LoadScene(LoginScene);
        reading = false;
    }

    void GoToRoom() {
        SceneManager.LoadScene(RoomScene);
        reading = false;
    }

    void GoToLobby() {
        SceneManager.LoadScene(LobbyScene);
        reading = false;
    }

    /// <summary>
    /// Without a connection the choice is only logged, so the scene can still run without a server.
    /// </summary>
    public void SendSelectCard(int cardValue) {
        if (connection != null) {
            connection.Send(new SerialPacket("ShowCard").AddInt(cardValue));
        } else {
            Debug.Log("Take5Client: operating in local test mode");
        }
    }

    public void SendSelectRow(int row) {
        if (connection != null) {
            connection.Send(new SerialPacket("ChooseRow").AddInt(row));
        } else {
            Debug.Log("Take5Client: operating in local test mode");
        }
    }

    public void LeaveGame() {
        connection.Send(new SerialPacket("Leave"));
    }

    protected override void PacketReceiveCallback(NetworkPacket packet, NetworkConnection conn) {
        SerialPacket packetSer = new SerialPacket(packet.Data);
        Debug.Log("NetworkClient: received a packet: " + packetSer);

        // Fields are read in the order the server wrote them, so each case must consume exactly
        // its packet's layout.
        switch (packetSer.Header) {
            case "StartGame": {
                    // StartGame layout: the player count, then a name string and an icon id for
                    // each player.
                    int players = packetSer.ReadInt();
                    manager.SetNumPlayers(players);
                    for (int i = 0; i < players; i++) {
                        manager.SetPlayerName(i, packetSer.ReadString());
                        manager.SetPlayerIcon(i, packetSer.ReadInt());
                    }
                    break;
                }
            case "NewRow": {
                    manager.AddRow(packetSer.ReadInt());
                    break;
                }
            case "ClientID": {
                    manager.SetLocalPlayerID(packetSer.ReadInt());
                    break;
                }
            case "DealCards": {
                    List<int> cards = new List<int>();
                    // DealCards is length-prefixed: a count followed by that many card values.
                    int count = packetSer.ReadInt();
                    for (int i = 0; i < count; i++) {
                        cards.Add(packetSer.ReadInt());
                    }

                    manager.DealCards(cards);
                    break;
                }
            case "PlayedCards": {
                    List<int> cards = new List<int>();
                    // PlayedCards has no count and holds one card per player, so the player count
                    // set by StartGame must already be in place.
                    for (int i = 0; i < manager.NumPlayers; i++) {
                        cards.Add(packetSer.ReadInt());
                    }

                    manager.PlayedCards(cards);
                    break;
                }
            case "RowSelected": {
                    manager.AnyPlayerSelectsRow(packetSer.ReadInt());
                    break;
                }
            case "CardSelected": {
                    manager.AnyPlayerChoosesCard(packetSer.ReadInt());
                    break;
                }
            case "RoomJoined": {
                    GoToRoom();
                    break;
                }
            case "WelcomeLobby": {
                    GoToLobby();
                    break;
                }
            case "TimeLeft": {
                    counter.SetCountdownMS(packetSer.ReadInt());
                    break;
                }
            // Unknown headers throw. HeartBeat and Ping are listed after default and are accepted
            // without any action.
            default: {
                    throw new System.Exception("NetworkClient: got unknown packet with header " + packetSer.Header);
                }
            case "HeartBeat":
            case "Ping":
                break;
        }
    }

    protected override void DisconnectCallback(NetworkConnection conn) {
        // Only the client's own connection triggers the return to login; it is cleared first, so
        // the send methods fall back to logging.
        if (conn == connection) {
            Debug.Log("Game client: we're disconnected");
            connection = null;
            GoToLogin();
        }
    }

    // Update is called once per frame
    void Update() {
        // Processes incoming packets once per frame, which drives PacketReceiveCallback and
        // DisconnectCallback.
        ReadUntilStop();
    }
}
