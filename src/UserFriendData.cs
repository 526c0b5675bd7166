/*
 * Keeps the user's friend entries in one static list that every instance shares, adding, replacing
 * and sorting them. Each entry's state number maps to the friend, follower, favorite and new
 * checks. Add, reached through AddOwn, first drops any entry with the same friend uid, then
 * re-adds the new one unless its state is one that removes it. DoSort reorders the list using the
 * sort order picked by this instance's sort index. The state checks also choose the status and
 * sort image names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using ServerDataUtility;

public class UserFriendData : BaseFriendData
{
	#region Serialize data
	/** 状態 詳しくはContentData.csを確認 */
	[SerializeField] short  state_friend;
	/** 申請日時 */
	[SerializeField] long   create_date;
	/** ソート順 */
	[SerializeField] int    sort_index_friend;
	public short   StateFriend
	{
		get{ return this.state_friend; }
		private set{ this.state_friend = value; }
	}
	public long    CreateDate
	{
		get{ return this.create_date; }
		private set{ this.create_date = value; }
	}
	#endregion

	#region Local data
	/// <summary>
	/// The first constructor call creates this list; destroy sets it to null.
	/// </summary>
	private static List<UserFriendData> _lstUserFriendData = null;
	#endregion

	/// <summary>コンストラクタ
	/// </summary>
	public UserFriendData()
	{
		if( _lstUserFriendData == null ){
			_lstUserFriendData = new List<UserFriendData>();
		}
	}
	#region Destruction
	/// デストラクタ
	~UserFriendData()
	{
	}
	/// <summary>全破棄
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserFriendData = null;
	}
	#endregion
	#region Data update
	public override void AddOwn()
	{
		Add( this );
	}
	/// <summary>データ登録
	/// </summary>
	public static void Add(UserFriendData data)
	{
		UserFriendData friendData	= _lstUserFriendData.Find
		( 
			delegate( UserFriendData obj ) 
			{
				return data.uid_friend.Equals( obj.uid_friend );
			}
		 );
		// Because the old entry is removed before the state check, states 1, 2, 12, 30 and 31 work
		// as deleting that friend.
		if( friendData != null ){
			_lstUserFriendData.Remove( friendData );
		}
		if(data.state_friend != 1 && data.state_friend != 12 && data.state_friend != 2 && data.state_friend != 30 && data.state_friend != 31)
		{
			// Master data is set only for entries that are kept.
			data.SetMaster();
			_lstUserFriendData.Add( data );
		}
	}
	
	/// リストクリア
	public static void ClearList()
	{
		if( _lstUserFriendData != null ){
			_lstUserFriendData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	#endregion
	#region ユーザーデータ参照
	/// ソート順
	public void SortNext()
	{
		sort_index_friend++;
		// The index wraps around, so with three sort orders the value 2 steps back to 0.
		if(sort_index_friend >= ContentData.SortOrderFriend.Length){
			sort_index_friend = 0;
		}
	}

	/// ソート実行
	public void DoSort()
	{
		if( _lstUserFriendData == null ){
			return;
		}
		// The index belongs to this instance, but the sort replaces the shared static list.
		ContentData.SortOrder sort = ContentData.SortOrderFriend[this.sort_index_friend];
		if(sort == ContentData.SortOrder.AGREE)
		{
			// Each OrderBy re-sorts the whole sequence and is stable, so the last call is the main
			// key and earlier ones break ties: followers first, then newer requests, then lower
			// SelectCid.
			_lstUserFriendData = _lstUserFriendData
				.OrderBy(d => d.SelectCid)							// cid昇順
				.OrderByDescending(d => d.CreateDate)				// 登録日時降順
				.OrderByDescending(d => d.IntFollower())			// フォロワー表示
				.Select(d => d)
				.ToList();
		}
		else if(sort == ContentData.SortOrder.FAVORITE)
		{
			// The order is followers first, then favorites, then lower SelectCid, then newer
			// requests.
			_lstUserFriendData = _lstUserFriendData
				.OrderByDescending(d => d.CreateDate)				// 登録日時降順
				.OrderBy(d => d.SelectCid)							// cid昇順
				.OrderByDescending(d => d.IntFavorite())			// お気に入り表示
				.OrderByDescending(d => d.IntFollower())			// フォロワー表示
				.Select(d => d)
				.ToList();
		}
		else if(sort == ContentData.SortOrder.CHARACTOR)
		{
			// Followers come first, then lower SelectCid, then newer requests; any sort order not
			// handled above leaves the list as it is.
			_lstUserFriendData = _lstUserFriendData
				.OrderByDescending(d => d.CreateDate)				// 登録日時降順
				.OrderBy(d => d.SelectCid)							// cid昇順
				.OrderByDescending(d => d.IntFollower())			// フォロワー表示
				.Select(d => d)
				.ToList();
		}
	}

	/// リスト取得
	public IList<UserFriendData> GetList()
	{
		// Returns the live list, but DoSort swaps in a new list, so a reference taken earlier
		// keeps the old order.
		return _lstUserFriendData;
	}
	/// リスト取得
	public int GetCount()
	{
		return _lstUserFriendData.Count;
	}


	/// フレンド取得
	/// - uid_friend : 友達のユーザーIdE
	public UserFriendData GetFriend(string uid_friend)
	{
		return _lstUserFriendData.Find
		( 
			delegate( UserFriendData obj ) 
			{
				return uid_friend.Equals( obj.uid_friend );
			}
		 );
	}


	/// <summary>仲間状態取得
	/// </summary>
	/// <returns><c>true</c>, 仲間, <c>false</c> 仲間ではない.</returns>
	/// <param name="uid_friend">友達のユーザーIdE</param>
	public bool IsFriend( string uid_friend = null )
	{
		// Without a uid this instance's own state is tested; with one, an unknown uid returns
		// false.
		UserFriendData data = this;
		if( uid_friend != null ){
			data = GetFriend(uid_friend);
			if(data == null){
				return false;
			}
		}
		// States 20, 21 and 22 count as friends.
		return (
				   data.StateFriend == 20 ||
				   data.StateFriend == 21 ||
				   data.StateFriend == 22
			   );
	}
	
	/// フレンド状態取得する（お気に入り）
	public bool IsFavorite()
	{
		return this.state_friend == 22;
	}
	/// フレンド状態取得する（フォロワー）
	public bool IsFollower()
	{
		return this.state_friend == 11 || this.state_friend == 10;
	}
	/// フレンド状態取得する（新規フォロー）
	public bool IsNew()
	{
		return this.state_friend == 20 || this.state_friend == 10;
	}
	/// フレンド状態取得する（フォロワー）
	public int IntFollower()
	{
		int result = 0;
		// Returns 1 or 0 so the sorts can rank followers first with OrderByDescending.
		if(this.state_friend == 11 || this.state_friend == 10){
			result = 1;
		}
		return result;
	}
	/// フレンド状態取得する（お気に入り）
	public int IntFavorite()
	{
		int result = 0;
		if(this.state_friend == 22){
			result = 1;
		}
		return result;
	}
	
	public string StatusImage()
	{
		string name = "Status";
		// The order of checks settles overlaps: state 10 is both follower and new and yields
		// "StatusWait", 20 yields "StatusNew", 22 yields "StatusFavorite" and 21 stays "Status".
		if(IsFollower()){
			name += "Wait";
		}else if(IsNew()){
			name += "New";
		}else if(IsFavorite()){
			name += "Favorite";
		}
		return name;
	}
	
	public string SortImage()
	{
		// Appends the numeric value of the selected sort order to "SortText".
		string name = "SortText" + (int)ContentData.SortOrderFriend[this.sort_index_friend];
		return name;
	}

	#endregion
}
