/*
 * Fills an item detail panel from the item's master data: thumbnail, attribute icon and name. For
 * costumes the panel shows the parameter value and an empty rarity sprite; for goods it shows the
 * rarity sprite and an empty value. A banner sprite is chosen by DETAIL_TYPE, either while
 * selecting or after equipping.
 */
using UnityEngine;

// 装備詳細
public class PartsItemDetail : MonoBehaviour
{
	public enum DETAIL_TYPE
	{
		SELECT,					//!< 装備選択中
		EQUIP,					//!< 装着後
	}

	public void SetData(UserItemData item, DETAIL_TYPE type)
	{
		// サムネイル
		ItemUtility.CreateThumbnail(transform.FindChild("RootIcon"), item.GetItemBase());
		
		// マスターデータから取得
		// 属性アイコンとか設定してあるよ
		transform.FindChild("SprStatusIcon").GetComponent<UISprite>().spriteName	= item.GetItemBase().MasterMusicAttributeData.SmallIconMusicAttribute;
		transform.FindChild("LblName").GetComponent<UILabel>().text = item.GetItemBase().Name;
		
		// Both strings start empty so that the field not used by this item kind is blanked rather
		// than left from a previous item.
		string strStatus	= string.Empty;
		string strRare		= string.Empty;
		
		if(item.IsCostume())
		{
			strStatus		= item.MasterCostume.ValueParameter.ToString();
		}
		else
		{
			strRare			= item.MasterGoods.RareImage;
		}

		transform.FindChild("LblStatus").GetComponent<UILabel>().text = strStatus;
		Transform RootRare = transform.FindChild("SprRare");
		// SprRare may be missing from the panel, so the rarity is set only when it exists.
		if(RootRare != null)
		{
			RootRare.GetComponent<UISprite>().spriteName = strRare;
		}
		
		// 画像設定
		string strImage = string.Empty;
		switch(type)
		{
		case DETAIL_TYPE.EQUIP:
			// EQUIP maps to DetailEquip and SELECT to DetailSelect; any other value would leave
			// the sprite name empty.
			strImage = "DetailEquip";
			break;
		case DETAIL_TYPE.SELECT:
			strImage = "DetailSelect";
			break;
		}				
		transform.FindChild("SprStatus").GetComponent<UISprite>().spriteName = strImage;
	}
}
