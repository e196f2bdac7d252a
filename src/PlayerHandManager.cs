/*
 * Mirrors the local player's hand: a Take5Model.PlayerHand holds the card values, while
 * cardObjects holds the matching GameObjects. Adding or removing a card updates both, subscribes
 * or unsubscribes its click handler, and lays the hand out again in sorted order. Clicks highlight
 * one card and raise OnCardSelect unless selection is disabled. AddCard needs Start to have run,
 * because hand and cardObjects are created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHandManager : MonoBehaviour {

    public delegate void OnSelectDelegate(CardUI sender);
    public event OnSelectDelegate OnCardSelect;

    public RowManager row;

    public GameObject playerStackObject;

    public GameObject CardPrefab;

    private Take5Model.PlayerHand hand;
    private List<GameObject> cardObjects;
    private CardUI selected;
    private bool canSelect = true;
    public bool CanSelect {
        get { return canSelect; }
        set {
            canSelect = value;
            if (!canSelect) {
                DeselectCard();
            }
        }
    }

    public int NumCards {
        get { return hand.NumCards; }
    }

    // Use this for initialization
    void Start() {
        hand = new Take5Model.PlayerHand();
        cardObjects = new List<GameObject>();

    }

    public void AddCard(CardUI card) {
        hand.GiveCard(card.card);
        cardObjects.Add(card.gameObject);
        card.OnClick += CardClicked;
        DisplayCards();
    }

    /// <summary>
    /// Returns the removed CardUI, or null if the value is not in the hand. The GameObject is
    /// neither destroyed nor reparented here; it is handed to the caller.
    /// </summary>
    public CardUI RemoveCard(int value) {
        if (hand.HasCardValue(value)) {
            hand.RemoveCardByValue(value);
            CardUI card = null;
            for (int i = 0; i < this.cardObjects.Count; i++) {
                if (this.cardObjects[i].GetComponent<CardUI>().Value == value) {
                    card = this.cardObjects[i].GetComponent<CardUI>();
                    break;
                }
            }
            if (card != null) {
                cardObjects.Remove(card.gameObject);
                card.OnClick -= CardClicked;
                DisplayCards();
            } else {
                Debug.Log("PlayerHandManager: trying to remove nonexisting card!");
            }
            return card;
        } else {
            Debug.Log("PlayerHandManager: trying to remove a card that is not in hand: " + value);
            return null;
        }
    }

    private void DeselectCard() {
        if (selected != null) {
            selected.Select(false);
            selected = null;
        }
    }

    /// <summary>
    /// Clicks are ignored while selection is off. Clicking the card that is already selected
    /// selects it again and raises OnCardSelect again.
    /// </summary>
    public void CardClicked(CardUI card) {
        if (!canSelect) { return; }

        if (selected != null) {
            selected.Select(false);
        }
        selected = card;
        if (card != null) {
            card.Select(true);
            if (OnCardSelect != null) {
                OnCardSelect(card);
            }
        }
    }

    private void DisplayCards() {
        hand.SortCards();

        for (int i = 0; i < this.cardObjects.Count; i++) {
            // Position comes from the sorted model index rather than list order, so cards appear
            // sorted. With 4 cards, (pos - 1.5) * 1.2 gives x = -1.8, -0.6, 0.6 and 1.8.
            int pos = hand.CardIndex(this.cardObjects[i].GetComponent<CardUI>().Value);
            // Reparenting makes the target position local to the hand.
            this.cardObjects[i].transform.parent = transform;
            this.cardObjects[i].GetComponent<MoveTo>().MoveToPositionRotation(new Vector3((pos - (hand.NumCards - 1) / 2f) * 1.2f, 0, 0), Quaternion.identity, 1f);
        }
    }

}
