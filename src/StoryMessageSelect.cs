/*
 * Fills one story choice entry by setting its message label and replacing the back sprite's click
 * handlers with the given callback.
 */
using UnityEngine;

public class StoryMessageSelect : MonoBehaviour {

	public void SetData(string message, EventDelegate selectclick) {
		UILabel selectmessage = transform.FindChild("LblMessage").GetComponent<UILabel>();
		CustomButton selectbutton = transform.FindChild("SprBack").GetComponent<CustomButton>();

		selectmessage.text = message;

		// Clearing first stops handlers from piling up when SetData is called again, and a null
		// callback leaves the button with no handler.
		selectbutton.onClick.Clear();
		if (selectclick != null) {
			selectbutton.onClick.Add(selectclick);
		}
	}
}
