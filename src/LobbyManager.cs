/*
 * Drives the lobby screen. It forwards create and join requests to the LobbyClient on the same
 * object, shows error text in FeedbackField, and switches scenes by the names set in the
 * inspector. currentRoomCode is static, so the joined room's code stays readable after the room
 * scene loads, where RoomManager shows it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyManager : MonoBehaviour
{
    public string LoginScene;
    public string Take5RoomScene;
    public string PokerRoomScene;
    
    public Text FeedbackField;
    
    /// <summary>
    /// It has a private setter, so only LoadRoomScene and LoadPokerRoomScene change it.
    /// </summary>
    public static string currentRoomCode { get;  private set; }

    private LobbyClient client;
    
    // Start is called before the first frame update
    void Start()
    {
	    client = GetComponent<LobbyClient>();
    }


    public void CreateNewRoom()
    {
	    Debug.Log("LobbyManager: trying to create a room");
	    client.CreateRoom();
    }

    public void CreateNewPokerRoom()
    {
	    Debug.Log("LobbyManager: trying to create a poker room");
	    client.CreatePokerRoom();
	}

    public void JoinRoom(string roomCode)
    {
	    Debug.Log("LobbyManager: joining room " + roomCode);
	    client.JoinRoom(roomCode);
    }

    public void DisplayError(string message)
    {
	    FeedbackField.text = message;
    }
    
    public void LoadLoginScene()
    {
	    SceneManager.LoadScene(LoginScene);
    }

    public void LoadRoomScene(string roomName)
    {
	    currentRoomCode = roomName;
	    Debug.Log("LobbyManager: loading room scene. Code = " + roomName);
	    SceneManager.LoadScene(Take5RoomScene);
    }

    public void LoadPokerRoomScene(string roomName)
    {
	    currentRoomCode = roomName;
	    Debug.Log("LobbyManager: loading poker room scene. Code = " + roomName);
	    SceneManager.LoadScene(PokerRoomScene);
    }
}
