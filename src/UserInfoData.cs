/*
 * Keeps notices in two static lists that every instance shares, both keyed by notice number and
 * ordered by DataUtility.NumberDescComparer. AddOwn passes the instance to Add, which rebuilds its
 * costume and goods master records from cid, pid and id_item, keeps it in the main list unless its
 * state is deletion, and records it in the arrivals list in every case. Counters, item lookups and
 * image names read these lists and the state and genre fields; ClearNewList empties only the
 * arrivals, while Clear empties both.
 */
using UnityEngine;
using System.Collections.Generic;

//	ユーザー保持のお知らせ情報
public class UserInfoData : BaseData
{
	[SerializeField]
	private int				no_info;		//	お知らせＮｏ
	[SerializeField]
	private short		flag_state;		//	状態
	[SerializeField]
	private short		genre;			//	ジャンル（ContentData.EnumInfoGenre）
	[SerializeField]
	private string		title;			//	タイトル
	[SerializeField]
	private string		body;			//	本文
	[SerializeField]
	private short		cid;			//	アイテムのcid
	[SerializeField]
	private short		pid;			//	アイテムのpid
	[SerializeField]
	private int				id_item;		//	アイテムのid_item
	[SerializeField]
	private int				num;			//	アイテムの数量
	[SerializeField]
	private long		delivery_date;	//	配信日時
	[SerializeField]
	private MasterCostumeData	master_costume;
	[SerializeField]
	private MasterGoodsData		master_goods;

	/// <summary>
	/// 配列の初期化
	/// </summary>
	public UserInfoData() { if( _lstUserInfoData    == null ) { _lstUserInfoData    = new SortedList<int,UserInfoData>( new DataUtility.NumberDescComparer() );}
	                   // The lists are created by the first instance constructed and shared by
	                   // later ones, so Add needs an instance to have been made first.
	                   if( _lstUserInfoNewData == null ) { _lstUserInfoNewData = new SortedList<int,UserInfoData>( new DataUtility.NumberDescComparer() );} }

	private static SortedList<int,UserInfoData>		_lstUserInfoData    = null;
	private static SortedList<int,UserInfoData>		_lstUserInfoNewData = null;

	public int IdInfo		{ get { return no_info; } }
	public string Title		{ get { return title; } }
	public string Body		{ get { return body; } }
	public short Cid		{ get { return cid; } }
	public short Pid		{ get { return pid; } }
	public int IdItem		{ get { return id_item; } }
	public int Num			{ get { return num; } }
	public MasterCostumeData MasterCostume	{ get { return master_costume; } }

	public override void AddOwn()
	{
		Add( this );
	}

	/// <summary>
	/// リストに追加する
	/// </summary>
	public static void Add( UserInfoData data )
	{
		// Removing first means a notice sent again with the deletion state drops out of the main
		// list instead of keeping its older entry.
		_lstUserInfoData.Remove( data.no_info );
		data.master_costume	= new MasterCostumeData( data.cid, data.pid, data.id_item, 1 );
		data.master_goods	= new MasterGoodsData( data.cid, data.pid, data.id_item, 1 );
		if( data.flag_state != (short)(SendboxUtility.MailState.Deletion) )
		{
			_lstUserInfoData[data.no_info] = data;
		}
		// Deleted notices still go into the arrivals list, and a number sent twice keeps only its
		// latest data.
		_lstUserInfoNewData[data.no_info] = data;
	}

	public static void ClearNewList()
	{
		if( _lstUserInfoNewData != null )
		{
			_lstUserInfoNewData.Clear();
		}
	}

	public override void Clear()
	{
		if( _lstUserInfoData != null )
		{
			_lstUserInfoData.Clear();
		}
		ClearNewList();
	}

	/// <summary>
	/// お知らせデータの配列を取得する
	/// </summary>
	public IList<UserInfoData> GetList()
	{
		if( _lstUserInfoData == null )					{ return null; }
		return _lstUserInfoData.Values;
	}

	/// <summary>
	/// 前回のクリア以降に追加されたお知らせの配列を取得する
	/// </summary>
	public IList<UserInfoData> GetNewList()
	{
		// Unlike GetList, which gives null, this gives an empty list before any instance exists.
		if( _lstUserInfoNewData == null )				{ return new List<UserInfoData>(); }
		return _lstUserInfoNewData.Values;
	}

	/// <summary>
	/// 末受領お知らせの数を取得する
	/// </summary>
	public int	GetReceiveNum()
	{
		if( _lstUserInfoNewData == null )				{ return 0; }
		return _lstUserInfoNewData.Count;
	}

	public int[]	GetNoReadInfoList()
	{
		List<int> lstNo = new List<int>();
		if( _lstUserInfoData == null )					{ return lstNo.ToArray(); }
		IList<UserInfoData>		lst = GetList();
		// Walks from the last value to the first, so the numbers come out in the reverse of the
		// list's order.
		for( int i = lst.Count-1; i > -1; i-- )
		{
			if( lst[i].IsUnread )
			{
				lstNo.Add( lst[i].no_info );
			}
		}
		return lstNo.ToArray();
	}

	public int[]	GetReadInfoList()
	{
		List<int> lstNo = new List<int>();
		if( _lstUserInfoData == null )					{ return lstNo.ToArray(); }
		IList<UserInfoData>		lst = GetList();
		for( int i = lst.Count-1; i > -1; i-- )
		{
			if( lst[i].IsRead )
			{
				lstNo.Add( lst[i].no_info );
			}
		}
		return lstNo.ToArray();
	}

	/// <summary>
	/// 未読のお知らせ数を取得する
	/// </summary>
	public int	GetUnreadDataNum()
	{
		// Counts notices in the new or unread-uncollected state; kept and read ones are not
		// counted.
		return GetNoReadInfoList().Length;
	}

	/// <summary>
	/// 増えた分の衣装データを取得（なければnull）
	/// </summary>
	public MasterCostumeData GetLiveCostume()
	{
		// Only the first costume in the arrivals list's order is returned; any later ones are
		// ignored.
		foreach( UserInfoData data in GetNewList() )
		{
			if( data.GetDataType() == ContentData.EnumItemDataType.TypeItemCostume )	{ return data.master_costume; }
		}
		return null;
	}

	/// <summary>
	/// 増えた分のグッズデータを取得
	/// </summary>
	public List<MasterGoodsData> GetLiveGoods()
	{
		List<MasterGoodsData> lstGoods = new List<MasterGoodsData>();
		foreach( UserInfoData data in GetNewList() )
		{
			if( data.GetDataType() == ContentData.EnumItemDataType.TypeItemGoods )		{ lstGoods.Add( data.master_goods ); }
		}
		return lstGoods;
	}

	public ContentData.EnumItemDataType GetDataType()
	{
		return DataUtility.GetItemDataType( cid, pid, id_item );
	}

	/// <summary>
	/// アイテムのマスター情報（アイテムジャンル以外はnull）
	/// </summary>
	public BaseMasterItemData GetItemBase()
	{
		// For an item notice, any type other than costume returns the goods record.
		if( !IsItemGenre )								{ return null; }
		if( GetDataType() == ContentData.EnumItemDataType.TypeItemCostume )	{ return master_costume; }
		return master_goods;
	}

	/// <summary>
	/// 新規お知らせか？
	/// </summary>
	public bool IsNew
	{
		get { return flag_state == (short)(SendboxUtility.MailState.Novelty); }
	}

	/// <summary>
	/// 未読お知らせか？
	/// </summary>
	public bool IsUnread
	{
		// Keep and deletion states count as neither unread nor read.
		get { return flag_state == (short)(SendboxUtility.MailState.Novelty) || flag_state == (short)(SendboxUtility.MailState.UncheckGet); }
	}

	/// <summary>
	/// 既読お知らせか？
	/// </summary>
	public bool IsRead
	{
		get { return flag_state == (short)(SendboxUtility.MailState.Decided); }
	}

	/// <summary>
	/// アイテム付きのお知らせか？
	/// </summary>
	public bool IsItemGenre
	{
		get { return genre == (short)ContentData.EnumInfoGenre.GenreBox; }
	}

	/// <summary>
	/// 配信期限
	/// </summary>
	public string DeliveryTerm
	{
		get { return DateUtility.GetTermName( delivery_date ); }
	}

	/// <summary>
	/// お知らせの状態のイメージを取得する
	/// </summary>
	public string StatusImage
	{
		get { return IsNew ? "StatusNew" : string.Empty; }
	}

	/// <summary>
	/// ボタンのイメージを取得する
	/// </summary>
	public string ButtonImage
	{
		get { return IsRead ? "ReReceive" : "Receive"; }
	}

	/// <summary>
	/// ジャンルアイコン
	/// </summary>
	public string GenreImage
	{
		get { return ContentData.INFO_GENRE_TEXT[genre]; }
	}

	/// <summary>
	/// バナー部分アセット名prefix
	/// </summary>
	public string BannerPrefix
	{
		// For example, notice number 123 gives the Info file code followed by "/00/ib_00000123_".
		get { return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Info ) + "/00/ib_" + no_info.ToString("00000000") + "_"; }
	}
}
