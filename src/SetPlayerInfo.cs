using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to visualize player info. Also attached to prefab
/// Makes sure we don't need to set this up again. Prefab is also used by score manager script.
/// </summary>
public class SetPlayerInfo : MonoBehaviour {

    public Image Icon;
    public Text Name;
    public Text Score;
    public IconSet Icons;               ///< Set of possible icons
    public float selectedSize = 1.1f;   ///< How much bigger the row should be when the player is active (has to roll or make a decision)
    public float highLightTimeSec = 3.0f;   ///< Time it takes to fade the highlight of a score which has just been increased.

    private Color origTextCol;              ///< Original color of the Score text
    private float scoreHighLight = 0.0f;     ///< If score has increased, highlight the text for a sec. 
    private Image panelImage;               ///< Background image used to indicate who's active.

    /************************************************************/
    /* Methods called by outside code                           */
    /************************************************************/

    /**
     * Indicate who's got the dice with a scale and a color.
     * \param select True to indicate the current player.
     */
    public void Select(bool select) {
        transform.localScale = new Vector3(1, 1, 1) * (select ? selectedSize : 1.0f);
        panelImage.color = select ? Color.green : Color.white;
    }

    /**
     * Set the player name in the UI.
     * \param pName Name to set
     */
    public void SetName(string pName) {
        Name.text = pName;
    }

    /**
     * Set player score in the UI.
     * \param pScore Current player score.
     * \param endScore Total score to achieve.
     * \param highLight True to highlight the score because it has just increased.
     */
    public void SetScore(int pScore, int endScore, bool highLight = true) {
        Score.text = pScore + "/" + endScore;
        if (highLight) { 
            // The highlight starts at full strength and fades out in Update.
            scoreHighLight = 1.0f;
        }
    }

    /**
     * Choose player icon
     * \param pIcon Index of player icon to choose
     */
    public void SetIcon(int pIcon) {
        // pIcon must be a valid index into Icons.icons.
        Icon.sprite = Icons.icons[pIcon];
    }
    /************************************************************/
    /* Local code                                               */
    /************************************************************/
    private void Awake() {
        // Awake rather than Start, because Instantiate runs Awake at once, and SetScore and Select
        // are called right after instantiation, before Start.
        panelImage = GetComponent<Image>();
        origTextCol = Score.color;
    }

    private void HighLightScore() {
        // At full highlight the score is 1.5 times its size and fully red. It blends linearly back
        // to the original.
        Score.transform.localScale = (1.0f + 0.5f * scoreHighLight) * new Vector3(1, 1, 1);
        Score.color = origTextCol * (1.0f - scoreHighLight) + Color.red * scoreHighLight;
    }

    private void Update() {
        if (scoreHighLight > 0) {
            // Fades from 1 to 0 over highLightTimeSec, which is 3 seconds by default.
            scoreHighLight -= Time.deltaTime / highLightTimeSec;
            if (scoreHighLight < 0) {
                // Clamped so the last frame restores the exact original scale and color.
                scoreHighLight = 0;
            }
            HighLightScore();
        }
    }
}
