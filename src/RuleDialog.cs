/*
 * Sets up a two-button agree/disagree dialog and offers two public methods that pass the agreement
 * URLs to Application.OpenURL.
 */
using UnityEngine;

public class RuleDialog : DialogBase {

	protected override void initialization() {
		_intDialogHeight = 525;

		_enumButtonType = DialogButtonType.Double;
		_strButton1 = BUTTON_AGREE;
		_strButton2 = BUTTON_DISAGREE;
	}

	public void OpenURL() {
		Application.OpenURL(AppConstant.URL_AGREEMENTS);
	}

	public void OpenCrystalURL() {
		Application.OpenURL(AppConstant.URL_CRYSTAL_AGREEMENTS);
	}

}
