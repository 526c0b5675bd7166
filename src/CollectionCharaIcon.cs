/*
 * Fills in one character icon from the equipment record looked up by unit and character id: a
 * portrait, an attribute icon and a value label. It also wires an optional click handler and
 * remembers the character id as IntIndex. SetData finishes by calling SetSelectCid, which marks
 * the icon when it matches the user's selected character. It then calls SetNewMark, which shows a
 * NEW mark when any costume owned by that character is flagged new.
 */
using UnityEngine;
using System.Collections.Generic;

// キャラの下にあるアイコン
public class CollectionCharaIcon : MonoBehaviour
{
	/// <summary>
	/// Character id from the last successful SetData; SetSelectCid and SetNewMark read it, so they
	/// show stale results until SetData has run.
	/// </summary>
	private int _intIndex;

	// index
	public int IntIndex
	{
		get { return _intIndex; }
	}

	public void SetData(int unit, int chara, EventDelegate iconclick = null)
	{
		UISprite SprIcon		= transform.FindChild("SprIcon").GetComponent<UISprite>();
		UISprite SprStatus 		= transform.FindChild("SprStatus").GetComponent<UISprite>();
		UILabel LblStatus 		= transform.FindChild("LblStatus").GetComponent<UILabel>();
		CustomButton CstSprIcon = transform.FindChild("SprIcon").GetComponent<CustomButton>();
		GameObject objCdds		= transform.FindChild("SprRecommend").gameObject;
		
		// データ設定
		UserCharacterEquipmentData data = DataManager.GetCharacterEquipmentData().GetChara(unit, chara);
		
		// With no record, only the visuals are blanked; the click handler and IntIndex keep
		// whatever an earlier call set.
		if(data == null)
		{
			// サムネイルアイコン
			SprIcon.spriteName = string.Empty;
			// 属性のアイコン
			SprStatus.spriteName = string.Empty;
			// 文字
			LblStatus.text =  string.Empty;
			// おすすめ
			objCdds.SetActive(false);
			
			return;
		}
		
		// サムネイルアイコン
		SprIcon.spriteName = data.MasterCharactor.CollectionTitleImage;
		// 属性のアイコン
		SprStatus.spriteName = data.MasterMusicAttributeData.IconMusicAttribute;
		// 文字
		LblStatus.text =  data.TypeItemValue.ToString();

		// Clearing first means a reused icon never fires an earlier handler, and passing null
		// leaves it with none.
		CstSprIcon.onClick.Clear();
		if(iconclick != null)
		{
			CstSprIcon.onClick.Add(iconclick);
		}
		
		// The index must be stored before the two marker updates below, because both read it.
		_intIndex = chara;
		
		SetSelectCid();
		SetNewMark();
	}

	// 選択中Cidマーカーを覆う
	public void SetSelectCid()
	{
		GameObject objCdds = transform.FindChild("SprRecommend").gameObject;
		// The marker stays visible only while this icon's id equals the user's SelectCid, so
		// calling this again after the selection changes refreshes it.
		objCdds.SetActive(_intIndex == DataManager.GetUserStatusData().SelectCid);
	}

	// NEWマーカー
	public void SetNewMark()
	{
		// The mark is switched off first and turned on by the first item that is both new and a
		// costume; new non-costume items never show it.
		GameObject goNewMark = transform.FindChild("SprNewMark").gameObject;
		if(goNewMark != null)
		{
			// 一度消しておく
			goNewMark.SetActive(false);
			
			//チェック
			List<UserItemData> lstData = DataManager.GetUserItemData().GetItemListAllParts((short)_intIndex);
			// Parts are fetched by the character id cast to short.
			if(lstData != null)
			{
				foreach(UserItemData data in lstData)
				{
					// NEWがついてる
					if(data.IsNew())
					{
						// 衣装
						if(data.IsCostume())
						{
							goNewMark.gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}
	}
}
