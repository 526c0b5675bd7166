using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//=============================================================================
/// <summary>
/// サポート者データ
/// </summary>
//=============================================================================
public class UserSupportData : BaseFriendData 
{
	#region フィールド
	private static List<UserSupportData> _lstUserSupportData = null;
	#endregion

	#region public
	/// <summary>
	/// コンストラクター
	/// </summary>
	public UserSupportData()
	{
		if (_lstUserSupportData == null)		_lstUserSupportData = new List<UserSupportData>();
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserSupportData() {}

	/// <summary>
	/// コンストラクタで作られた要素を明示的に破棄する
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserSupportData = null;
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
	/// <param name="data">データ</param>
	public static void Add(UserSupportData data) 
	{
		// No duplicate check: adding the same supporter twice keeps both entries.
		data.SetMaster();
		_lstUserSupportData.Add(data);
	}

	/// <summary>
	/// リストをクリアします
	/// </summary>
	public static void ClearList() 
	{
		if (_lstUserSupportData != null)		_lstUserSupportData.Clear();
	}

	/// <summary>
	/// ニュー一覧を初期化
	/// </summary>
	public static void ClearNewList()
	{
		// Supporters have no separate new list, so this clears the whole list.
		ClearList();
	}

	/// <summary>
	/// このデータをクリアします
	/// </summary>
	public override void Clear() 
	{
		ClearList();
	}


	/// <summary>
	/// サポーター一覧取得
	/// </summary>
	public IList<UserSupportData> GetList()
	{
		return _lstUserSupportData;
	}

	/// <summary>
	/// ステータス背景
	/// </summary>
	public string StatusImage()
	{
		// Sprite name is "Status", or "StatusFriend" when the supporter's uid_friend is in the
		// player's friend list.
		string str = "Status";
		if(IsFriend())			str += "Friend";
		return str;
	}

	/// <summary>
	/// フレンドかどうか
	/// </summary>
	public bool IsFriend()
	{
		return DataManager.GetUserFriendData().IsFriend(uid_friend);
	}
	#endregion	
}
