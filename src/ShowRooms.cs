using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby's list of open rooms: codes are collected, then shown as one button each, whose press
/// joins that room.
/// </summary>
public class ShowRooms : MonoBehaviour
{
	public EnterRoom RoomButtonPrefab;
	public Transform Take5List;
	public Transform PokerList;

	private List<string> take5Codes = new List<string>();
	private List<string> pokerCodes = new List<string>();
	private List<GameObject> buttons = new List<GameObject>();

	public void AddTake5Room(string code)
	{
		take5Codes.Add(code);
	}

	public void AddPokerRoom(string code)
	{
		pokerCodes.Add(code);
	}

	// Replaces the buttons shown before with one for each collected code
	public void Show()
	{
		RemoveButtons();
		AddButtons(take5Codes, Take5List);
		AddButtons(pokerCodes, PokerList);
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		RemoveButtons();
		take5Codes.Clear();
		pokerCodes.Clear();
		gameObject.SetActive(false);
	}

	private void AddButtons(List<string> codes, Transform list)
	{
		foreach (string code in codes)
		{
			EnterRoom button = Instantiate(RoomButtonPrefab, list);
			button.buttonText.text = code;
			buttons.Add(button.gameObject);
		}
		codes.Clear();
	}

	private void RemoveButtons()
	{
		foreach (GameObject button in buttons)
		{
			Destroy(button);
		}
		buttons.Clear();
	}
}
