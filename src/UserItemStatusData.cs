/*
 * Keeps a shared static list of item records, keyed by the combination of cid, pid and id_item.
 * The first constructor call creates the list. Add and AddOwn replace any record with the same
 * key, and GetValue looks a record up by that key. ClearList empties the list, while destroy also
 * sets it to null, so another instance must be constructed before Add is called again.
 */
using UnityEngine;
using System.Collections.Generic;

//	ユーザーステータスのグッズ情報
public class UserItemStatusData : BaseData
{
	[SerializeField]
	private string		uid;			//	ユーザーＩＤ
	[SerializeField]
	private short		cid;			//	キャラクターＩＤ
	[SerializeField]
	private short		pid;			//	プレイヤーＩＤ
	[SerializeField]
	private int				id_item;		//	アイテムＩＤ
	[SerializeField]
	private short		flag_get;		//	獲得済み
	
	/// <summary>
	/// 配列の初期化
	/// </summary>
	public UserItemStatusData()
	{
		if( _lstUserItemStatusData == null )					{ _lstUserItemStatusData = new List<UserItemStatusData>(); }
	}
	
	/// <summary>
	/// Shared by every instance. It holds at most one entry per (cid, pid, id_item), because Add
	/// removes a match before appending.
	/// </summary>
	private static List<UserItemStatusData> _lstUserItemStatusData = null;

	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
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

	public short FlagGet
	{
		get { return flag_get; }
		private set { flag_get = value; }
	}

	~UserItemStatusData()
	{
	}

	public void destroy()
	{
		ClearList();
		
		// From here on the list is null, so Add and GetValue need a fresh constructor call to
		// recreate it.
		_lstUserItemStatusData = null;
	}
	
	public override void AddOwn()
	{
		Add( this );
	}
	
	public static void Add( UserItemStatusData data )
	{
		// Only the key triple is compared; uid and flag_get are ignored. A newer record for the
		// same item therefore replaces the old one and moves to the end of the list.
		UserItemStatusData		lData = _lstUserItemStatusData.Find( delegate( UserItemStatusData obj ){ return obj.cid == data.cid && obj.pid == data.pid && obj.id_item == data.id_item; } );
		if( lData != null )
		{
			_lstUserItemStatusData.Remove( lData );
		}
		_lstUserItemStatusData.Add( data );
	}
	
	public static void ClearList()
	{
		if( _lstUserItemStatusData != null )
		{
			_lstUserItemStatusData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	
	public UserItemStatusData GetValue( short type_item, short cid, short pid, int id_item )
	{
		// type_item plays no part in the match. Null comes back when no record has this triple.
		return _lstUserItemStatusData.Find( delegate( UserItemStatusData obj ){ return obj.cid == cid && obj.pid == pid && obj.id_item == id_item; } );
	}
}
