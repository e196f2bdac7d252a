using UnityEngine;
using UnityEngine.SceneManagement;
using NetworkingTools;
using UnityEngine.UI;
using UnityEngine.Assertions;


/// <summary>
/// Drives the login screen. It opens a connection through LoginClient and sends the player name
/// once the connection is up.
/// </summary>
public class LoginManager : MonoBehaviour {

	public Text                 FeedbackField;      ///< Field to display error messages
	public string               LobbyScene;         ///< Name of the lobby scene
	
	private LoginClient         client;             ///< The client handling the login process

	private bool                connecting;         ///< Are we in the middle of connecting
	private string              lastServerIP;       ///< Server IP of last login attempt
	private string              lastName;           ///< Last name used to login

	/**
	 * Start is called immediately after this activates. We get the LoginClient component
	 */
	void Start() {
		client = GetComponent<LoginClient>();
	}

	/**
	 * Method which is called by start button or press of the enter key. 
	 * If we are already connected to the same server, only the name is sent.
	 * \param serverIP IP address of the server.
	 * \param name Name to log in with.
	 */
	public void Login(string serverIP, string name) {
		FeedbackField.text = "";			// clear previous error messages

		lastName = name;
		// With a live connection to the same server, only the name is sent again, so retrying
		// after a rejected name keeps the connection.
		if (client.Connected && (serverIP == lastServerIP)) {
			client.SetName(lastName);
			return;
		}

		lastServerIP = serverIP;
		// connecting is set only when Login starts an attempt; otherwise Update reports nothing.
		if (client.Login(serverIP)) {
			connecting = true;
			Debug.Log("LoginManager: starting connection attempt");
		}
	}

	/**
	 * Called when we received an error message from the server. Displays the
	 * message on the screen.
	 * \param error The error message.
	 */
	public void DisplayError(string error) {
		FeedbackField.text = error;
	}

	/**
	 * Load the lobby scene.
	 */
	public void LoadLobby() {
        SceneManager.LoadScene(LobbyScene);
	}

	/**
	 * Update is called once per frame. Handles feedback of connecting status.
	 */
	private void Update() {
		// The attempt finishes later, so its status is polled each frame. The flag is cleared on
		// either outcome, so the name or the error is applied only once.
		if (connecting) {
			if (client.Status == ConnectionStatus.Connected) {
				client.SetName(lastName);
				connecting = false;
			}
			else if (client.Status == ConnectionStatus.Disconnected) {
				FeedbackField.text = "Cannot connect to server";
				connecting = false;
			}
		}
	}
}
