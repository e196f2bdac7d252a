/*
 * Shows one card as its value in text plus up to seven point icons, and rebuilds them each time
 * InitializeCard runs. The model card comes from the serialized startValue unless a non-negative
 * value is passed, which also overwrites startValue. Clicks raise OnClick with the card itself,
 * and Select scales the card and recolours its border. Inspector edits set a dirty flag that
 * Update turns into a rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card on the screen!
/// </summary>
public class CardUI : MonoBehaviour {

	public Take5Model.Card card { get; private set; }
	public int Value => this.card.value;
	public int Points => this.card.points;

	public delegate void OnSelectDelegate(CardUI sender);
	public event OnSelectDelegate OnClick;

	public float SelectScale = 1.2f;

	[SerializeField] private int startValue;

	public Text CardText;
	public GameObject ImagePrefab;

	public Canvas CardFront;

	public MeshRenderer borderRenderer;
	public Color SelectColor;

	bool dirty;

	List<GameObject> createdImages;


	void OnMouseDown() {
		if (OnClick != null) {
			OnClick(this);
		}
	}

	public void Select(bool select) {
		if (select) {
			transform.localScale = new Vector3(SelectScale, SelectScale, 1);
			borderRenderer.material.color = SelectColor;
		}
		else {
			transform.localScale = new Vector3(1, 1, 1);
			borderRenderer.material.color = Color.white;
		}
	}

	public void InitializeCard(int value = -1) {
		if (value < 0) {
			this.card = new Take5Model.Card(this.startValue);
		}
		else {
			this.card = new Take5Model.Card(value);
			this.startValue = value;
		}

		// Icons from an earlier call are destroyed so that repeated initialisation does not stack
		// them.
		if (createdImages == null) {
			createdImages = new List<GameObject>();
		}
		else {
			foreach (GameObject g in createdImages) {
				Debug.Log("Destroying " + g);
				Destroy(g);
			}
			createdImages.Clear();
		}

		this.CardText.text = this.Value.ToString();
		// Points fill rows of 3, 2 and 2 icons. For example, 4 points give top 3, mid 1 and bottom
		// -1, which CreateRow skips. Anything above 7 points still shows 7 icons.
		int top = Mathf.Min(3, this.Points);
		int mid = Mathf.Min(2, this.Points - 3);
		int bottom = Mathf.Min(2, this.Points - 5);
		CreateRow(top, 1);
		CreateRow(mid, -2);
		CreateRow(bottom, -5);
	}

	private void CreateRow(int numIcons, float yOffset) {
		if (numIcons <= 0) {
			return;
		}
		for (int i = 0; i < numIcons; i++) {
			GameObject obj = Instantiate(ImagePrefab, CardFront.transform);
			// Icons are centred on x = 0 with a spacing of 3. For 3 icons, i - 1 gives x = -3, 0
			// and 3.
			obj.GetComponent<RectTransform>().localPosition = new Vector3((i - (numIcons-1) / 2f) * 3, yOffset, 0);
			createdImages.Add(obj);
		}
	}

	/// <summary>
	/// Only marks the card; the rebuild happens in the next Update.
	/// </summary>
	void OnValidate() {
		this.dirty = true;
	}

	// Use this for initialization
	void Start() {
		// Skips initialisation when InitializeCard was already called with an explicit value
		// before Start.
		if (this.card == null) {
			this.InitializeCard();
		}
	}

	// Update is called once per frame
	void Update() {
		if (this.dirty) {
			this.InitializeCard();
			this.dirty = false;
		}
	}
}
