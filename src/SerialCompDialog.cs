/*
 * Dialog that shows one granted item with its name, count and, for costume or goods items, a
 * thumbnail. A costume grant also sends a KPI event, and the single center button closes the
 * dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// シリアルコード入力完了ダイアログ
/// </summary>
public class SerialCompDialog : DialogBase
{
	public SerialCompDialog ()
	{
	}
	
	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	protected override void initialization () 
	{
		_intDialogHeight	= 500;
		_strTitle			= "アイテム獲得";
		_strMsg				= "\n\nアイテムを獲得しました。";
		_enumButtonType		= DialogButtonType.Single;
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
		case DialogButtonPosition.Center:
			CloseDialog ();
			break;
		}
	}

	public void SetData(UserInfoData info)
	{
		// The prefab must contain these children under DialogBase/RootMain, because each lookup
		// result is used without a null check.
		Transform root = transform.FindChild("DialogBase/RootMain");

		UILabel lblItemName 	= root.FindChild("LblItemName").GetComponent<UILabel>();
		UILabel lblCount 		= root.FindChild("LblCount").GetComponent<UILabel>();
		Transform rootIcon 		= root.FindChild("RootIcon");

		// sendKpiEvent
		if(info.GetDataType() == ContentData.EnumItemDataType.TypeItemCostume)
		{
			// The event is sent on every SetData call with a costume, so calling it twice reports
			// the grant twice.
			AppConstant.SendKpiEvent(
				AppConstant.GetItemEventID(info.MasterCostume)
			);
		}

		lblCount.text		= info.Num.ToString();
		lblItemName.text	= info.GetItemBase().Name;

		// Other item types get a name and a count but no icon.
		switch(info.GetDataType())
		{
		case ContentData.EnumItemDataType.TypeItemCostume:
		case ContentData.EnumItemDataType.TypeItemGoods:
			ItemUtility.CreateThumbnail(rootIcon, info.GetItemBase());
			break;
		}
	}
}
