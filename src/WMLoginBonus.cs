/*
 * Shows the weekly challenge reward notice, filled from DataManager's reward data during
 * initialization. The reward appears either as an icon sprite or as an item thumbnail, together
 * with a count and a class name. Unlike LoginBonus, there is no staged animation: _blnOpenEnd is
 * set as soon as the data is filled in, so the close button works immediately. initialization also
 * assigns m_actButtonClick so that it closes the dialog.
 */
using UnityEngine;

public class WMLoginBonus : DialogBase
{
	private const string ANIM_NAME = "DialogOpen";

	private System.Action			_actCallBack;
	private bool					_blnOpenEnd = false;
	/// <summary>
	/// These serialized references may be left unassigned, and SetData checks each one before use.
	/// </summary>
	[SerializeField]private UISprite			sprIcon;
	[SerializeField]private UILabel				lblCount;
	[SerializeField]private ItemThumbnail		thumItem;
	[SerializeField]private UILabel				lblClassName;

	protected override void initialization()
	{
		_intDialogHeight = 540;
		_strTitle 	= "週間チャレンジ報酬";
		_strMsg		= "先週の週間チャレンジ報酬が届いています。\n「お知らせ」よりお受け取りください。";
		_enumButtonType = DialogButtonType.Single;
		m_actButtonClick =  (d,o,p) => { 
			CloseDialog();
		};
		setItem();
	}
	
	public void SetCallBack(System.Action act)
	{
		_actCallBack = act;
	}
	
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		if (!_blnOpenEnd) {
			GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
			return;
		}

		switch(pos){
		case DialogButtonPosition.Center:
			CloseDialog();
			break;
		}
	}
	
	protected override void onDestroy()
	{
		if (_actCallBack != null)
			_actCallBack();
	}
	
	/// <summary>
	/// アイテムを追加し、ログインボーナスを演出
	/// </summary>
	private void setItem()
	{
		UserWeekryMissionRemunerationData logindata = DataManager.GetUserWeekryMissionRemunerationData();
		SetData(logindata);
		_blnOpenEnd = true;
	}
	
	public void SetData(UserWeekryMissionRemunerationData logindata)
	{
		var icon = logindata.IconImage;
		// A non-empty IconImage shows the icon sprite and hides the thumbnail. An empty one shows
		// a thumbnail built from Cid, Pid and IdItem, and hides the sprite.
		if(	!icon.Equals(string.Empty) )
		{
			if(sprIcon != null)
			{
				sprIcon.gameObject.SetActive(true);
				sprIcon.spriteName = icon;
			}
			if(thumItem != null) thumItem.gameObject.SetActive(false);
		}
		else
		{
			if(thumItem != null)
			{
				thumItem.gameObject.SetActive(true);
				var itemData = new MasterCostumeData(
					logindata.Cid,
					logindata.Pid,
					logindata.IdItem,1
				);
				thumItem.SetData(itemData);
			}
			if(sprIcon != null) sprIcon.gameObject.SetActive(false);
		}

		// The count is shown with a "×" prefix; for example, a Num of 5 displays as "×5".
		if(lblCount != null)		lblCount.text = "×" + logindata.Num;
		if(lblClassName != null)	lblClassName.text = logindata.GetClassName ();
	}

}
