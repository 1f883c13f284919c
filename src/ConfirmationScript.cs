/*
 * A modal yes/no panel. Showing it activates its object. A button click, or a Submit or Cancel
 * press from either player, then reports the answer through OnConfimrationClick and hides the
 * panel, but only while the in-game menu is closed.
 */
using UnityEngine;
using Rewired;
using TMPro;

public class ConfirmationScript : MonoBehaviour
{
	public delegate void ConfimrationPannelDelegate(bool confirm);
	public ConfimrationPannelDelegate OnConfimrationClick;

	public TextMeshProUGUI textField;


	public void ShowConfirmationPanel(string text = "")
	{
		gameObject.SetActive(true);

		// A null or empty text keeps whatever text the field already shows.
		if(!string.IsNullOrEmpty(text))
		{
			textField.text = text;
		}

	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	public void YesClick()
	{
		if(GameMenu.Open==false)
		{
			OnConfimrationClick(true);
			gameObject.SetActive(false);
		}
	}

	public void NoClick()
	{
		if(GameMenu.Open==false)
		{
			OnConfimrationClick(false);
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// Update runs only while this object is active, so these buttons are read only while the
		// panel is shown.
		if(PressureInputManager.PlayerOne.GetButtonDown("Cancel") || PressureInputManager.PlayerTwo.GetButtonDown("Cancel"))
		{
			NoClick();
		}
		if(PressureInputManager.PlayerOne.GetButtonDown("Submit") || PressureInputManager.PlayerTwo.GetButtonDown("Submit"))
		{
			YesClick();
		}
	}
}
