/*
 * Name entry dialog used both before and after the tutorial. Before it ends there is one button:
 * the Center case sends the name with values saved in PlayerPrefs during the tutorial to create
 * the user, then reloads user info. Afterwards there are two buttons, and Right sends a plain
 * rename. Both requests check that the name has 1 to 8 characters. Each success path runs the
 * optional callback and closes the dialog; a failed error check leaves it open.
 */
using UnityEngine;

public class NameChangeDialog : DialogBase 
{
	/// <summary>
	/// Set through SetCallBack; a null value just skips the call.
	/// </summary>
	private System.Action _actCallBack = null;
	/// <summary>
	/// Character id sent with user creation; it stays 0 unless SetSelectIdRank is called first.
	/// </summary>
	private int _intSelectCid = 0;

	protected override void initialization()
	{
		_intDialogHeight = 400;
		_strTitle = "名前入力";
		_strMsg = "\n\n名前を入力して下さい。";
		if (!DataManager.GetUserFlagData().IsTutorialEnd) {
			_enumButtonType = DialogButtonType.Single;
			_strMsg += "\n名前はあとから変更することも可能です。";
		}
		else {
			_enumButtonType = DialogButtonType.Double;
		}
	}
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		// Line breaks are removed before the checks, so "ab\ncd" counts as 4 characters.
		string input = transform.FindChild("DialogBase/RootMain/TxtInput/LblInput").GetComponent<UILabel>().text.Replace("\n", string.Empty);

		switch (pos) {
		case DialogButtonPosition.Right:
			if (string.Empty.Equals(input)) { GetCustomButton(pos).SetSeType(CustomButton.SEType.None); return; }
			// Length is counted in UTF-16 code units; a 9-character name opens an error dialog and
			// sends nothing.
			if (input.Length > 8) {
				GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
				DialogUtil.OpenDefaultDialogError("エラー", "\n\nお名前は8文字以内で入力をお願いします。", null);
				return;
			}

			Connect351UpdateChangeName.StartConnection(input, apiChangeCallback);

			break;
		case DialogButtonPosition.Center:
			if (string.Empty.Equals(input)) { GetCustomButton(pos).SetSeType(CustomButton.SEType.None); return; }
			if (input.Length > 8) {
				GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
				DialogUtil.OpenDefaultDialogError("エラー", "\n\nお名前は8文字以内で入力をお願いします。", null);
				return;
			}
			// Every tutorial value goes through getIntFromPP, so a key that was never saved is
			// sent as -1.
			Connect402SignifyCreateUserDate.StartConnection(
				input, _intSelectCid, getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.RANK),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_CID),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_PID),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_ID),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_1),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_1),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_1),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_2),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_2),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_2),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_3),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_3),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_3),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_4),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_4),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_4),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_5),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_5),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_5),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_6),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_6),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_6),
				apiNewCallback
			);

			break;
		case DialogButtonPosition.Left:
			CloseDialog();

			break;
		}
	}
	private void apiChangeCallback()
	{
		// On error the dialog stays open and the callback is not run.
		if (!ConnectErrorCheckUtility.Check351Error()) { return; }

		if (_actCallBack != null) {
			_actCallBack();
		}
		CloseDialog();
	}
	private void apiNewCallback()
	{
		if (!ConnectErrorCheckUtility.Check402Error()) { return; }

		int costumeCid = getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_CID);
		// The item event is sent only for a saved positive costume id; an unsaved id reads -1 and
		// is skipped.
		if (0 < costumeCid)
		{
			AppConstant.SendKpiEvent(AppConstant.GetItemEventID(
				(short)costumeCid,
				(short)getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_PID),
				getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_ID),
				1 //ゲームスタート時のみの個数
			));
		}

		AppConstant.SendKpiEvent(29786);

		//名前入力後、キャラクター選択のダイアログを飛ばして次に行くため
		//デフォルトキャラクター保存通信完了時に改めてデータ取得して通信の整合性担保
		Connect201ReceiveUserInfos.StartConnection(apiGetInfoCallback);
	}
	private void apiGetInfoCallback(){
		if (_actCallBack != null) {
			_actCallBack();
		}
		CloseDialog();
	}

	public void SetCallBack(System.Action act)
	{
		_actCallBack = act;
	}

	public void SetSelectIdRank(int cid)
	{
		_intSelectCid = cid;
	}

	/// <summary>
	/// Returns the saved int, or -1 when the key was never saved.
	/// </summary>
	private int getIntFromPP(PlayerPrefsWrapper.EnumTutorialScore data)
	{
		bool isSave = false;
		int value = PlayerPrefsWrapper.WrapPPrefs.GetInt<PlayerPrefsWrapper.EnumTutorialScore>(data, out isSave);
		if (isSave) { return value; }
		return -1;
	}

	protected override void onDestroy()
	{
	}

}
