using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


// Debug only: write text to the screen 
public class Logger : MonoBehaviour
{
    public Text LogPanel;

    /// <summary>
    /// Only the newest MaxLines lines are kept; one line is dropped per call.
    /// </summary>
    public int MaxLines;

    private List<string> lines;
    public void Log(string line)
    {
	    Debug.Log("Log: adding line " + line);
	    lines.Add(line);
	    if (lines.Count > MaxLines)
	    {
		    lines.RemoveAt(0);
	    }

	    string text = "";
	    for (int i = 0; i < lines.Count; ++i)
	    {
		    if (i < lines.Count - 1)
		    {
			    text += lines[i] + "\n";
		    }
		    else
		    {
			    text += lines[i];
		    }
	    }

	    LogPanel.text = text;
    }
	    // Start is called before the first frame update
    void Start()
    {
	    // Log must not be called before Start, as lines is created here.
	    lines = new List<string>();
	    LogPanel.text = "";
    }

}
