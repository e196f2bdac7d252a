/*
 * Shows a message that grows from smallScale to full size over animTime seconds. It then stays for
 * showTime, shrinks back, and deactivates its own object. ShowText sets the text and starts the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviour
{
	public float smallScale = 0.5f;
	public float animTime = 0.5f;
	public float showTime = 1.0f;

	private float currentScale = 1.0f;
	public Text text;

	public void ShowText(string message)
	{
		text.text = message;
		gameObject.SetActive(true);
		
		currentScale = smallScale;
		SetScale(currentScale);
		StartCoroutine(Animate());
	}

	void SetScale(float scale)
	{
		gameObject.transform.localScale = scale * new Vector3(1, 1, 1);
	}

	IEnumerator Animate()
	{
		float time = 0;
		while (time < animTime)
		{
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
			float t = Mathf.Min(time / animTime, 1.0f);
			// Linear blend: with smallScale 0.5, halfway through (t = 0.5) the scale is 0.5 + 0.5
			// × 0.5 = 0.75.
			SetScale(t + (1 - t) * smallScale);
		}

		yield return new WaitForSeconds(showTime);;
		
		time = 0;
		while (time < animTime)
		{
			time += Time.deltaTime;
			float t = Mathf.Min(time / animTime, 1.0f);
			SetScale((1 - t) + t * smallScale);
			yield return new WaitForEndOfFrame();
		}
		
		gameObject.SetActive(false);

	}
}
