/*
 * Shows the user's own inviting code and takes a code typed by the user. Right sends that code to
 * the server and Left closes. After a successful reply, a completion dialog opens for the first
 * new info entry, if any, and this dialog closes.
 */
using UnityEngine;

public class InviteCodeDialog : DialogBase 
{
	private const string PREFAB_COMP = "Prefabs/Option/SerialCompDialog";

	protected override void initialization()
	{
		_intDialogHeight = 600;
		_strTitle = "招待コード入力";
		_strMsg = "\n\n\nこのコードを友だちが入力すると\nクリスタル５個をプレゼント！\n（１人につき５個、最大３０人まで）\n\n招待コードの入力はこちら\n\n\n\n招待コードを入力すると\nお互いにクリスタル５個をプレゼント！";
		_strNotes = "\n\n\n\n\n\n\n\n※入力は１回のみ有効です。";
		transform.FindChild("DialogBase/RootMain/SprOutput/LblOutput").GetComponent<UILabel>().text = DataManager.GetUserBasicSimpleData().InvitingCode;
		_enumButtonType = DialogButtonType.Double;
	}
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		switch (pos) {
		case DialogButtonPosition.Right:
			string input = transform.FindChild("DialogBase/RootMain/TxtInput/LblInput").GetComponent<UILabel>().text;
			GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
			// Empty input returns with no sound and leaves the dialog open.
			if (string.Empty.Equals(input)) { return; }

			Connect405SignifyConfirmInvitingCode.StartConnection(input, apiCallback);

			break;
		case DialogButtonPosition.Left:
			CloseDialog();

			break;
		}
	}

	private void apiCallback()
	{
		if (!ConnectErrorCheckUtility.Check405Error()) { return; }

		// Only the first entry of the new list is shown, even if several arrived.
		if (DataManager.GetUserInfoData().GetNewList().Count > 0) {
			UserInfoData newFriend = DataManager.GetUserInfoData().GetNewList()[0];
			SerialCompDialog dlg = DialogUtil.OpenDialog<SerialCompDialog>(PREFAB_COMP, false);
			dlg.SetData(newFriend);
		}
		CloseDialog();
	}

	protected override void onDestroy()
	{
	}
}
