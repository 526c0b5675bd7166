/*
 * Loads the rank row for a player rank, giving the experience needed, the stamina increase, the
 * card status and the photo count for that rank.
 */
using UnityEngine;

public class MasterRankData : BaseMasterData
{
	// Column Names
	// rank
	// need_exp_value
	// up_value_stamina
	// status_card
	// num_take_photo

	[SerializeField]
	private short rank;
	[SerializeField]
	private int need_exp_value;
	[SerializeField]
	private int up_value_stamina;
	[SerializeField]
	private short status_card;
	[SerializeField]
	private short num_take_photo;
	
	public MasterRankData(short rank){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterRank, rank);
		// If no row matches, every field stays 0, including rank itself.
		ExecSql(sql);
	}
	
	public short Rank
	{
		get{ return rank; }
		private set{ rank = value; }
	}
	
	public int NeedExpValue
	{
		get{ return need_exp_value; }
		private set{ need_exp_value = value; }
	}
	
	public int UpValueStamina
	{
		get{ return up_value_stamina; }
		private set{ up_value_stamina = value; }
	}
	
	public short StatusCard
	{
		get{ return status_card; }
		private set{ status_card = value; }
	}
	
	public short NumTakePhoto
	{
		get{ return num_take_photo; }
		private set{ num_take_photo = value; }
	}

	~MasterRankData(){
	}
}
