/*
 * Drives one player's panel: name, icon, a displayed score that counts up one point per delay
 * toward the real total with a shrinking pulse, and one card at the play point. ShowCard and
 * GetCard reuse that card while it stays parented to PlayPoint and otherwise instantiate a new
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{
	public Transform DiscardPile, PlayPoint;
	public CardUI cardPrefab;
	public Text ScoreText, NameText;
	public string PlayerName { get; private set; }
	public Image Icon;
	CardUI playedCard;

	int score;
	/// <summary>
	/// The real total; score only lags behind it for display.
	/// </summary>
	private int targetScore;
	public float scoreIncreaseDelaySec = 0.5f;
	private float nextScoreIncrease;
	public float scaleFactor = 1.5f;
	private float currentScale = 1f;
	private Vector3 origScale;

	// Start is called before the first frame update
	void Start()
	{
		ScoreText.text = "0";
		origScale = ScoreText.transform.localScale;
	}

	// Update is called once per frame
	void Update()
	{
		// At most one point per frame, so adding 3 with a 0.5s delay shows the last point about
		// one second after the first.
		if (score < targetScore && Time.time > nextScoreIncrease) {
			score++;
			ScoreText.text = score.ToString();
			nextScoreIncrease = Time.time + scoreIncreaseDelaySec;
			currentScale = scaleFactor;
		}

		if (currentScale > 1f) {
			// Shrinks one scale unit per second, so 1.5 returns to 1 in half a second.
			currentScale -= Time.deltaTime;
			if (currentScale < 1f) currentScale = 1f;
			ScoreText.transform.localScale = origScale * currentScale;
		}
	}

	public void SetName(string newName) {
		PlayerName = newName;
		NameText.text = newName;
	}

	public void SetIcon(Sprite sprite) {
		Icon.sprite = sprite;
	}

	public CardUI CreateCard(int value = -1) {
		playedCard = Instantiate(cardPrefab, PlayPoint);
		// Zero or less makes a face-down card by turning it 180 degrees.
		if (value <= 0) {
			playedCard.transform.rotation = Quaternion.Euler(0, 180, 0);
		} else {
			playedCard.InitializeCard(value);
		}

		return playedCard;
	}

	/// <summary>
	/// Returns the target, so callers see points before the counter catches up.
	/// </summary>
	public int GetScore() {
		return targetScore;
	}

	public void AddScore(int add) {
		targetScore += add;
	}

	public CardUI ShowCard(int value = -1) {
		if (value < 0) {
			// The integer overload excludes the upper bound, giving 1 to 103.
			value = Random.Range(1, 104);
		}

		// Reveal the card
		if (!OwnsCard()) {
			CreateCard(value);
		} else {
			playedCard.InitializeCard(value);
			playedCard.GetComponent<MoveTo>().MoveToRotation(Quaternion.identity, 0.5f);
		}

		return playedCard;
	}

	public bool OwnsCard() {
		// A card moved under any other parent no longer counts as owned.
		return playedCard != null && playedCard.transform.parent == PlayPoint;
	}

	public CardUI GetCard() {
		if (!OwnsCard()) {
			ShowCard();
		}

		return playedCard;
	}
}
