/*
 * Holds one play result for a song and keeps the most recently added result in a static list
 * shared by all instances. Add first attaches the song's master data, built from the song id and
 * difficulty. It then replaces the shared list with a new one holding only that result, so
 * GetNewList has at most one element and GetNewScore returns the last result added. ClearList
 * empties the list, and destroy also sets it to null; after either, GetNewScore returns null until
 * the next Add.
 */
using UnityEngine;
using System.Collections.Generic;

//=============================================================================
/// <summary>
/// スコア情報
/// </summary>
//=============================================================================
public class UserScoreData : BaseData 
{
	#region フィールド
	[SerializeField] private string uid;
	[SerializeField] private int mid;
	[SerializeField] private short challenge_level;
	[SerializeField] private long music_date;
	[SerializeField] private short cid;
	[SerializeField] private short cid_ranking;
	[SerializeField] private short bad_count;
	[SerializeField] private short good_count;
	[SerializeField] private short greate_count;
	[SerializeField] private short excellent_count;
	[SerializeField] private short combo_count;
	[SerializeField] private short rank;
	[SerializeField] private int score;
	[SerializeField] private int gain_exp;
	[SerializeField] private int gain_smile;
	[SerializeField] private string gain_passion_charactor;
	[SerializeField] private short flag_full_combo;
	[SerializeField] private MasterMusicData master_music;

	/// <summary>
	/// Created by the first constructor call and replaced on every Add rather than appended to.
	/// </summary>
	private static List<UserScoreData> _lstUserScoreNewData = null;
	#endregion

	#region プロパティ
	/// <summary>ユーザID</summary>
	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}
	/// <summary>楽曲ID</summary>
	public int Mid
	{
		get { return mid; }
		private set { mid = value; }
	}
	/// <summary>難易度</summary>
	public short ChallengeLevel
	{
		get { return challenge_level; }
		private set { challenge_level = value; }
	}
	/// <summary>プレイ日</summary>
	public long MusicDate
	{
		get { return music_date; }
		private set { music_date = value; }
	}
	/// <summary>キャラクターID</summary>
	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}
	/// <summary>選択中キャラクターID</summary>
	public short CidRanking
	{
		get { return cid_ranking; }
		private set { cid_ranking = value; }
	}
	/// <summary>ミスタップ回数</summary>
	public short BadCount
	{
		get { return bad_count; }
		private set { bad_count = value; }
	}
	/// <summary>グットタップ回数</summary>
	public short GoodCount
	{
		get { return good_count; }
		private set { good_count = value; }
	}
	/// <summary>グレートタップ回数</summary>
	public short GreateCount
	{
		get { return greate_count; }
		private set { greate_count = value; }
	}
	/// <summary>エクセレントタップ回数</summary>
	public short ExcellentCount
	{
		get { return excellent_count; }
		private set { excellent_count = value; }
	}
	/// <summary>コンボ数</summary>
	public short ComboCount
	{
		get { return combo_count; }
		private set { combo_count = value; }
	}
	/// <summary>ランク</summary>
	public short Rank
	{
		get { return rank; }
		private set { rank = value; }
	}
	/// <summary>獲得スコア</summary>
	public int Score
	{
		get { return score; }
		private set { score = value; }
	}
	/// <summary>獲得経験値</summary>
	public int GainExp
	{
		get { return gain_exp; }
		private set { gain_exp = value; }
	}
	/// <summary>獲得スマイル</summary>
	public int GainSmile
	{
		get { return gain_smile; }
		private set { gain_smile = value; }
	}
	/// <summary>獲得パッションキャラクター</summary>
	public string GainPassionCharactor
	{
		get { return gain_passion_charactor; }
		private set { gain_passion_charactor = value; }
	}
	/// <summary>フルコンボフラグ</summary>
	public short FlagFullCombo
	{
		get { return flag_full_combo; }
		private set { flag_full_combo = value; }
	}
	#endregion
	
	#region public
	/// <summary>
	/// コンストラクター
	/// </summary>
	public UserScoreData()
	{
		// Leaves an existing list alone, so constructing more results does not drop the one
		// already stored.
		if (_lstUserScoreNewData == null)		_lstUserScoreNewData = new List<UserScoreData>();
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserScoreData() {}

	/// <summary>
	/// コンストラクタで作られた要素を明示的に破棄する
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserScoreNewData = null;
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
	/// <param name="data">スコアデータ</param>
	public static void Add(UserScoreData data) 
	{
		// The master data is attached before storing, so readers of the stored result can use
		// MasterMusic directly.
		data.SetMaster();
		
		// A fresh list each time discards any earlier result, even if the old list was never
		// cleared; for example, adding two results leaves only the second.
		_lstUserScoreNewData = new List<UserScoreData>();
		_lstUserScoreNewData.Add(data);
	}

	/// <summary>
	/// リストをクリアします
	/// </summary>
	public static void ClearList() 
	{
		if (_lstUserScoreNewData != null)		_lstUserScoreNewData.Clear();
	}

	/// <summary>
	/// このデータをクリアします
	/// </summary>
	public override void Clear() 
	{
		ClearList();
	}

	/// <summary>
	/// 新しいスコアのリストを取得する
	/// </summary>
	/// <returns>新しいスコアのリスト</returns>
	public List<UserScoreData> GetNewList()
	{
		// Returns the shared list itself, so changes a caller makes to it affect what GetNewScore
		// sees.
		return _lstUserScoreNewData;
	}

	/// <summary>
	/// 新しいスコアを取得する
	/// </summary>
	/// <returns>新しいスコア</returns>
	public UserScoreData GetNewScore()
	{
		// Null after destroy or when the list is empty, otherwise the single stored result.
		if(_lstUserScoreNewData == null ||
			_lstUserScoreNewData.Count == 0)	return null;

		return _lstUserScoreNewData[0];
	}

	/// <summary>楽曲情報</summary>
	public MasterMusicData MasterMusic
	{
		get { return master_music; }
	}
	public void SetMaster()
	{
		// Rebuilt from the current song id and difficulty on every call; a result that never went
		// through Add or SetMaster keeps whatever master_music already held.
		master_music = new MasterMusicData(mid, challenge_level);
	}
	#endregion	
}
