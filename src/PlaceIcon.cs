/*
 * Keeps a vertical column of numPositions image slots, all hidden at start, and fills them with
 * sprites by position. Place shows one slot, and Hide turns off every slot from a given count
 * onward.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaceIcon : MonoBehaviour
{
    public int numPositions = 7;

    public float yOffset = 28.0f;
    public float yStride = 15.5f;

    public Image imagePrefab;

    private Image[] canvasImages;
    // Start is called before the first frame update
    void Start()
    {
	    canvasImages = new Image[numPositions];
	    for (int i = 0; i < numPositions; ++i)
	    {
		    canvasImages[i] = Instantiate<Image>(imagePrefab, gameObject.transform);
		    // Slots step downward from yOffset. With the defaults, slot 0 sits at 28 and slot 2 at
		    // 28 - 31 = -3.
		    canvasImages[i].rectTransform.anchoredPosition = new Vector3(0,-i*yStride + yOffset, 0);
		    canvasImages[i].gameObject.SetActive(false);
	    }
    }

    public void Place(int position, Sprite image)
    {
	    if (position >= 0 && position < canvasImages.Length)
	    {
		    canvasImages[position].sprite = image;
		    canvasImages[position].gameObject.SetActive(true);
	    }
    }

    public void Hide(int numIcons)
    {
	    for (int i = numIcons; i < numPositions; ++i)
	    {
		    canvasImages[i].gameObject.SetActive(false);
	    }
    }
}
