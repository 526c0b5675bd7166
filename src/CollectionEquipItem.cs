/*
 * Shows the item equipped in one slot (pid) for a character, or for goods unit 1 when unitid is 0.
 * The thumbnail and title icon are filled in, and either the costume panel (attribute icon and
 * value) or the goods panel (rarity sprite) is shown. A NEW mark appears when a new item in that
 * slot has the same costume kind as the equipped one. SetData stores the slot, refreshes via
 * UpdateData, and replaces the click handler on SprBack. UpdateData can be called again alone to
 * refresh after equipment changes.
 */
using UnityEngine;
using System.Collections.Generic;

// 装備(詳細)のアイテム
public class CollectionEquipItem : MonoBehaviour
{
	private UserItemData _customItem;
	/// <summary>
	/// SetData sets the slot before calling UpdateData, which reads this field.
	/// </summary>
	private int _intPid;		//!< 装備箇所
	
	// アイテム
	public UserItemData 	CustomItem	{ get { return _customItem; } }
	public int 	IntPid					{ get { return _intPid; } }
	
	// 初期化
	public void SetData(int unitid, int cid, int pid, EventDelegate iconclick = null)
	{
		// 箇所
		_intPid = pid;		
		// データ設定
		UpdateData(unitid, cid);
		// クリック設定
		CustomButton btn = transform.FindChild("SprBack").GetComponent<CustomButton>();
		// Clearing before adding means repeated SetData calls replace the handler instead of
		// stacking them.
		btn.onClick.Clear();
		if(iconclick != null)
		{
			btn.onClick.Add(iconclick);
		}
	}

	// 更新
	public void UpdateData(int unitid, int cid)
	{
		UISprite SprTitleIcon						= transform.FindChild("SprTitleIcon").GetComponent<UISprite>();
		Transform RootIcon						= transform.FindChild("RootIcon");
		Transform RootCostume					= transform.FindChild("RootCostume");
		Transform RootGoods						= transform.FindChild("RootGoods");
		Transform RootNewMark					= transform.FindChild("RootNewMark");

		if(RootNewMark != null)
		{
			// The NEW mark is hidden up front and shown again only by the check at the end.
			RootNewMark.gameObject.SetActive(false);
		}

		// データ取得
		if(unitid == 0)
		{
			// A unitid of 0 reads the goods equipment of unit 1 and ignores cid for the lookup,
			// though cid is still used for the NEW check below.
			_customItem = DataManager.GetUserGoodsEquipmentData().GetUnit(1).ItemData((short)_intPid);
		}
		else
		{
			_customItem = DataManager.GetCharacterEquipmentData().GetChara(unitid, cid).ItemData((short)_intPid);
		}
		
		// With no item in the slot, every sub-panel is hidden and the NEW check is skipped.
		if(_customItem == null)
		{
			// サムネイルアイコン
			SprTitleIcon.spriteName = string.Empty;
			
			RootIcon.gameObject.SetActive(false);
			RootCostume.gameObject.SetActive(false);
			RootGoods.gameObject.SetActive(false);
			RootNewMark.gameObject.SetActive(false);
			
			return;
		}
		
		// サムネイルアイコン
		SprTitleIcon.spriteName = _customItem.GetItemBase().TitleIconImage;
			
		// Exactly one of the costume or goods panels is active, based on IsCostume.
		RootCostume.gameObject.SetActive(_customItem.IsCostume());
		RootGoods.gameObject.SetActive(!_customItem.IsCostume());
		RootIcon.gameObject.SetActive(true);
		ItemUtility.CreateThumbnail(RootIcon, _customItem.GetItemBase());
		
		// 見た目
		if(_customItem.IsCostume())
		{
			UISprite sprStatus				= RootCostume.FindChild("SprStatusIcon").GetComponent<UISprite>();
			UILabel lblStatus 				= RootCostume.FindChild("LblStatus").GetComponent<UILabel>();
			sprStatus.spriteName			= _customItem.GetItemBase().MasterMusicAttributeData.SmallIconMusicAttribute;
			lblStatus.text					= _customItem.GetItemBase().ValueParameter.ToString();
		}
		else
		{
			UISprite sprRare				= RootGoods.FindChild("SprRare").GetComponent<UISprite>();
			sprRare.spriteName				= _customItem.GetItemBase().RareImage;
		}
		
		// NEW
		List<UserItemData> lstData = DataManager.GetUserItemData().GetItemList((short)cid, (short)_intPid);
		if(lstData != null)
		{
			foreach(UserItemData data in lstData)
			{
				// NEWがついてる
				if(data.IsNew())
				{
					// NEWがつけられるのは衣装か道具外なものかどうか
					if(_customItem.IsCostume() == data.IsCostume())
					{
						// Example: a costume is equipped and the slot list holds a new goods item
						// and a new costume. The goods item is skipped and the costume turns the
						// mark on.
						RootNewMark.gameObject.SetActive(true);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the sound type of the SprBack button.
	/// </summary>
	public void setSE(CustomButton.SEType type)
	{
		CustomButton btn = transform.FindChild("SprBack").GetComponent<CustomButton>();
		btn.SetSeType(type);
	}
}
