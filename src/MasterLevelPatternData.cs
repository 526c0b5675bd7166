/*
 * Loads the level pattern row for a given pattern id and level, which supplies the experience
 * needed to reach that level. If no row is found, the fields stay 0.
 */
using UnityEngine;

public class MasterLevelPatternData : BaseMasterData
{
	// Column Names
	// id_level_pattern
	// level
	// need_exp_value
	
	[SerializeField]
	private int id_level_pattern;
	[SerializeField]
	private int level;
	[SerializeField]
	private int need_exp_value;
	
	public MasterLevelPatternData(int id_level_pattern, int level){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterLevelPattern, id_level_pattern, level);
		ExecSql(sql);
	}
	
	public int IdLevelPattern
	{
		get{ return id_level_pattern; }
		private set{ id_level_pattern = value; }
	}

	public int Level
	{
		get{ return level; }
		private set{ level = value; }
	}
	
	public int NeedExpValue
	{
		get{ return need_exp_value; }
		private set{ need_exp_value = value; }
	}

	~MasterLevelPatternData(){
	}
}
