/*
 * Shows one Take5Model.Row as a line of card objects and tints its background when selected.
 * AddCard passes the card to the model first. A positive point result sends the existing card
 * objects to a target transform as a loose face-down pile, and the new card then starts the row.
 * Initialize can be repeated safely and is reached from Start, from AddCard and from BoardManager
 * right after instantiation.
 */
using System.Collections.Generic;
using UnityEngine;

public class RowManager : MonoBehaviour
{
    public Take5Model.Row row { get; private set; }
    public delegate void OnSelectRowDelegate(RowManager sender);
    public event OnSelectRowDelegate OnClick;
    public Color SelectColor;

    private Color defaultColor;

    private List<GameObject> cardObjects;
    private Material backgroundMaterial;

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    private void OnMouseDown()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
        Debug.Log("Row selected");
    }

    /// <summary>
    /// Returns the model's points for this placement. currentPoints continues the z stepping of the
    /// moved cards after ones already at the target.
    /// </summary>
    public int AddCard(CardUI card, Transform target, int currentPoints = 0)
    {
        if (row == null || cardObjects == null) { Initialize(); }

        int points = row.AddCard(card.card);
        if (points > 0)
        {
            MoveCardsTo(target, currentPoints);
            cardObjects.Clear();
        }
        cardObjects.Add(card.gameObject);
        // A card placed in a row no longer receives clicks because its collider is disabled.
        card.GetComponent<Collider>().enabled = false;
        DisplayCards();

        return points;
    }

    private void MoveCardsTo(Transform target, int posOffset) {
        int i = 0;
        foreach (GameObject g in cardObjects) {
            g.transform.parent = target;
            // Each card gets ±0.1 jitter in x and y, ±10 degrees of roll and a 180-degree turn
            // about y, with z stepped by 0.01 per card. For example, posOffset 3 and i 0 give z =
            // -0.03.
            g.GetComponent<MoveTo>().MoveToPositionRotation(new Vector3(Random.value * 0.2f - 0.1f, Random.value * 0.2f - 0.1f, -(posOffset + i)*0.01f), 
                Quaternion.Euler(0, 0, Random.value *20 - 10) * Quaternion.Euler(0, 180, 0), 1f);
            i++;
        }
    }

    private void DisplayCards()
    {
        for (int i = 0; i < this.cardObjects.Count; i++)
        {
            this.cardObjects[i].transform.parent = transform;
            this.cardObjects[i].GetComponent<MoveTo>().MoveToPositionRotation(new Vector3(i*1.2f, 0, 0), Quaternion.identity, 1f);
        }
    }

    public void Initialize() {
        if (row == null) {
            row = new Take5Model.Row();
        }
        if (cardObjects == null) {
            cardObjects = new List<GameObject>();
        }
        if (backgroundMaterial == null) {
            // The material instance is fetched once, and its starting colour is kept as the
            // deselected colour.
            backgroundMaterial = GetComponentInChildren<MeshRenderer>().material;
            defaultColor = backgroundMaterial.color;
        }
    }

    public void Select(bool select) {
        if (select) {
            backgroundMaterial.color = SelectColor;
        } else {
            backgroundMaterial.color = defaultColor;
        }
    }
}
