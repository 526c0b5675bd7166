/*
 * Keeps the user's notices in a static sorted list keyed by notice number and filters them for
 * display. Add, reached through AddOwn, inserts or replaces entries and removes those whose status
 * is 2. The valid-list queries rebuild a second static list on each call from the delivery window,
 * the name length and, for genre 2, the day of the week. The home list checks the banner flag
 * instead of the name length. Per-entry members give unread state and banner file paths, and the
 * music and story checks combine the valid list with each entry's genre and its own event window.
 */
using System.Collections.Generic;

using UnityEngine;
using ServerDataUtility;

public class UserEventData : BaseData
{
	#region Serialize data

	/* AnimePlayer用のユーザー識別子 */
	[SerializeField] string					uid;
								
	/* お知らせの識別子 */
	[SerializeField] long					no_event;
								
	/* ステータス */
	[SerializeField] short					flag_status;
								
	/* イベント名 */
	[SerializeField] string					event_name;
								
	/* イベントの内容 */
	[SerializeField] string					event_body;

	/// <summary>
	/// Not marked for serialization, but SetFields fills it from the reply like the fields above.
	/// The genre 2 and 3 checks below depend on it.
	/// </summary>
	private int								event_genre;
								
	/* ホーム画面のバナーフラグ
	  	0:表示無し
			1:表示有り */
	[SerializeField] short					flag_home_banner;
								
	/* イベント開始日時 */
	[SerializeField] long					event_start_date;
								
	/* イベント終了日時 */
	[SerializeField] long					event_end_date;
	
	/** オプションパラメータ1(ジャンルにより使用不可) */
	[SerializeField] int					event_data1;
	
	/** オプションパラメータ2(ジャンルにより使用不可) */
	[SerializeField] int					event_data2;
	
	/** オプションパラメータ3(ジャンルにより使用不可) */
	[SerializeField] string					event_data3;
	
	/* 配信日時 */
	[SerializeField] long					delivery_date;
								
	/* 既読日時 */
	[SerializeField] long					read_date;
								
	/* 削除（非表示）日時 */
	[SerializeField] long					delete_date;
								
	/* 開始日時 */
	[SerializeField] long					start_date;
								
	/* 終了日時 */
	[SerializeField] long					end_date;
	#endregion
	#region Local data
	/// <summary>
	/// This cache is replaced by every valid-list query, so a list handed out earlier is not
	/// updated by later queries.
	/// </summary>
	private static IList<UserEventData> _lstValidUserEventData;
	/// <summary>
	/// Keyed by no_event and ordered by the DataUtility comparer passed in the constructor; the
	/// first instance creates both static lists.
	/// </summary>
	private static SortedList<long, UserEventData> _lstUserEventData = null;
	#endregion

	/// <summary>コンストラクタ
	/// </summary>
	public UserEventData()
	{
		if( _lstUserEventData == null ){
			_lstUserEventData = new SortedList<long, UserEventData>(new DataUtility.NumberDescComparerLong());
		}
		if( _lstValidUserEventData == null ){
			_lstValidUserEventData = new List<UserEventData>();
		}
	}

	public string	Uid
	{
		get{ return this.uid; }
		private set{ this.uid = value; }
	}
	public long		NoEvent
	{
		get{ return this.no_event; }
		private set{ this.no_event = value; }
	}
	public short	FlagStatus
	{
		get{ return this.flag_status; }
		private set{ this.flag_status = value; }
	}
	public string	EventName
	{
		get{ return this.event_name; }
		private set{ this.event_name = value; }
	}
	public string	EventBody
	{
		get{ return this.event_body; }
		private set{ this.event_body = value; }
	}
	public int	EventGenre
	{
		get{ return this.event_genre; }
		private set{ this.event_genre = value; }
	}
	public short	FlagHomeBanner
	{
		get{ return this.flag_home_banner; }
		private set{ this.flag_home_banner = value; }
	}
	public long		EventStartDate
	{
		get{ return this.event_start_date; }
		private set{ this.event_start_date = value; }
	}
	public long		EventEndDate
	{
		get{ return this.event_end_date; }
		private set{ this.event_end_date = value; }
	}
	public int	EventData1
	{
		get{ return this.event_data1; }
		private set{ this.event_data1 = value; }
	}
	public int	EventData2
	{
		get{ return this.event_data2; }
		private set{ this.event_data2 = value; }
	}
	public string	EventData3
	{
		get{ return this.event_data3; }
		private set{ this.event_data3 = value; }
	}
	public long		DeliveryDate
	{
		get{ return this.delivery_date; }
		private set{ this.delivery_date = value; }
	}
	public long		ReadDate
	{
		get{ return this.read_date; }
		private set{ this.read_date = value; }
	}
	public long		DeleteDate
	{
		get{ return this.delete_date; }
		private set{ this.delete_date = value; }
	}
	public long		StartDate
	{
		get{ return this.start_date; }
		private set{ this.start_date = value; }
	}
	public long		EndDate
	{
		get{ return this.end_date; }
		private set{ this.end_date = value; }
	}

	#region Destruction
	/// デストラクタ
	~UserEventData()
	{
	}
	/// <summary>全破棄
	/// </summary>
	public void destroy()
	{
		ClearList();

		_lstUserEventData = null;
		_lstValidUserEventData = null;
	}
	#endregion
	#region Data update
	public override void AddOwn()
	{
		Add( this );
	}
	/// <summary>データ登録
	/// </summary>
	public static void Add(UserEventData data)
	{
		// A notice with status 2 removes any stored entry with the same number; removing a number
		// that is not stored has no effect.
		if(data.flag_status == 2){				// Delete Check
			_lstUserEventData.Remove( data.no_event );
		}else{
			// Any other status inserts the notice or replaces the entry with the same number.
			_lstUserEventData[ data.no_event ] = data;
		}
	}

	/// リストクリア
	public static void ClearList()
	{
		if( _lstUserEventData != null ){
			_lstUserEventData.Clear();
		}
		if( _lstValidUserEventData != null ){
			_lstValidUserEventData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	#endregion
	#region ユーザーデータ参照
	/// リスト取得
	public int GetCount() {
		if( _lstUserEventData == null ){
			return 0;
		}
		// Counts every stored notice, whether or not it is currently valid.
		IList<UserEventData> values = _lstUserEventData.Values;
		if(values == null){
			return 0;
		}
		return values.Count;
	}
	public int GetValidCount()
	{
		// Rebuilds and caches the valid list before counting, so the count reflects the current
		// time.
		_lstValidUserEventData = SelectValidList();
		if(_lstValidUserEventData == null){
			return 0;
		}
		return _lstValidUserEventData.Count;
	}

	/// リスト取得
	public IList<UserEventData> GetList()
	{
		if(_lstUserEventData == null){
			return null;
		}
		// Returns the live Values view of the sorted list, so later Add calls show through it.
		IList<UserEventData> values = _lstUserEventData.Values;
		if(values == null){
			values = new List<UserEventData>();
		}
		return values;
	}
	public IList<UserEventData> GetValidList()
	{
		_lstValidUserEventData = SelectValidList();
		return _lstValidUserEventData;
	}
	public List<UserEventData> GetHomeValidList()
	{
		return SelectHomeValidList();
	}

	/// リスト取得
	/// - no_event : お知らせID
	public UserEventData GetEvent(int no_event)
	{
		if(_lstUserEventData == null){
			return null;
		}
		// The int is widened to the long key; a number that is not stored makes the indexer throw
		// KeyNotFoundException.
		return _lstUserEventData[no_event];
	}
	
	/// 有効なお知らせが存在するか判定
	/// 戻り値 bool : 存在しているか
	public bool IsValidEventExist()
	{
		_lstValidUserEventData = SelectValidList();
		return _lstValidUserEventData != null && _lstValidUserEventData.Count>0;
	}

	/// 開催中のキャンペーン一覧を取得
	private List<UserEventData> SelectValidList()
	{
		if(_lstUserEventData == null){
			return null;
		}
		
		List<UserEventData> lstData = new List<UserEventData>();
		foreach( UserEventData data in _lstUserEventData.Values )
		{
			// A notice whose name is shorter than three characters counts as having no content and
			// is skipped.
			if(data.EventName.Length < 3){
				continue;														// お知らせが無いものは除外
			}
			// start_date and end_date form the delivery window here; the music and story checks
			// use event_start_date and event_end_date instead.
			if(DateUtility.IsBetweenNow(data.start_date, data.end_date))		// ingに含まれる場合のみ
			{
				// Genre 2 is kept only on days when DateUtility.IsSameDayOfWeek accepts
				// event_data1; every other genre needs only the window.
				if(data.event_genre != 2){
					lstData.Add( data );
				}else if( DateUtility.IsSameDayOfWeek( data.event_data1 ) ){	// キャンペーン開催中の場合
					lstData.Add( data );
				}
			}
		}
		
		return lstData;
	}
	
	/// ホーム画面にバナー表示するものだけ
	private List<UserEventData> SelectHomeValidList()
	{
		if(_lstUserEventData == null){
			return null;
		}
		
		List<UserEventData> lstData = new List<UserEventData>();
		foreach( UserEventData data in _lstUserEventData.Values )
		{
			// Same filter as SelectValidList, except that the banner flag takes the place of the
			// name-length check.
			if(data.FlagHomeBanner == 0 ){
				continue;														// バナー表示無しは除外
			}
			if(DateUtility.IsBetweenNow(data.start_date, data.end_date))		// ingに含まれる場合のみ
			{
				if(data.event_genre != 2){
					lstData.Add( data );
				}else if( DateUtility.IsSameDayOfWeek( data.event_data1 ) ){	// キャンペーン開催中の場合
					lstData.Add( data );
				}
			}
		}
		
		return lstData;
	}
	
	// 未読かどうかを取得
	public bool IsNew
	{
		// A read date of zero or below counts as unread, whereas GetUnreadNum counts by
		// flag_status.
		get{ return this.read_date <= 0; }
	}
	
	// 配信期間文字列
	public string DeliveryTerm
	{
		get{ return DateUtility.GetTermName(start_date); }
	}

	/// バナー画像ファイル取得
	public string BannerImage
	{
		// For notice 123 this gives the server code followed by "/01/eb_00000123.png"; the number
		// is zero-padded to at least eight digits.
		get{ return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.EventBanner) + "/01/eb_" + no_event.ToString("00000000") + ".png"; }
	}
	
	// ホーム上のバナー画像
	public string HomeBannerImage
	{
		get{ return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.EventBanner) + "/02/eh_" + no_event.ToString("00000000") + ".png"; }
	}

	/// イベント開催期間バナー取得
	public string BannerPrefix
	{
		// Ends with an underscore so that callers can append their own suffix.
		get{ return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.EventBanner) + "/00/eb_" + no_event.ToString("00000000") + "_"; }
	}
	
	
	/// 未読のお知らせ数を取得
	/// - return int : 未読のお知らせ数
	public int GetUnreadNum()
	{
		if(_lstUserEventData == null){
			return 0;
		}
		int num = 0;
		foreach(KeyValuePair<long, UserEventData> data in _lstUserEventData){
			// Only entries with status 0 are counted.
			if(data.Value.flag_status == 0){			// not read
				++num;
			}
		}
		return num;
	}

	
	/// <summary>楽曲投稿キャンペーンのMIDがマッチするか
	/// </summary>
	/// <returns><c>true</c>, マッチするキャンペーン, <c>false</c> マッチしない.</returns>
	/// <param name="mid">Music ID.</param>
	private bool hasMusicData(int mid)
	{
		// An entry matches when it is genre 2, its event_data2 equals the music id and the current
		// time lies within its event dates.
		return ((event_genre == 2) && (mid == event_data2) && DateUtility.IsBetweenNow(event_start_date, event_end_date));
	}

	/// <summary>楽曲投稿キャンペーンのMIDがマッチするか
	/// </summary>
	/// <returns><c>true</c>, マッチするキャンペーン, <c>false</c> マッチしない.</returns>
	/// <param name="mid">Music ID.</param>
	public bool EnableEventMusic(int mid)
	{
		// Only entries already in the valid list are tested, so both the delivery window and the
		// event window must hold.
		_lstValidUserEventData = SelectValidList();
		bool isChalenge = false;

		if(_lstValidUserEventData != null) {
			foreach(UserEventData data in _lstValidUserEventData) {
				if(data.hasMusicData(mid)) {
					isChalenge = true;
					break;
				}
			}
		}

		return isChalenge;
	}
	
	
	/// <summary>ストーリー配信キャンペーンの場合 true
	/// </summary>
	public bool IsValidStoryData() 
	{
		// Genre 3 inside the event window marks a story campaign.
		return ((event_genre == 3) && DateUtility.IsBetweenNow(event_start_date, event_end_date));
	}

	/// <summary>ストーリー配信キャンペーンが開催中か
	/// </summary>
	/// <returns><c>true</c>, 開催中のキャンペーンあり, <c>false</c> なし.</returns>
	public bool EnableEventStory()
	{
		// The loop stops at the first valid entry that passes IsValidStoryData.
		_lstValidUserEventData = SelectValidList();
		bool isChalenge = false;
		
		if(_lstValidUserEventData != null) {
			foreach(UserEventData data in _lstValidUserEventData) {
				if(data.IsValidStoryData()) {
					isChalenge = true;
					break;
				}
			}
		}
		
		return isChalenge;
	}

	#endregion
}
