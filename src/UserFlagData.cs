/*
 * Stores the user's progress flags in a static dictionary keyed by flag type, with one value per
 * type. Add, reached through AddOwn, overwrites the value for its type, and the completion checks
 * treat a value of 1 as done. The story and music helpers treat a value as a bit mask and compute
 * the next mask without storing it.
 */
using System.Collections.Generic;

using UnityEngine;
using ServerDataUtility;

public class UserFlagData : BaseData
{
	[SerializeField] private string uid;
	[SerializeField] private int type_flag;
	[SerializeField] private int value_flag;
	
	/// <summary>
	/// The first constructor call creates this dictionary and every instance shares it; destroy
	/// sets it to null.
	/// </summary>
	private static Dictionary<int, UserFlagData> _lstUserFlagData = null;

	/// <summary>コンストラクタ
	/// </summary>
	public UserFlagData()
	{
		if( _lstUserFlagData == null ){
			_lstUserFlagData = new Dictionary<int, UserFlagData>();
		}
	}

	public string Uid
	{
		get{ return this.uid; }
		private set{ this.uid = value; }
	}
	public int TypeFlag
	{
		get{ return this.type_flag; }
		private set{ this.type_flag = value; }
	}
	public int ValueFlag
	{
		get{ return this.value_flag; }
		private set{ this.value_flag = value; }
	}

	#region Destruction
	/// デストラクタ
	~UserFlagData()
	{
	}
	/// <summary>全破棄
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserFlagData = null;
	}
	#endregion
	#region Data update
	public override void AddOwn()
	{
		Add( this );
	}
	
	/// <summary>データ登録
	/// </summary>
	public static void Add(UserFlagData data)
	{
		// A later entry with the same type replaces the earlier one.
		_lstUserFlagData[ data.TypeFlag ] = data;
	}
	
	/// リストクリア
	public static void ClearList()
	{
		if( _lstUserFlagData != null ){
			_lstUserFlagData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	#endregion
	#region ユーザーデータ参照
	public int GetValue( int key, int defaultValue = -1 )
	{
		UserFlagData userFlagData;
		// A missing type and a null entry both yield defaultValue, which is -1 unless a caller
		// supplies another.
		if( _lstUserFlagData.TryGetValue( key, out userFlagData ) && userFlagData != null ){
			return userFlagData.ValueFlag;
		}
		return defaultValue;
	}
	
	public bool IsEnd( ContentData.EnumUserFlag type )
	{
		// A missing type or any value other than 1 counts as not finished.
		return _lstUserFlagData.ContainsKey( (int)type ) && _lstUserFlagData[ (int)type ].ValueFlag == 1;
	}
	public bool IsTutorialEnd
	{
		get{ return IsEnd( ContentData.EnumUserFlag.TutorialEnd ); }
	}
	public bool IsFirstStoryEnd
	{
		get{ return IsEnd( ContentData.EnumUserFlag.FirstStoryEnd ); }
	}
	public bool IsFirstFriendEnd
	{
		get{ return IsEnd( ContentData.EnumUserFlag.FirstFriendEnd ); }
	}

	/// <summary>ストーリーの選択肢の新規フラグの計算
	/// </summary>
	/// <returns>次のフラグ値.新規の場合は、-1.</returns>
	/// <param name="type">フラグの種別</param>
	/// <param name="selection">選択されたチャプター番号</param>
	public int GetNewValueForStory( ContentData.EnumUserFlag type, int selection )
	{
		//新規フラグチェック
		int flag = 1 << ((selection % 100) - 1);	//チャプター番号を右に１つシフトした値が、未プレイフラグ
		// Example: selection 203 gives chapter 3 and bit 4, so a stored mask of 1 returns 5, and a
		// stored 5 already has the bit and returns -1. Nothing is stored here.
		int oldFlag = _lstUserFlagData.ContainsKey( (int)type ) ? _lstUserFlagData[ (int)type ].ValueFlag : 0;
		if((oldFlag & flag) == 0) {
			return oldFlag | flag;
		}

		return -1;
	}
	/// <summary>楽曲選択の新規フラグの計算
	/// </summary>
	/// <returns>次のフラグ値.新規の場合は、-1.</returns>
	/// <param name="type">フラグの種別</param>
	/// <param name="challenge_level">選択された楽曲のレベル.</param>
	public int GetNewValueForMusic( ContentData.EnumUserFlag type, int challenge_level )
	{
		//新規フラグチェック
		int flag = 1 << ((challenge_level % 100) - 1);	//レベルを右に１つシフトした値が、未プレイフラグ
		// Uses the same bit scheme as GetNewValueForStory, taken from the last two digits of the
		// level.
		int oldFlag = _lstUserFlagData.ContainsKey( (int)type ) ? _lstUserFlagData[ (int)type ].ValueFlag : 0;
		if((oldFlag & flag) == 0) {
			return oldFlag | flag;
		}
		
		return -1;
	}
	#endregion
}
