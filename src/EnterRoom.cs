/*
 * Joins a room through the LobbyManager, using either a typed code or the button's own label.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnterRoom : MonoBehaviour
{
	public InputField textInput;
	public Text buttonText;
    private LobbyManager manager;
    
    public void PushButton()
    {
	    if (textInput != null)
	    {
		    // Upper-cases the typed code in place, so the field shows what is sent.
		    textInput.text = textInput.text.ToUpper();
		    manager.JoinRoom(textInput.text);   
	    }
	    else
	    {
		    manager.JoinRoom(buttonText.text);
	    }
    }

    private void Start()
    {
	    manager = FindObjectOfType<LobbyManager>();
    }
}
