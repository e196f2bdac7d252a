/*
 * Forwards room-creation clicks to the scene's LobbyClient, passing whether the public toggle is
 * on.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateRoomButton : MonoBehaviour
{
    public Toggle PublicToggle;

    private LobbyClient client;
    // Start is called before the first frame update
    void Start()
    {
	    client = FindObjectOfType<LobbyClient>();
    }

    
    public void CreatePokerRoom()
    {
	    client.CreatePokerRoom(PublicToggle.isOn);
    }

    public void CreateTake5Room()
    {
	    // The Take5 button sends the plain CreateRoom request.
	    client.CreateRoom(PublicToggle.isOn);
    }

}
