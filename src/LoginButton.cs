/*
 * When pressed, sends the server address and player name from two text fields to the scene's
 * LoginManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginButton : MonoBehaviour
{
	public Text IPText;
	public Text NameText;

	private LoginManager manager;
    // Start is called before the first frame update
    void Start()
    {
	    manager = (LoginManager) FindObjectOfType(typeof(LoginManager));
	    if (manager == null)
	    {
		    Debug.Log("ERROR! No LoginManager in scene!");
	    }
    }

    public void PushButton()
    {
	    manager.Login(IPText.text, NameText.text);
    }
}
