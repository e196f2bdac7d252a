using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the room scene UI: player list, icons, parameter controls, owner start button and status
/// tips.
/// </summary>
public class RoomManager : MonoBehaviour
{
	
	public string LobbyScene;
	public string GameScene;
	public string LoginScene;
	public GameObject StartButton;
	public Text PlayerList;
	public Text RoomText;
	/// <summary>
	/// -1 marks that no list has arrived yet, so the first update plays no sound.
	/// </summary>
	private int numberOfPlayers = -1;
	public IconSet iconSet;
	public PlaceIcon iconPlacer;
    public int numParameters = 7;
    
	public ShowFeedback feedback;

	private SetParameter[] valueChangeCallbacks;
	private Dictionary<string, SetParameter> errorCallbacks;

	private RoomClient client;
	private int targetNumberOfPlayers;
	
	bool isOwner;
	
	
    // Awake is called before the first frame update
    void Awake()
    {
	    StartButton.SetActive(false);
	    
	    // Slots stay null for parameters with no registered control; lookups must check for null.
	    valueChangeCallbacks = new SetParameter[numParameters];
	    errorCallbacks = new Dictionary<string, SetParameter>();
	    client = GetComponent<RoomClient>();
	    // The code is a static value set by the lobby scene before this scene loaded.
	    RoomText.text = "Room: " + LobbyManager.currentRoomCode;
    }

    // Registration for click response to error or valuechange packets
    public void RegisterErrorCallback(string packetName, SetParameter target)
    {
	    // A later registration with the same packet name replaces the earlier one.
	    errorCallbacks[packetName] = target;
    }

    public void RegisterValueChangeCallback(int index, SetParameter target)
    {
	    // Out-of-range indices are logged and dropped; target must not be null here or the log
	    // line throws.
	    if (index >= 0 && index < numParameters)
	    {
		    valueChangeCallbacks[index] = target;
	    }
	    else
	    {
		    Debug.Log("RoomManager: ValueChange index out of range: " + index + " target: " + target.name);
	    }

    }

    public void SetIntParam(string packetName, int value)
    {
	    Debug.Log("RoomManager: set " + packetName + " to " + value);
	    client.SendIntPacket(packetName, value);
    }

    public void StartGame()
    {
	    client.StartGame();
    }

    public void LeaveRoom()
    {
	    client.LeaveRoom();
    }
    
    public void UpdatePlayerList(string[] players)
    {
	    
	    string text = "";
	    for (int i = 0; i < players.Length; ++i)
	    {
		    text += players[i];
		    if (i < players.Length - 1)
		    {
			    text += "\n";
		    }
	    }
	    PlayerList.text = text;
	    
	    //Do some audio if there are more players
	    if (players.Length > numberOfPlayers && numberOfPlayers >= 0)
	    {
		    GetComponent<AudioSource>().Play();
	    }
	    
	    numberOfPlayers = players.Length;
	    CheckForSufficientPlayers();
    }
    
    // Show a tip on the screen related to current status
    private void CheckForSufficientPlayers()
    {
	    if (!isOwner)
	    {
		    // Both counts must match exactly; more players than the target also counts as waiting.
		    if (numberOfPlayers == targetNumberOfPlayers)
		    {
			    // A negative time keeps the tip up until the next message.
			    feedback.ShowMessage("Waiting for room owner to start game", -1.0f);
		    }
		    else
		    {
			    feedback.ShowMessage("Waiting for more players", -1.0f);
		    }
	    }
	    else
	    {
		    if (numberOfPlayers == targetNumberOfPlayers)
		    {
			    feedback.ShowMessage("Ready to start", -1.0f);;
		    }
		    else
		    {
			    feedback.ShowMessage("Waiting for more players", -1.0f);
		    }

	    }
    }
    /// <summary>
    /// Each entry is an index into iconSet.icons; an index outside that array throws.
    /// </summary>
    public void UpdatePlayerIcons(int[] iconsIndex)
    {
	    for (int i = 0; i < iconsIndex.Length; ++i)
	    {
		    iconPlacer.Place(i,iconSet.icons[iconsIndex[i]]);
	    }
	    
	    iconPlacer.Hide(iconsIndex.Length);
    }
    
    
    public void LoadLobby()
    {
	    SceneManager.LoadScene(LobbyScene);
    }

    public void LoadGame()
    {
	    SceneManager.LoadScene(GameScene);
    }

    public void GoToLogin()
    {
	    SceneManager.LoadScene(LoginScene);
    }

    // The server tells us we're the room owner: show that special UI
    public void SetOwner()
    {
	    
	    // Parameter controls that register after this call stay without buttons.
	    for (int i = 0; i < numParameters; ++i)
	    {
		    if (valueChangeCallbacks[i] != null)
		    {
			    valueChangeCallbacks[i].EnableButtons(true);
		    }
	    }
	    StartButton.SetActive(true);
	    isOwner = true;
    }

    // The server tells us something wrong with the parameters in this room, or something is trying to do something illegal
    // Show a pop-up feedback message, and also the special UI response if this is a special error: 
    // (e.g. play a "can't do this action" animation on the button)
    public void ShowError(string errorPacketName, bool showDirect = false)
    {
	    // Direct messages show the name itself; otherwise every error shows the same generic text.
	    if (showDirect)
	    {
		    feedback.ShowMessage(errorPacketName, 3.0f);
	    }
	    else
	    {
		    feedback.ShowMessage("Parameter out of range", 3.0f);
	    }
	    
	    Debug.Log("RoomManager: showing error: " + errorPacketName);
	    if (errorCallbacks.ContainsKey(errorPacketName))
	    {
		    errorCallbacks[errorPacketName].ShowError();
	    }
	    else
	    {
		    Debug.Log("No target registered");
	    }
    }

    // The server tells us a value changed in one of the game parameters. Set it for the UI, and update the status tip if it is the target number of players
    public void SetValue(int parameterIndex, int value)
    {
	    // parameterIndex is not range checked; an index at or above numParameters throws.
	    if (valueChangeCallbacks[parameterIndex] != null)
	    {
		    valueChangeCallbacks[parameterIndex].SetValue(value);
	    }

	    // Parameter 0 is the target player count, so the status tip is recomputed.
	    if (parameterIndex == 0)
	    {
		    targetNumberOfPlayers = value;
		    CheckForSufficientPlayers();
	    }
    }
    
}
