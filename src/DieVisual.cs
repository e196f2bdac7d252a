/*
 * Shows one die on screen: its value as text, a gray tint when hidden, a larger scale when clicked
 * to select, and an optional roll animation that flips through random values before settling on
 * the target. UpdateVisual copies a Die's state into the visual and clears any selection, and
 * rollDone lets callers wait until the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DieVisual : MonoBehaviour {
    public bool             selectable = true;  // set to false for dice which cannot be selected
    public float            selectionScale = 1.1f;
    public bool             rollDone { get; private set; } = true;

    public bool             selected { get; private set; } = false;

    private bool            hidden = false;
    private Image           image;
    private Text            text;
    private int             sides;
    private int             targetValue;        // target value at end of the roll animation
    private int             lastValue;          // used to select a different value during the roll animation


    // Start is called before the first frame update
    void Start() {
        image = GetComponent<Image>();
        // The value text is expected on the first child object.
        text = transform.GetChild(0).GetComponent<Text>();
    }

    public void Click() {
        if (selectable) {
            selected = !selected;
            ShowSelectedStatus();
        }
    }

    private void ShowSelectedStatus() {
        transform.localScale = new Vector3(1, 1, 1) * (selected ? selectionScale : 1.0f);
    }

    private void ShowHiddenStatus() {
        if (hidden) {
            image.color = Color.gray;
        }
        else {
            image.color = Color.white;
        }
    }

    private void SetValue(int value, bool roll) {
        // A value of zero or less means unknown and shows a question mark without rolling.
        if (value > 0) {
            targetValue = value;
            if (roll) {
                rollDone = false;
                StartCoroutine(RollDie());
            }
            else {
                text.text = value.ToString();
            }
        }
        else {
            text.text = "?";
        }
    }

    public void UpdateVisual(Die die, bool animate = false) {
        sides = die.sides;
        // Kept dice never animate, even when animate is true.
        SetValue(die.value, !die.kept && animate);
        selected = false;
        ShowSelectedStatus();
        hidden = die.hidden;
        ShowHiddenStatus();

    }

    private IEnumerator RollDie() {
        int     steps = Random.Range(4, 8);
        float   waitTime = 0.05f;


        // Starting from sides keeps the first draw anywhere in 1 to sides-1, since no draw can
        // reach it.
        lastValue = sides;
        for (int n = 0; n < steps; n++) {
            int nextVal = Random.Range(1, sides);
            // With sides 6 and last value 4, draws 1-3 stay and 4-5 become 5-6, so 4 never
            // repeats.
            if (nextVal >= lastValue) {  // skip the last drawn value so the shown value always changes
                nextVal += 1;
            }
            lastValue = nextVal;
            text.text = lastValue.ToString();
            yield return new WaitForSeconds(waitTime);
            // Each wait grows by up to 0.05 s, so the roll slows down.
            waitTime += Random.value * 0.05f;
        }
        text.text = targetValue.ToString();
        rollDone = true;
    }
}
