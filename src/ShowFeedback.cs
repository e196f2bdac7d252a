using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a status message that either stays or hides itself after a given time.
/// </summary>
public class ShowFeedback : MonoBehaviour
{
	
	
	public Text feedbackText;

	private float disappearTime;
    public void ShowMessage(string text, float timeSeconds)
    {
	    gameObject.SetActive(true);
	    feedbackText.text = text;
	    if (timeSeconds > 0)
	    {
		    // Any positive time sets a deadline; zero or negative keeps the message up.
		    disappearTime = Time.time + timeSeconds;
	    }
	    else
	    {
		    disappearTime = -1;
	    }
    }

    private void Update()
    {
	    //if you want the text to disappear after a while, check time
	    if (disappearTime >= 0 && Time.time > disappearTime)
	    {
		    gameObject.SetActive(false);
	    }
    }
}
