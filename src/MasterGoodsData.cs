using UnityEngine;

/// <summary>
/// A goods row. The parameterless constructor loads nothing and leaves every field at its default.
/// </summary>
public class MasterGoodsData : BaseMasterItemData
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
	// point_up_value
	// consumption_smile
	
	[SerializeField]
	private int point_up_value;
	[SerializeField]
	private int consumption_smile;
	
	// 装備用
	public MasterGoodsData(short cid, short pid, int id_item, int level_base){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterGoods, cid, pid, id_item, level_base);
		ExecSql(sql);
		SetMaster();
	}
	
	public MasterGoodsData(){
		
	}
	
	// チュートリアル用
	public MasterGoodsData(int rare){
		string sql = string.Format(ContentData.SqlStrings.StrTutorialSelectMasterGoods, rare);
		ExecSql(sql);
		SetMaster();
	}
	
	public int PointUpValue
	{
		get{ return point_up_value; }
		private set{ point_up_value = value; }
	}

	/// <summary>
	/// 	グレードアップ時消費スマイル基本量（衣装レアリティ加算対象外）
	/// </summary>
	/// <value>
	/// The consumption smile.
	/// </value>
	public int ConsumptionSmile
	{
		get{ return consumption_smile; }
		private set{ consumption_smile = value; }
	}

	~MasterGoodsData(){
	}

	/// <summary>
	/// グレードアップ時のスマイル消費量を衣装レアリティから計算
	/// </summary>
	/// <returns>
	/// The consumption smile.
	/// </returns>
	/// <param name='costume'>
	/// Costume.
	/// </param>
	public int GradeUpConsumptionSmile(MasterCostumeData costume){
		// レアリティ3:1.2倍消費、レアリティ2:1.1倍消費、レアリティ1:1倍消費 
		int num = consumption_smile;
		// The result is floored after scaling. Example: 105 gives 126 at rare 3, 115 at rare 2,
		// and 105 at any other rarity. A null costume throws.
		if(costume.Rare == 3){
			num = Mathf.FloorToInt(num * 1.2f);
		}
		else if(costume.Rare == 2){
			num = Mathf.FloorToInt(num * 1.1f);
		}
		
		return num;
	}
}
