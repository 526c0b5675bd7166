/*
 * Displays one selectable item cell on the equipment page. SetData stores the item, refreshes the
 * remove button's enabled state, and draws either an empty cell or a thumbnail. A filled cell also
 * shows a status image, a costume or goods panel, and an equipped badge. Tap, long-tap and remove
 * handlers are wired separately through SetEvent and SetRemoveClick. Selection is kept only as the
 * active state of the SprSelect child, which BlnIsSelect reads back. DataClone and PointClear are
 * shortcuts that call SetData with another cell's item or with null.
 */
using UnityEngine;

// 装備ページのアイテム
public class CollectionPartsItem : MonoBehaviour
{
	private enum DISP_TYPE
	{
		STATUS,							//!< 周辺装備可能ステータス
		POINT,							//!< 上昇ステータス
	}

	public enum INFO_TYPE
	{
		NONE,
		NEW,
		FAVORITE,
		EQUIP,
	}

	private UserItemData _customItem;
	
	// アイテム
	public UserItemData 	CustomItem	{ get { return _customItem; } }
	// 選択中かどうか
	public bool				BlnIsSelect	{ get { return transform.FindChild("SprSelect").gameObject.activeSelf; } }
	
	#region public
	
	//! データセット
	public void SetData(UserItemData item, int selectUnit = 0)
	{
		UISprite SprInfo 						= transform.FindChild("SprInfo").GetComponent<UISprite>();
		UISprite SprEquipIcon 					= transform.FindChild("SprEquipIcon").GetComponent<UISprite>();
		Transform EquipIconRoot					= transform.FindChild("SprEquipIcon");
		Transform RootCostume					= transform.FindChild("RootCostume");
		Transform RootGoods						= transform.FindChild("RootGoods");
		Transform RootIcon						= transform.FindChild("RootIcon");

		// アイテムデータ入れ替え
		_customItem = item;
		
		// 剥がす
		SetRemoveEnable();

		// データが設定されているのかどうか
		if(_customItem == null)
		{
			SprInfo.spriteName = string.Empty;
			RootCostume.gameObject.SetActive(false);
			RootGoods.gameObject.SetActive(false);
			EquipIconRoot.gameObject.SetActive(false);
			RootIcon.gameObject.SetActive(false);
		}
		else
		{
			RootIcon.gameObject.SetActive(true);
			ItemUtility.CreateThumbnail(RootIcon, item.GetItemBase());

			// 増減ステータスの設定
			SprInfo.spriteName = _customItem.StatusImage();
			
			RootCostume.gameObject.SetActive(_customItem.IsCostume());
			RootGoods.gameObject.SetActive(!_customItem.IsCostume());
			
			// 見た目
			if(item.IsCostume())
			{
				UISprite sprStatus				= RootCostume.FindChild("SprStatus").GetComponent<UISprite>();
				UILabel lblStatus 				= RootCostume.FindChild("LblStatus").GetComponent<UILabel>();
				sprStatus.spriteName			= _customItem.GetItemBase().MasterMusicAttributeData.SmallIconMusicAttribute;
				lblStatus.text					= _customItem.GetItemBase().ValueParameter.ToString();
			}
			else
			{
				UISprite sprRare				= RootGoods.FindChild("SprRare").GetComponent<UISprite>();
				sprRare.spriteName				= _customItem.GetItemBase().RareImage;
			}
			
			// 装備中かどうか
			EquipIconRoot.gameObject.SetActive(_customItem.IsEquip(0));
			
			if(_customItem.IsEquip(0))
			{
				// 他のユニットが装備中
				if(!_customItem.IsEquip(selectUnit))
				{
					SprEquipIcon.spriteName = _customItem.GetItemBase().EquipOtherUnitImage;
				}
				else
				{
					SprEquipIcon.spriteName = _customItem.GetItemBase().EquipUnitImage;
				}
				//  既におかれている可能性があるのでTimeを0に
				EquipIconRoot.gameObject.animation["EquipIcon"].time = 0.0f;
			}
		}
	}
	
	public void SetEvent(EventDelegate tap = null, EventDelegate longtap = null)
	{
		setIconClick(tap);
		setIconLongTap(longtap);
	}
	
	// データのクローンを行う
	public void DataClone(CollectionPartsItem parts)
	{
		// Only the item is copied. The selection state, event handlers and original selectUnit are
		// not carried over.
		SetData(parts.CustomItem);
	}
	
	// ポイントの削除
	public void PointClear()
	{
		// ポイントの初期化
		SetData(null);
	}
	
	// 中心点の選択
	public void SelectOn() { SelectChange(true); }
	public void SelectOff() { SelectChange(false); }
		
	//! 選択中のオン・オフ設定
	private void SelectChange(bool onoff)
	{
		GameObject SprSelect = transform.FindChild("SprSelect").gameObject;
		SprSelect.SetActive(onoff);
	}
	
	#endregion
	
	#region private

	// iconクリック
	private void setIconClick(EventDelegate eve)
	{
		// クリック設定
		CustomButton btn = transform.FindChild("SprBackIcon").GetComponent<CustomButton>();
		// Clearing first so that repeated SetEvent calls replace the tap handler; null leaves the
		// icon with no tap action.
		btn.onClick.Clear();
		if(eve != null)
		{
			btn.onClick.Add(eve);
		}
	}
	
	// iconロングタップ
	private void setIconLongTap(EventDelegate lng)
	{
		// クリック設定
		CustomButton btn = transform.FindChild("SprBackIcon").GetComponent<CustomButton>();
		// Long-tap handlers live in a separate list on the same SprBackIcon button, so they are
		// cleared and replaced independently of taps.
		btn.onLongTap.Clear();
		if(lng != null)
		{
			btn.onLongTap.Add(lng);
		}
	}

	public void SetRemoveClick(EventDelegate eve)
	{
		GameObject obj = transform.FindChild("SprRemove").gameObject;
		// Calling this makes the remove button visible as a side effect. SetRemoveEnable elsewhere
		// preserves whatever visibility is in place at that point.
		obj.SetActive(true);
		
		CustomButton btn = obj.transform.GetComponent<CustomButton>();
		btn.onClick.Clear();
		if(eve != null)
		{
			btn.onClick.Add(eve);
		}
	}

	// 操作ボタンを使えるようにする
	private void SetRemoveEnable()
	{
		GameObject obj = transform.FindChild("SprRemove").gameObject;
		bool blnOp = obj.activeSelf;
		// The object is activated only around SetEnable and then returned to its earlier active
		// state, so the button's visibility is left as it was.
		obj.SetActive(true);
		CustomButton btn = obj.transform.GetComponent<CustomButton>();
		// The remove button is enabled only while the cell holds an item.
		btn.SetEnable(_customItem != null);
		obj.SetActive(blnOp);
	}

	public void setSe(CustomButton.SEType type)
	{
		CustomButton btn = transform.FindChild("SprBackIcon").GetComponent<CustomButton>();
		btn.SetSeType(type);
	}
	
	#endregion
}
