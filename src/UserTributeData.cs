/*
 * Holds tribute records keyed by their number in a static dictionary shared by all instances. Add
 * stores or overwrites the record for a number. The first constructor call creates the dictionary
 * and destroy sets it to null.
 */
using UnityEngine;
using System.Collections.Generic;

//=============================================================================
/// <summary>
/// お薫データ
/// </summary>
//=============================================================================
public class UserTributeData : BaseData
{
	#region フィールド
	[SerializeField] private string uid;
	[SerializeField] private int no;
	[SerializeField] private short flag_receipt;
	[SerializeField] private string other;

	/// <summary>
	/// A dictionary keyed by No, so each number maps to exactly one record.
	/// </summary>
	private static Dictionary<int, UserTributeData> _lstUserTributeData = null;
	#endregion
	
	#region プロパティ
	/// <summary>ユーザID</summary>
	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}
	/// <summary>No.</summary>
	public int No
	{
		get { return no; }
		private set { no = value; }
	}
	/// <summary>受取フラグ</summary>
	public short FlagReceipt
	{
		get { return flag_receipt; }
		private set { flag_receipt = value; }
	}
	/// <summary>その他</summary>
	public string Other
	{
		get { return other; }
		private set { other = value; }
	}
	#endregion

	#region public
	/// <summary>
	/// コンストラクター
	/// </summary>
	public UserTributeData()
	{
		if (_lstUserTributeData == null)		_lstUserTributeData = new Dictionary<int, UserTributeData>();
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserTributeData() {}

	/// <summary>
	/// コンストラクタで作られた要素を明示的に破棄する
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserTributeData = null;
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
	public static void Add (UserTributeData data) 
	{
		// The indexer replaces any record already stored under the same number, so adding No 4
		// twice keeps the second; it needs the dictionary created by a constructor since the last
		// destroy.
		_lstUserTributeData[data.No] = data;
	}

	/// <summary>
	/// リストをクリアします
	/// </summary>
	public static void ClearList()
	{
		if(_lstUserTributeData != null)		_lstUserTributeData.Clear();
	}
	
	/// <summary>
	/// このデータをクリアします
	/// </summary>
	public override void Clear()
	{
		ClearList();
	}
	#endregion
}
