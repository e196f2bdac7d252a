/*
 * Lays out each sprite of an IconSet asset as a clickable grid and sends the chosen index to the
 * server. Place makes one prefab copy per sprite, sets its DetectClick index and subscribes
 * SelectIcon, so a click goes from DetectClick.OnButtonClick to SelectIcon to
 * RoomClient.SelectIcon.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/IconSet", order = 1)]
public class IconSet : ScriptableObject
{
	public Sprite[] icons;
}

public class DetectClick : MonoBehaviour
{
	public delegate void PassIndex(int index);
	public event PassIndex OnClick;
	public int index;
	
	/// <summary>
	/// Raises OnClick with this copy's grid index, and does nothing if no handler is subscribed.
	/// </summary>
	public void OnButtonClick() {
		if (OnClick != null)
		{
			OnClick(index);
		}
	}
}

public class IconSelector : MonoBehaviour
{
	public IconSet iconSet;
	
	public int columns = 10;
	public float imageWidth = 1.0f;
	public float imageHeight = 1.0f;
	public RectTransform imagePrefab;
	
	private RectTransform[] canvasImages;

	private RoomClient client;
    // Start is called before the first frame update
    void Start()
    {
	    client = FindObjectOfType<RoomClient>();
	    Place();
    }

    public void SelectIcon(int index)
    {
	    Debug.Log("Icon " + index + " clicked!");
	    client.SelectIcon(index);
    }

    void Place()
    {
	    int numIcons = iconSet.icons.Length;
	    // Rows round up: 23 icons in 10 columns give 3 rows.
	    int rows = (int) Mathf.Ceil((1.0f*numIcons)/columns);

	    canvasImages = new RectTransform[numIcons];
	    for (int i = 0; i < numIcons; i++)
	    {
		    int dx = i % columns;
		    int dy = i / columns;

		    canvasImages[i] = Instantiate<RectTransform>(imagePrefab, transform);
		    // The grid is centred on the parent. With 10 columns, column 0 sits at -4.5 widths and
		    // column 9 at +4.5, and row 0 is the top row.
		    canvasImages[i].anchoredPosition = new Vector2((-(columns- 1) / 2.0f + dx) * imageWidth,
			    				      ((rows - 1) / 2.0f - dy) * imageHeight);
												   
								        
		    canvasImages[i].anchorMin = new Vector2(0.5f, 0.5f);
		    canvasImages[i].anchorMax = new Vector2(0.5f, 0.5f);
		    
		    canvasImages[i].GetComponent<Image>().sprite = iconSet.icons[i];
		    
		    var detect = canvasImages[i].GetComponent<DetectClick>();
		    detect.index = i;
		    detect.OnClick += SelectIcon;
	    }
    }
}
