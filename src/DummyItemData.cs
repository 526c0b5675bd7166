/*
 * Builds in-memory records for stamina, smile heart and crystal without a database query. The
 * records use cid 0, pid 0 and id_item 0, 1 or 2.
 */
using UnityEngine;

public class DummyItemData : BaseMasterItemData
{
	public DummyItemData(ContentData.EnumItemDataType type){
		cid = 0;
		pid = 0;
		switch(type){
		case ContentData.EnumItemDataType.TypeItemStamina:
			id_item = 0;
			name = "スタミナ";
			break;
		case ContentData.EnumItemDataType.TypeItemSmileHeart:
			id_item = 1;
			name = "スマイルハート";
			break;
		case ContentData.EnumItemDataType.TypeItemCrystal:
			id_item = 2;
			name = "クリスタル";
			break;
		}
	}
}
