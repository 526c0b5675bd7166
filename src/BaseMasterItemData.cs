/*
 * Holds the item master columns that costume and goods records share, and builds image and
 * asset-bundle names from cid, pid, id_item, level_item and rare. Subclass constructors fill the
 * fields through ExecSql and then call SetMaster, which loads the linked music attribute record
 * using the no_music_attribute value just read. The static GetItemAssetList queries the highest
 * item id and lists one small-icon bundle name for every block of ten ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Data;

public class BaseMasterItemData : BaseMasterData
{
	// ColumnNames
	[SerializeField]
	protected short cid;
	[SerializeField]
	protected short pid;
	[SerializeField]
	protected int id_item;
	[SerializeField]
	protected short up_passion_charactor;
	[SerializeField]
	protected short no_music_attribute;
	[SerializeField]
	protected int value_parameter;
	[SerializeField]
	protected string name;
	[SerializeField]
	protected string description;
	[SerializeField]
	protected short rare;
	[SerializeField]
	protected int value_sell;
	[SerializeField]
	protected short level_item;
	[SerializeField]
	protected short level_max;
	[SerializeField]
	protected int id_level_pattern;

	// Sub Data
	[SerializeField]
	protected MasterMusicAttributeData master_music_attribute;
	
	public short Cid
	{
		get{ return cid; }
		private set{ cid = value; }
	}
	
	public short Pid
	{
		get{ return pid; }
		private set{ pid = value; }
	}
	
	public int IdItem
	{
		get{ return id_item; }
		private set{ id_item = value; }
	}
	
	public short UpPassionCharactor
	{
		get{ return up_passion_charactor;}
		private set{ up_passion_charactor = value; }
	}
	
	public short NoMusicAttribute
	{
		get{ return no_music_attribute;}
		private set{ no_music_attribute = value; }
	}
	
	public int ValueParameter
	{
		get{ return value_parameter; }
		private set{ value_parameter = value; }
	}
	
	public string Name
	{
		get{ return name; }
		private set{ name = value; }
	}
	
	public string Description
	{
		get{ return description; }
		private set{ description = value; }
	}
	
	public short Rare
	{
		get{ return rare; }
		private set{ rare = value; }
	}
	
	public int ValueSell
	{
		get{ return value_sell; }
		private set{ value_sell = value; }
	}
	
	public short levelItem
	{
		get{ return level_item;}
		private set{ level_item = value; }
	}
	
	public short LevelMax
	{
		get{ return level_max;}
		private set{ level_max = value; }
	}
	
	public int IdLevelPattern
	{
		get{ return id_level_pattern;}
		private set{ id_level_pattern = value; }
	}
	
	public string TitleIconImage{
		get{ return "PartsIcon" + pid;}
	}
	
	public string SmallIconImage{
		// Each number is zero-padded to at least the given width. For example, cid 2, pid 5,
		// id_item 37 and level_item 1 give "t_02_05_0037_01".
		get{ return "t_" + cid.ToString("00") + "_" + pid.ToString("00") + "_" + id_item.ToString("0000") + "_" + level_item.ToString("00"); }
	}
	
	public string SmallIconAssetName{
		// Item ids are grouped in tens, one-based. Ids 0 to 9 give "t_001", and id 37 gives
		// "t_004".
		get{ return "t_" + ((id_item/10)+1).ToString("000"); }
	}

	/// <summary> 小サイズアセットバンドル名を取得 </summary>
	public string SmallIconAsset{
		get{ return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Item ) + "/00/" + this.SmallIconAssetName; }
	}
		
	/// <summary> 大サイズアセットバンドル名を取得 </summary>
	public string LargeIconAsset{
		get{ 
			int acceptCharactorId = 0;
			// The character slot stays 0 unless pid is at least GOODS_PARTS_START, or pid is 4
			// with id_item 0. For example, cid 3, pid 4, id 0 and level 0 give "i_03_04_0000_00",
			// while id 12 gives "i_00_04_0012_00".
			if( pid >= ContentData.GOODS_PARTS_START || (pid==4 && id_item == 0) ){
				acceptCharactorId = cid;
			}
			return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Item ) + "/01/i_" + acceptCharactorId.ToString("00") + "_" + pid.ToString("00") + "_" + id_item.ToString("0000") + "_" + level_item.ToString("00");
		}
	}
	
	public string RareImage{
		get{ return "Rare" + rare; }
	}
	
	public string BoxImage{
		get{ return "Box" + rare; }
	}
	
	public string EquipUnitImage{
		get{ return "NowFitting"; }
	}
	
	public string EquipOtherUnitImage{
		get{ return "NowFittingOther"; }
	}
	
	public bool IsNoEquip(){
		return DataUtility.GetItemDataType(cid, pid, id_item) == ContentData.EnumItemDataType.TypeItemGoods && id_item == 0;
	}
	
	public MasterMusicAttributeData MasterMusicAttributeData{
		get{ return master_music_attribute; }
	}
	
	public static List<string> GetItemAssetList(){
		// GetDataTable is an instance method, so a bare instance is created just to run the query.
		return new BaseMasterItemData().GetItemAssetListMain();
	}
	
	private List<string> GetItemAssetListMain(){
		List<string> list = new List<string>();
		DataTable table = GetDataTable(ContentData.SqlStrings.StrSelectMasterMaxItemId);
		if(table != null && table.Rows.Count > 0){
			// Samples one id every 10 up to the maximum. Example: a maximum of 130 gives 14 ids (0,
			// 10, ..., 130) and the bundles t_001 through t_014.
			int maxIndex = (int)table.Rows[0]["id_item"] / 10;
			int loop = maxIndex + 1;
			for(int i=0; i<loop; i++){
				// A fresh instance per id means SmallIconAsset sees only that id_item. Every other
				// field stays at its default.
				BaseMasterItemData prm = new BaseMasterItemData();
				prm.id_item = i * 10;
				list.Add(prm.SmallIconAsset);
			}
		}
		return list;
	}
	
	public void SetMaster(){
		// This must run after the row has been loaded, because it reads no_music_attribute. Each
		// call builds a new attribute object and runs another query.
		master_music_attribute = new MasterMusicAttributeData(no_music_attribute);
	}
}
