/*
 * Dialog that takes a serial code and sends it to the server. On a valid response it shows the
 * first newly granted item in a completion dialog and then closes itself.
 */
using System;
using UnityEngine;

/// <summary>
/// シリアルコード入力ダイアログ
/// </summary>
public class SerialCodeDialog : DialogBase
{
	private const string PREFAB_COMP = "Prefabs/Option/SerialCompDialog";

	public SerialCodeDialog ()
	{
	}
	
	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	protected override void initialization () 
	{
		_intDialogHeight	= 400;
		_strTitle			= "シリアルコード入力";
		_strMsg				= "\n\nシリアルコードを入力して下さい。";
		_enumButtonType		= DialogButtonType.Double;
	}
	
			
	//--------------------------------------------------------------------
	// Dialogの破棄時処理
	//--------------------------------------------------------------------
	protected override void onDestroy ()
	{
	}

	//--------------------------------------------------------------------
	// ボタンクリック
	//--------------------------------------------------------------------
	protected override void onButtonClick (GameObject obj, DialogButtonPosition pos)
	{
		switch(pos){
		case DialogButtonPosition.Right:
			// The right button's sound effect is turned off, and an empty input returns without a
			// request, leaving the dialog open.
			GetCustomButton(pos).SetSeType(CustomButton.SEType.None);

			// 入力テキスト取得
			string strInput = transform.FindChild("DialogBase/RootMain/TxtInput/LblInput").GetComponent<UILabel>().text;
			if(string.Empty.Equals(strInput))
			{
				return;
			}

			// apiCallback runs when this connection finishes.
			Connect404SignifyConfirmGiftCode.StartConnection(
				strInput,
				apiCallback
			);
			break;
		case DialogButtonPosition.Left:
			CloseDialog ();
			break;
		}
	}

	/// <summary>
	/// シリアルコード入力apiコールバック
	/// </summary>
	private void apiCallback()
	{
		// On an error the method returns early, so this dialog stays open.
		if(!ConnectErrorCheckUtility.Check404Error())
		{
			return;
		}

		// ⇒入力完了ダイアログ表示
		if(DataManager.GetUserInfoData().GetNewList().Count > 0)
		{
			// 獲得アイテムを取得
			UserInfoData info = DataManager.GetUserInfoData().GetNewList()[0];

			// 入力完了ダイアログ
			SerialCompDialog dialogSerialComp = DialogUtil.OpenDialog<SerialCompDialog>(PREFAB_COMP,false);
			// Only the first entry of the new list is shown, even if several items were granted.
			dialogSerialComp.SetData(info);
		}
		
		// Closes whether or not any new item was found.
		CloseDialog();
	}
}
