/*
 * Holds a shared list of login-bonus rows, kept in the order they were added, with no duplicate
 * check. LoginBonusNum scans that list from the end for the latest row with a positive last_date
 * and reports its id_num_login_bonus. IsAlreadLogin compares the current row against that value.
 * IconImage builds an image name from the item type that DataUtility derives from cid, pid and
 * id_item.
 */
using UnityEngine;
using System.Collections.Generic;

//	ユーザーステータスのログインボーナス情報
public class UserLoginBonusData : BaseData
{
	[SerializeField]
	private string		uid;			//	ユーザーＩＤ
	[SerializeField]
	private int				id_no_login_bonus;	//	非ログインボーナスＩＤ
	[SerializeField]
	private int				id_num_login_bonus;	//	ログインボーナスＩＤ
	[SerializeField]
	private short		cid;			//	キャラクターＩＤ
	[SerializeField]
	private short		pid;			//	プレイヤーＩＤ
	[SerializeField]
	private int				id_item;		//	アイテムＩＤ
	[SerializeField]
	private int				num;			//	取得数
	[SerializeField]
	private long		last_date;		//	最終ログイン日時
	
	/// <summary>
	/// 配列の初期化
	/// </summary>
	public UserLoginBonusData()
	{
		if( _lstUserLoginBonusData == null )					{ _lstUserLoginBonusData = new List<UserLoginBonusData>(); }
	}
	
	private static List<UserLoginBonusData> _lstUserLoginBonusData = null;

	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}

	public int IdNoLoginBonus
	{
		get { return id_no_login_bonus; }
		private set { id_no_login_bonus = value; }
	}

	public int IdNumLoginBonus
	{
		get { return id_num_login_bonus; }
		private set { id_num_login_bonus = value; }
	}

	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}

	public short Pid
	{
		get { return pid; }
		private set { pid = value; }
	}

	public int IdItem
	{
		get { return id_item; }
		private set { id_item = value; }
	}

	public int Num
	{
		get { return num; }
		private set { num = value; }
	}

	public long LastDate
	{
		get { return last_date; }
		private set { last_date = value; }
	}
	
	~UserLoginBonusData()
	{
	}

	public void destroy()
	{
		ClearList();
		
		_lstUserLoginBonusData = null;
	}
	
	public override void AddOwn()
	{
		Add( this );
	}
	
	public static void Add( UserLoginBonusData data )
	{
		// Appends without looking for an existing row, so the list keeps arrival order, which the
		// backward scan in LoginBonusNum relies on.
		_lstUserLoginBonusData.Add( data );
	}
	
	public IList<UserLoginBonusData> GetList()
	{
		// Hands out the shared list itself, not a copy.
		return _lstUserLoginBonusData;
	}
	
	public static void ClearList()
	{
		if( _lstUserLoginBonusData != null )
		{
			_lstUserLoginBonusData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	
	/// <summary>
	/// ログインボーナスは存在しているか？
	/// </summary>
	public bool IsExistLogin
	{
		get 
		{
			if( _lstUserLoginBonusData != null && _lstUserLoginBonusData.Count > 0 )
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// ログイン数を取得する
	/// </summary>
	public int LoginBonusNum()
	{
		int login_num = 1;
		// Walks back from the last row and stops before index 0, so the first row is never
		// examined. With three rows where only index 1 has last_date > 0, the result is that row's
		// id_num_login_bonus; with no dated row the default 1 remains.
		for( int i = _lstUserLoginBonusData.Count-1;i > 0; i-- )
		{
			if( _lstUserLoginBonusData[i].last_date > 0 )
			{
				login_num = _lstUserLoginBonusData[i].id_num_login_bonus;
				break;
			}
		}
		return login_num;
	}

	/// <summary>
	/// ログイン状態
	/// </summary>
	public bool IsAlreadLogin
	{
		get
		{
			// True only for a dated row whose id differs from the one LoginBonusNum picked.
			// Example: rows with ids 1, 2, 3 where ids 1 and 2 are dated give 2, so id 1 reports
			// true, id 2 false, and id 3 false for lacking a date.
			if( last_date > 0 && LoginBonusNum() != id_num_login_bonus )
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// ボーナスアイコンの取得
	/// </summary>
	public string IconImage
	{
		get
		{
			// The enum value is cast to int, so the name is BonusIcon followed by a number.
			return "BonusIcon" + (int)DataUtility.GetItemDataType( cid, pid, id_item );
		}
	}
}
