using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One adjustable room setting; the server holds the true value and echoes it back.
/// </summary>
public class SetParameter : MonoBehaviour
{
	public int ChangeAmount = 1;
	public string OutPacketName;
	public string ErrorPacketName;
	
	public int ParameterIndex;
	public int CurrentValue;
	
	public Text valueText;

	public GameObject DownButton;
	public GameObject UpButton;
	
	private RoomManager manager;
    // Start is called before the first frame update
    void Start()
    {
	    // Buttons start hidden and are enabled only by RoomManager.SetOwner.
	    EnableButtons(false);
	    
	    manager = FindObjectOfType<RoomManager>();
	    valueText.text = CurrentValue.ToString();
	    
	    // Register with the room manager to give feedback from the server
	    manager.RegisterErrorCallback(ErrorPacketName, this);
	    manager.RegisterValueChangeCallback(ParameterIndex, this);
	    
    }

    // Send a packet to the server to increase or decrease the value of this parameter
    public void ChangeValue(int delta)
    {
	    // Sends the requested value only; CurrentValue changes when the server replies, e.g. 5
	    // with delta -1 and ChangeAmount 2 requests 3.
	    manager.SetIntParam(OutPacketName, CurrentValue + delta * ChangeAmount);
    }

    // Accept feedback from server, either to update the value itself (SetValue packet) or to signify an illegal action (ErrorPacket)
    public void SetValue(int newValue)
    {
	    CurrentValue = newValue;
	    valueText.text = newValue.ToString();
    }

    // Show a special UI response for an illegal operation on this parameter, e.g. play a "can't do this action here" animation
    public void ShowError()
    {
	    Debug.Log("ERROR!");
    }

    // The up and down buttons are only shown to the session owner (client starting the session)
    public void EnableButtons(bool enable)
    {
	    DownButton.SetActive(enable);
	    UpButton.SetActive(enable);
    }
}
