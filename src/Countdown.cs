/*
 * Counts a millisecond budget down each frame and shows the whole seconds left in the Text on the
 * same object, redrawing only when the second changes. With pressure on, the last five seconds
 * turn redder and larger and play the attached sound on each change. Hiding the text stops the
 * count, and SetCountdownMS restarts it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour {
	Text text;
	float msLeft = 30 * 1000;
	int lastTimeSec;

	bool counting = true;
	bool setPressure;

	AudioSource audios;

	void Awake() {
		text = GetComponent<Text>();
		audios = GetComponent<AudioSource>();
	}

	public void SetCountdownMS(int TimeLeft) {
		counting = true;
		msLeft = TimeLeft;
		SetText((int)(msLeft / 1000));
	}

	public void Show(bool show) {
		text.enabled = show;
		if (!show) {
			counting = false;
		}
	}

	public void Pressure(bool pressure) {
		setPressure = pressure;
	}

	void SetText(int sec) {
		text.text = "Time: " + sec;
		lastTimeSec = sec;
		if (sec > 5 || !setPressure) {
			text.color = Color.white;
			text.transform.localScale = new Vector3(1,1,1);
		}
		else {
			// At sec = 3, p = 0.6 (60% white, 40% red) and the scale is 1.2.
			float p = sec / 5f;
			float s = 1 + (5 - sec) * 0.1f;
			text.color = Color.white * p + Color.red * (1 - p);
			text.transform.localScale = new Vector3(s,s,s);
			audios.Play();
		}

	}

	void Update() {
		if (counting) {
			msLeft -= Time.deltaTime * 1000;
			int nowSec = (int)(msLeft / 1000);
			if (nowSec != lastTimeSec) {
				SetText(nowSec);
			}
			// Counting stops once msLeft reaches zero or below.
			counting = msLeft > 0;
		}
	}
}
