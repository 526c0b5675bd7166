/*
 * Keeps the user's per-song, per-challenge-level records in a shared static list, plus a second
 * list of records that Add judged newly unlocked. Add replaces any record with the same mid and
 * challenge_level and attaches a MasterMusicData built from those two values. It then evaluates
 * IsNew against the list, which already contains the new record at that point. DoSort reorders
 * both lists by level, then by mid, and the query methods filter by mid, by level or by level 1.
 * CalcCount writes totals and best songs into the instance it runs on, and GetPlayingUnitValue
 * combines the selected song with unit data from DataManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//	ユーザーステータスの楽曲情報
public class UserMusicStatusData : BaseData
{
	[SerializeField]
	private string		uid;					//	ユーザーＩＤ
	[SerializeField]
	private int				mid;					//	楽曲ＩＤ
	[SerializeField]
	private short		challenge_level;		//	チャレンジＬｖ
	[SerializeField]
	private short		flag_state_liberty;		//	解放状態
	[SerializeField]
	private short		cid;					//	キャラクターＩＤ
	[SerializeField]
	private short		top_rank;				//	ベストスコアのランク
	[SerializeField]
	private int				top_score;				//	ベストスコア
	[SerializeField]
	private short		combo_count;			//	最大コンボ数
	[SerializeField]
	private short		num_full_combo;			//	フルコンボ回数
	[SerializeField]
	private int				count_play;				//	プレイ回数
	[SerializeField]
	private int				count_clear_d;			//	D以上のクリア回数
	[SerializeField]
	private int				count_clear_c;			//	C以上のクリア回数
	[SerializeField]
	private int				count_clear_b;			//	B以上のクリア回数
	[SerializeField]
	private int				count_clear_a;			//	A以上のクリア回数
	[SerializeField]
	private int				count_clear_s;			//	S以上のクリア回数
	[SerializeField]
	private int				count_clear_ss;			//	SS以上のクリア回数
	[SerializeField]
	private MasterMusicData			master_music;			//	楽曲マスター情報
	[SerializeField]
	private UserMusicStatusData		playing_music;			//	プレイ中の楽曲
	[SerializeField]
	private UserSupportData			support;				//	選択しているサポーター
	
	/// <summary>
	/// The all_ and max_ fields below are written by CalcCount on the instance it runs on and stay
	/// zero or null until then.
	/// </summary>
	[SerializeField]
	private int				all_count_play;				//	プレイ回数
	[SerializeField]
	private int				all_count_clear_d;			//	D以上のクリア回数
	[SerializeField]
	private int				all_count_clear_c;			//	C以上のクリア回数
	[SerializeField]
	private int				all_count_clear_b;			//	B以上のクリア回数
	[SerializeField]
	private int				all_count_clear_a;			//	A以上のクリア回数
	[SerializeField]
	private int				all_count_clear_s;			//	S以上のクリア回数
	[SerializeField]
	private int				all_count_clear_ss;			//	SS以上のクリア回数
	[SerializeField]
	private int				all_num_full_combo;			//	フルコンボ回数

	[SerializeField]
	private int				max_count_music;			//	もっとも遊んでいる曲のプレイ回数
	[SerializeField]
	private MasterMusicData	max_count_music_master;		//	もっとも遊んでいる曲
	[SerializeField]
	private int				max_score_music;			//	もっともハイスコアを叩き出した曲のスコア
	[SerializeField]
	private MasterMusicData	max_score_music_master;		//	もっともハイスコアを叩き出した曲
	[SerializeField]
	private int				max_combo_music;			//	もっともコンボ数の多い曲のコンボ数
	[SerializeField]
	private MasterMusicData	max_combo_music_master;		//	もっともコンボ数の多い曲
	
	/// <summary>
	/// 配列の初期化
	/// </summary>
	public UserMusicStatusData()
	{
		if( _lstUserMusicStatusData	== null )					{ _lstUserMusicStatusData	= new List<UserMusicStatusData>(); }
		if( _lstUserMusicStatusNewData == null )				{ _lstUserMusicStatusNewData = new List<UserMusicStatusData>(); }
	}

	/// <summary>
	/// Holds at most one record per (mid, challenge_level), because Add removes a match before
	/// adding.
	/// </summary>
	private static List<UserMusicStatusData>	_lstUserMusicStatusData	= null;
	/// <summary>
	/// Records for which IsNew was true at the moment they were added. Add never removes from it;
	/// only ClearNewList or ClearList empties it.
	/// </summary>
	private static List<UserMusicStatusData>	_lstUserMusicStatusNewData = null;

	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}

	public int Mid
	{
		get { return mid; }
		private set { mid = value; }
	}

	public short ChallengeLevel
	{
		get { return challenge_level; }
		private set { challenge_level = value; }
	}

	public short FlagStateLiberty
	{
		get { return flag_state_liberty; }
		private set { flag_state_liberty = value; }
	}

	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}

	public short TopRank
	{
		get { return top_rank; }
		private set { top_rank = value; }
	}

	public int TopScore
	{
		get { return top_score; }
		private set { top_score = value; }
	}

	public short ComboCount
	{
		get { return combo_count; }
		private set { combo_count = value; }
	}

	public short NumFullCombo
	{
		get { return num_full_combo; }
		private set { num_full_combo = value; }
	}

	public int CountPlay
	{
		get { return count_play; }
		private set { count_play = value; }
	}

	public int CountClearD
	{
		get { return count_clear_d; }
		private set { count_clear_d = value; }
	}

	public int CountClearC
	{
		get { return count_clear_c; }
		private set { count_clear_c = value; }
	}

	public int CountClearB
	{
		get { return count_clear_b; }
		private set { count_clear_b = value; }
	}

	public int CountClearA
	{
		get { return count_clear_a; }
		private set { count_clear_a = value; }
	}

	public int CountClearS
	{
		get { return count_clear_s; }
		private set { count_clear_s = value; }
	}

	public int CountClearSS
	{
		get { return count_clear_ss; }
		private set { count_clear_ss = value; }
	}

	public int AllCountPlay
	{
		get { return all_count_play; }
		private set { all_count_play = value; }
	}

	public int AllCountClearD
	{
		get { return all_count_clear_d; }
		private set { all_count_clear_d = value; }
	}

	public int AllCountClearC
	{
		get { return all_count_clear_c; }
		private set { all_count_clear_c = value; }
	}

	public int AllCountClearB
	{
		get { return all_count_clear_b; }
		private set { all_count_clear_b = value; }
	}

	public int AllCountClearA
	{
		get { return all_count_clear_a; }
		private set { all_count_clear_a = value; }
	}

	public int AllCountClearS
	{
		get { return all_count_clear_s; }
		private set { all_count_clear_s = value; }
	}

	public int AllCountClearSS
	{
		get { return all_count_clear_ss; }
		private set { all_count_clear_ss = value; }
	}

	public int AllNumFullCombo
	{
		get { return all_num_full_combo; }
		private set { all_num_full_combo = value; }
	}
	
	public int MaxCountMusic
	{
		get { return max_count_music; }
		private set { max_count_music = value; }
	}
	
	public MasterMusicData	MaxCountMusicMaster
	{
		get { return max_count_music_master; }
		private set { max_count_music_master = value; }
	}

	public int MaxScoreMusic
	{
		get { return max_score_music; }
		private set { max_score_music = value; }
	}
	
	public MasterMusicData	MaxScoreMusicMaster
	{
		get { return max_score_music_master; }
		private set { max_score_music_master = value; }
	}

	public int MaxComboMusic
	{
		get { return max_combo_music; }
		private set { max_combo_music = value; }
	}
	
	public MasterMusicData	MaxComboMusicMaster
	{
		get { return max_combo_music_master; }
		private set { max_combo_music_master = value; }
	}
	
	~UserMusicStatusData()
	{
	}

	public void destroy()
	{
		ClearList();
		
		_lstUserMusicStatusData = null;
		_lstUserMusicStatusNewData = null;
	}
	
	public override void AddOwn()
	{
		Add( this );
	}
	
	/// <summary>
	/// リストに楽曲情報を追加する
	/// </summary>
	public static void Add( UserMusicStatusData data )
	{
		// The key is mid plus challenge_level, so each level of a song is a separate record. A
		// replacement is appended at the end until DoSort runs.
		UserMusicStatusData		lData = _lstUserMusicStatusData.Find( delegate( UserMusicStatusData obj ){ return obj.mid == data.mid && obj.challenge_level == data.challenge_level; } );
		if( lData != null )
		{
			_lstUserMusicStatusData.Remove( lData );
		}
		data.SetMaster();
		_lstUserMusicStatusData.Add( data );
		// IsNew runs after the record is in the main list, so the record itself takes part in the
		// check. A repeated Add for the same key can leave an earlier copy in the new list, since
		// nothing removes it there.
		if( data.IsNew )
		{
			_lstUserMusicStatusNewData.Add( data );
		}
	}
	
	public static void ClearList()
	{
		if( _lstUserMusicStatusData != null )
		{
			_lstUserMusicStatusData.Clear();
		}
		ClearNewList();
	}
	public static void ClearNewList()
	{
		if( _lstUserMusicStatusNewData != null )
		{
			_lstUserMusicStatusNewData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	
	/// <summary>
	/// リストをソートする
	/// </summary>
	public static void DoSort()
	{
		if( _lstUserMusicStatusData != null )
		{
			// ToList creates new List objects, so lists previously handed out by GetList or
			// GetNewDataList keep the old order and do not see later Add calls.
			_lstUserMusicStatusData = (from d in _lstUserMusicStatusData orderby d.ChallengeLevel, d.Mid select d).ToList();
		}
		if( _lstUserMusicStatusNewData != null )
		{
			_lstUserMusicStatusNewData = (from d in _lstUserMusicStatusNewData orderby d.ChallengeLevel, d.Mid select d).ToList();
		}
	}
	
	/// <summary>
	/// リストを取得する
	/// </summary>
	/// <returns>楽曲情報の配列</returns>
	public IList<UserMusicStatusData>		GetList()
	{
		return _lstUserMusicStatusData;
	}
	
	/// <summary>
	/// 指定した楽曲情報を取得する
	/// </summary>
	/// <param name="mid">楽曲ＩＤ</param>
	public UserMusicStatusData	GetMusicData( int mid, short level )
	{
		// Matches on both keys and returns null when no record has this mid and level.
		return _lstUserMusicStatusData.Find( delegate( UserMusicStatusData obj ){ return obj.mid == mid && obj.challenge_level == level; } );
	}
	
	/// <summary>
	/// レベルを問わず指定した楽曲情報を取得する
	/// </summary>
	/// <param name="mid">楽曲ＩＤ</param>
	public UserMusicStatusData	GetMusicAllLevelData( int mid )
	{
		// Returns the first match in the current list order, so after DoSort this is the lowest
		// challenge level held for the song.
		return _lstUserMusicStatusData.Find( delegate( UserMusicStatusData obj ){ return obj.mid == mid; } );
	}
	
	/// <summary>
	/// 通常レベルの楽曲情報のリストを取得する
	/// </summary>
	/// <returns>通常レベルの楽曲情報</returns>
	public	IList<UserMusicStatusData>	GetMusicDataList()
	{
		// FindAll returns a new list holding only challenge_level 1 records, so changing it does
		// not affect the shared list.
		return _lstUserMusicStatusData.FindAll( delegate( UserMusicStatusData obj ){ return obj.challenge_level == 1; } );
	}
	
	/// <summary>
	/// 未開封の楽曲情報のリストを取得する
	/// </summary>
	/// <returns>未開封の楽曲情報</returns>
	public IList<UserMusicStatusData>	GetNewDataList()
	{
		// Returns the shared list itself, not a copy.
		return _lstUserMusicStatusNewData;
	}

	/// <summary>
	/// 未開封の通常レベルの楽曲情報のリストを取得する
	/// </summary>
	/// <returns>通常レベルで未開封の楽曲情報</returns>
	public	IList<UserMusicStatusData>	GetNewMusicDataList()
	{
		return _lstUserMusicStatusNewData.FindAll( delegate( UserMusicStatusData obj ){ return obj.challenge_level == 1; } );
	}

	/// <summary>
	/// 新解禁かどうかを取得する
	/// </summary>
	public bool	IsNew
	{
		get
		{
			// Looks across all records with this mid at level 1, 2 or 5 for a FlagStateLiberty
			// other than 0 and 1. The song counts as new only when no such record exists. Example:
			// levels 1 and 2 with flags 1 and 0 match nothing, giving true, while a level 5 record
			// with flag 2 makes it false.
			IList<UserMusicStatusData> lstCheck = _lstUserMusicStatusData.FindAll( delegate( UserMusicStatusData obj ){ return obj.Mid == mid && (obj.ChallengeLevel == 1 || obj.ChallengeLevel == 2 || obj.ChallengeLevel == 5) && obj.FlagStateLiberty != 1 && obj.FlagStateLiberty != 0; } );
			return (lstCheck.Count == 0);
		}
	}

	/// <summary>
	/// ベストスコアのランクイメージを取得する
	/// </summary>
	public string TopRankImage
	{
		// top_rank is cast to LiveRank, and GameParam supplies the text that follows the rank_
		// prefix.
		get { return "rank_" + GameParam.GetRankName( (LiveRank)top_rank ); }
	}
	
	/// <summary>
	/// 全てのプレイ回数を取得する
	/// </summary>
	public int GetAllPlayCount()
	{
		int	iCount = 0;
		// Sums count_play over every level of every song in the shared list, so the result is the
		// same whichever instance calls it.
		foreach( UserMusicStatusData data in _lstUserMusicStatusData )
		{
			iCount += data.count_play;
		}
		return iCount;
	}
	
	/// <summary>
	/// カウント情報を計算する
	/// </summary>
	public void CalcCount()
	{
		// dicasd collects count_play per mid across all levels of a song, so the most-played song
		// is chosen by its total rather than by a single level.
		Dictionary<int,int>	dicasd	= new Dictionary<int,int>();
		
		all_count_play = 0;
		all_count_clear_d = 0;
		all_count_clear_c = 0;
		all_count_clear_b = 0;
		all_count_clear_a = 0;
		all_count_clear_s = 0;
		all_count_clear_ss = 0;
		all_num_full_combo = 0;

		max_count_music = 0;
		// Each best-song master starts from a fresh DefaultMusic record (mid 0, level 0). If the
		// list is empty or no value beats zero, those defaults remain as the result.
		max_count_music_master	= DefaultMusic().MasterMusic;
		max_score_music = 0;
		max_score_music_master	= DefaultMusic().MasterMusic;
		max_combo_music = 0;
		max_combo_music_master	= DefaultMusic().MasterMusic;
		
		foreach( UserMusicStatusData data in _lstUserMusicStatusData )
		{
			all_count_play += data.count_play;
			all_count_clear_d += data.count_clear_d;
			all_count_clear_c += data.count_clear_c;
			all_count_clear_b += data.count_clear_b;
			all_count_clear_a += data.count_clear_a;
			all_count_clear_s += data.count_clear_s;
			all_count_clear_ss += data.count_clear_ss;
			all_num_full_combo += data.num_full_combo;
			
			if( !dicasd.ContainsKey( data.mid ) )
			{
				dicasd[data.mid] = 0;
			}
			dicasd[data.mid] += data.count_play;

			// Strict less-than keeps the first record reached on a tie, so list order decides
			// between equal scores; the combo check below follows the same rule.
			if( max_score_music < data.top_score )
			{
				max_score_music = data.top_score;
				max_score_music_master	= data.MasterMusic;
			}
			if( max_combo_music < data.combo_count )
			{
				max_combo_music = data.combo_count;
				max_combo_music_master	= data.MasterMusic;
			}
		}
		
		// Example: mid 7 played 3 times at level 1 and 4 times at level 2 totals 7 and beats mid 9
		// with 6 plays. Dictionary key order is unspecified, so which song wins a tie is not
		// fixed.
		foreach( int mid in dicasd.Keys )
		{
			if( max_count_music < dicasd[mid] )
			{
				max_count_music = dicasd[mid];
				// The winner's master is built at level 1 rather than taken from a stored record.
				max_count_music_master	= new MasterMusicData( mid, 1 );
			}
		}
	}
	
	/// <summary>
	/// 楽曲マスター情報を取得する
	/// </summary>
	public MasterMusicData MasterMusic
	{
		get { return master_music; }
	}
	
	/// <summary>
	/// 楽曲マスター情報を設定する
	/// </summary>
	public void SetMaster()
	{
		// Called from Add, DefaultMusic and TutorialMusic, and replaces any earlier master.
		master_music	= new MasterMusicData( mid, challenge_level );
	}

	/// <summary>
	/// 選択している楽曲を取得する
	/// </summary>
	public UserMusicStatusData PlayingMusic
	{
		get { return playing_music; }
		set { playing_music = value; }
	}

	/// <summary>
	/// サポーターを取得する
	/// </summary>
	public UserSupportData Support
	{
		get { return support; }
		set { support = value; }
	}
	
	/// <summary>
	/// 選択しているユニットのアイテムバリューを取得する
	/// </summary>
	public int GetPlayingUnitValue()
	{
		// Stays 0 when no song is selected or when SelectUnitId is not positive.
		float fValue = 0;
		if( playing_music != null )
		{
			int		uid		= DataManager.GetCharacterEquipmentData().SelectUnitId;
			if( uid > 0 )
			{
				// The unit's item value is scaled by BASE_SCORE_RATE, and also by
				// SCORE_NO_MATCH_RATE when the unit type's NoMusicAttribute differs from the
				// song's. FloorToInt then drops the fraction, so a product of 123.7 returns 123.
				fValue = DataManager.GetCharacterEquipmentData().GetUnitItemValue( uid ) * GameParam.BASE_SCORE_RATE;
				if( playing_music.MasterMusic.NoMusicAttribute != DataManager.GetCharacterEquipmentData().GetUnitItemType( uid ).NoMusicAttribute )
				{
					fValue *= GameParam.SCORE_NO_MATCH_RATE;
				}
			}
		}
		return Mathf.FloorToInt( fValue );
	}

	/// <summary>
	/// 初期値
	/// </summary>
	public UserMusicStatusData DefaultMusic()
	{
		// The constructor also creates the shared lists if they are null, but this record is never
		// added to them.
		UserMusicStatusData		data = new UserMusicStatusData();
		data.mid				= 0;
		data.challenge_level	= 0;
		data.SetMaster();	// マスター情報を取得する
		return data;
	}

	/// <summary>
	/// チュートリアル初期値
	/// </summary>
	public UserMusicStatusData TutorialMusic()
	{
		UserMusicStatusData		data = new UserMusicStatusData();
		data.mid				= 0;
		// Same as DefaultMusic except challenge_level 2, so the master is built for mid 0 at level
		// 2.
		data.challenge_level	= 2;
		data.SetMaster();	// マスター情報を取得する
		return data;
	}
}
