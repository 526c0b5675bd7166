/*
 * Holds one ranking entry per instance and keeps every added entry in a static list shared by all
 * instances, so any instance can answer for the whole set. Entries are stored through AddOwn or
 * Add, which keep at most one entry per rank order, and are looked up by rank order with
 * GetRanking. The event and entry checks read the entry at rank order 0 and compare its date
 * ranges with the current time through DateUtility. The first constructor call creates the shared
 * list and destroy sets it to null, so Add needs an instance constructed after the last destroy.
 */
using UnityEngine;
using System.Collections.Generic;

//=============================================================================
/// <summary>
/// ランキングデータ
/// </summary>
//=============================================================================
public class UserRankingData : BaseData 
{
	#region フィールド
	[SerializeField] private string uid;
	[SerializeField] private int no_ranking;
	[SerializeField] private short select_cid_ranking;
	[SerializeField] private short cid;
	[SerializeField] private long entry_start_date;
	[SerializeField] private long entry_end_date;
	[SerializeField] private long event_start_date;
	[SerializeField] private long event_end_date;
	[SerializeField] private int rank_order;
	[SerializeField] private long score;

	/// <summary>
	/// Shared by every instance, so a destroy call on any one instance clears it and drops it for
	/// all of them.
	/// </summary>
	private static List<UserRankingData> _lstUserRankingData = null;
	#endregion

	#region プロパティ
	/// <summary>ユーザID</summary>
	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}
	/// <summary>ランキング No</summary>
	public int NoRanking
	{
		get { return no_ranking; }
		private set { no_ranking = value; }
	}
	/// <summary>選択中キャラクターID</summary>
	public short SelectCidRanking
	{
		get { return select_cid_ranking; }
		private set { select_cid_ranking = value; }
	}
	/// <summary>キャラクターID</summary>
	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}
	/// <summary>順位</summary>
	public int RankOrder
	{
		get { return rank_order; }
		private set { rank_order = value; }
	}
	/// <summary>開始日</summary>
	public long EntryStartDate
	{
		get { return entry_start_date; }
		private set { entry_start_date = value; }
	}
	/// <summary>終了日</summary>
	public long EntryEndDate
	{
		get { return entry_end_date; }
		private set { entry_end_date = value; }
	}
	/// <summary>イベント開始日</summary>
	public long EventStartDate
	{
		get { return event_start_date; }
		private set { event_start_date = value; }
	}
	/// <summary>イベント終了日</summary>
	public long EventEndDate
	{
		get { return event_end_date; }
		private set { event_end_date = value; }
	}
	/// <summary>スコア</summary>
	public long Score
	{
		get { return score; }
		private set { score = value; }
	}
	#endregion

	#region public
	/// <summary>
	/// コンストラクター
	/// </summary>
	public UserRankingData()
	{
		if (_lstUserRankingData == null)		_lstUserRankingData = new List<UserRankingData>();
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserRankingData() {}

	/// <summary>
	/// コンストラクタで作られた要素を明示的に破棄する
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserRankingData = null;
	}

	/// <summary>
	/// インスタンスをリストに格納する
	/// </summary>
	public override void AddOwn() 
	{
		Add(this);
	}

	/// <summary>
	/// インスタンスをリストに格納する
	/// </summary>
	/// <param name="data">ランキングデータ</param>
	public static void Add(UserRankingData data) 
	{
		// An earlier entry with the same rank order is removed first, so adding rank 3 twice
		// leaves only the second one in the list.
		UserRankingData objDel = _lstUserRankingData.Find(obj => obj.RankOrder == data.RankOrder);
		if (objDel != null) {
			_lstUserRankingData.Remove(objDel);
		}

		_lstUserRankingData.Add(data);
	}

	/// <summary>
	/// リストをクリアします
	/// </summary>
	public static void ClearList() 
	{
		if (_lstUserRankingData != null)		_lstUserRankingData.Clear();
	}

	/// <summary>
	/// このデータをクリアします
	/// </summary>
	public override void Clear() 
	{
		ClearList();
	}

	/// <summary>
	/// ランキング情報を取得
	/// </summary>
	/// <param name="order">順位</param>
	public UserRankingData GetRanking(int order = 0)
	{
		// Returns the first entry whose rank order equals order, or null if there is none; the
		// default 0 is the entry the event and entry checks use.
		return _lstUserRankingData.Find(obj => obj.RankOrder == order);
	}

	/// <summary>
	/// 準備中の場合
	/// </summary>
	public bool IsNotEntryStart()
	{
		// True when DateUtility reports a negative interval from now to the entry start; this
		// reads this instance's own date, not the rank-0 entry's.
		return DateUtility.GetIntervalFromNow(entry_start_date) < 0;
	}

	/// <summary>
	/// 開催中のイベントがあるか
	/// </summary>
	public bool IsExistEvent()
	{
		bool flag = false;
		UserRankingData ranking = GetRanking(0);
		if (ranking != null) {
			flag = DateUtility.IsBetweenNow(ranking.EventStartDate, ranking.EventEndDate);
		}
		return flag;
	}

	/// <summary>
	/// エントリー可能かどうか
	/// </summary>
	public bool IsExistEntry()
	{
		bool flag = false;
		UserRankingData ranking = GetRanking(0);
		if (ranking != null) {
			// True only while no ranking character is selected yet (0 or below) and now lies in
			// the entry window; with no rank-0 entry the result stays false.
			flag = (ranking.SelectCidRanking <= 0 && DateUtility.IsBetweenNow(ranking.EntryStartDate, ranking.EntryEndDate));
		}
		return flag;
	}
	#endregion
}
