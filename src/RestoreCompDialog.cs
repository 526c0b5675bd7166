/*
 * Shows a one-button dialog whose output label holds the restore code from the user restore data,
 * and closes itself when that button is pressed.
 */
using UnityEngine;

public class RestoreCompDialog : DialogBase {
	protected override void initialization() {

		_intDialogHeight = 505;
		_strTitle = "引き継ぎコード発行";
		_strMsg = "\n他の端末へプレイしていたデータを\n引き継ぐことができます。下のコードを\n引き継ぐ端末の入力画面で入力して下さい。";
		_strNotes = "\n\n\n\n※発行された引き継ぎコードは36時間有効です。";

		UILabel label = transform.Find("DialogBase/RootMain/SprOutput/LblOutput").GetComponent<UILabel>();
		// The label is set once, during initialization, so later changes to the restore data do
		// not update it.
		label.text = DataManager.GetUserRestoreData().RestoreCode;

		_enumButtonType = DialogButtonType.Single;
	}

	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos) {
		CloseDialog();

		base.onButtonClick(obj, pos);
	}
}
