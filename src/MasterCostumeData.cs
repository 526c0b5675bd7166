using UnityEngine;

public class MasterCostumeData : BaseMasterItemData
{
	// Column Names
	// cid
	// pid
	// id_item
	// up_passion_charactor
	// no_music_attribute
	// value_parameter
	// name
	// description
	// rare
	// value_sell
	// level_item
	// level_max
	// id_level_pattern
	// flag_individual

	[SerializeField]
	private int flag_individual;
	
	/// <summary>
	/// SetMaster must follow ExecSql because it needs the loaded attribute number.
	/// </summary>
	public MasterCostumeData(short cid, short pid, int id_item, int level_base){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterCostume, cid, pid, id_item, level_base);
		ExecSql(sql);
		SetMaster();
	}
	
	// チュートリアル用コンストラクタ
	public MasterCostumeData(){
		// Loads the fixed tutorial outfit row; no key is needed.
		string sql = string.Empty;
		sql = ContentData.SqlStrings.StrTutorialSelectMasterCostume;
		ExecSql(sql);
		SetMaster();
	}
	
	public int FlagIndividual
	{
		get{ return flag_individual; }
		private set{ flag_individual = value; }
	}

	~MasterCostumeData(){
	}
}
