/*
 * Caches the user's mail in two static sorted lists keyed by no_mail, both ordered by
 * DataUtility.NumberDescComparer. Add rebuilds each record's master data, stores the record in the
 * main list unless its state is Deletion, and always writes it to the second list. As a result the
 * second list also holds deleted mail until ClearNewList runs. The read methods count or collect
 * mail by flag_state, and the per-item properties map that state to image names. Both lists are
 * created by the first constructor call and set to null by destroy.
 */
using UnityEngine;
using System.Collections.Generic;

//	ユーザー保持のメール情報
public class UserMailData : BaseData
{
	[SerializeField]
	private string		uid;			//	ユーザーＩＤ
	[SerializeField]
	private int				no_mail;		//	メールＮｏ
	[SerializeField]
	private short		flag_state;		//	状態
	[SerializeField]
	private int				id_mail;		//	管理用のメールＩＤ
	[SerializeField]
	private long		delivery_date;	//	配信日時
	[SerializeField]
	private long		read_date;		//	開封日時
	[SerializeField]
	private long		delete_date;	//	削除日時
	[SerializeField]
	private MasterMailData		master_mail;	//	マスターのメール情報
	
	/// <summary>
	/// 配列の初期化
	/// </summary>
	public UserMailData() { if( _lstUserMailData    == null ) { _lstUserMailData    = new SortedList<int,UserMailData>( new DataUtility.NumberDescComparer() );}
	                   if( _lstUserMailNewData == null ) { _lstUserMailNewData = new SortedList<int,UserMailData>( new DataUtility.NumberDescComparer() );} }
	
	private static SortedList<int,UserMailData>		_lstUserMailData    = null;
	/// <summary>
	/// Receives every added mail, deleted or not. GetReceiveNum counts it, and ClearNewList empties
	/// it without touching the main list.
	/// </summary>
	private static SortedList<int,UserMailData>		_lstUserMailNewData = null;

	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}

	public int NoMail
	{
		get { return no_mail; }
		private set { no_mail = value; }
	}

	public short FlagState
	{
		get { return flag_state; }
		private set { flag_state = value; }
	}

	public int IdMail
	{
		get { return id_mail; }
		private set { id_mail = value; }
	}

	public long DeliveryDate
	{
		get { return delivery_date; }
		private set { delivery_date = value; }
	}

	public long ReadDate
	{
		get { return read_date; }
		private set { read_date = value; }
	}

	public long DeleteDate
	{
		get { return delete_date; }
		private set { delete_date = value; }
	}

	~UserMailData()
	{
	}

	public void destroy()
	{
		ClearList();
		
		_lstUserMailData = null;
		
		_lstUserMailNewData = null;
	}
	
	public override void AddOwn()
	{
		Add( this );
	}
	
	/// <summary>
	/// リストに追加する
	/// </summary>
	public static void Add( UserMailData data )
	{
		// Removing first means a mail whose state has become Deletion drops out of the main list
		// instead of keeping its old entry.
		_lstUserMailData.Remove( data.no_mail );
		// master_mail is rebuilt from id_mail before the record is stored anywhere.
		data.SetMaster();
		if( data.flag_state != (short)(SendboxUtility.MailState.Deletion) )
		{
			_lstUserMailData[data.no_mail] = data;
		}
		// Indexer assignment overwrites an earlier entry with the same no_mail, so this list also
		// stays at one entry per mail.
		_lstUserMailNewData[data.no_mail] = data;
	}
	
	public static void ClearList()
	{
		if( _lstUserMailData != null )
		{
			_lstUserMailData.Clear();
		}
		// ClearList empties both lists, whereas ClearNewList alone leaves the main list intact.
		ClearNewList();
	}
	public static void ClearNewList()
	{
		if( _lstUserMailNewData != null )
		{
			_lstUserMailNewData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	
	/// <summary>
	/// 指定したメールを取得する
	/// </summary>
	public UserMailData GetMail( int no_mail )
	{
		if( _lstUserMailData == null )					{ return null; }
		
		// Null comes back when the list itself is null or when no_mail is absent.
		UserMailData data;
		if( _lstUserMailData.TryGetValue( no_mail, out data ) )	{ return data; }
		return null;
	}
	
	/// <summary>
	/// メールデータの配列を取得する
	/// </summary>
	public IList<UserMailData> GetList()
	{
		if( _lstUserMailData == null )					{ return null; }
		// Values follows the comparer's order and is a live view, so later Add or Clear calls show
		// through the returned list.
		IList<UserMailData> lst = _lstUserMailData.Values;
		if( lst != null )								{ return lst; }
		return null;
	}

	/// <summary>
	/// 末受領メールの数を取得する
	/// </summary>
	/// <returns>お知らせのメール数</returns>
	public int	GetReceiveNum()
	{
		if( _lstUserMailNewData == null )				{ return 0; }

		// Counts every entry in the second list, including mail in Deletion state.
		return _lstUserMailNewData.Values.Count;
	}

	public int[]	GetNoReadMailList()
	{
		if( _lstUserMailData == null )					{ return null; }
		IList<UserMailData>		lst = GetList();
		List<int> lstNo = new List<int>();
		// Walks the sorted values from last to first, so the array is in the reverse of the
		// comparer's order. Novelty and UncheckGet both count as unread here.
		for( int i = lst.Count-1; i > -1; i-- )
		{
			if( lst[i].flag_state == (short)(SendboxUtility.MailState.Novelty) || lst[i].flag_state == (short)(SendboxUtility.MailState.UncheckGet) )
			{
				lstNo.Add( lst[i].no_mail );
			}
		}
		return lstNo.ToArray();
	}

	public int[]	GetReadMailList()
	{
		if( _lstUserMailData == null )					{ return null; }
		IList<UserMailData>		lst = GetList();
		List<int> lstNo = new List<int>();
		// Only Decided qualifies; Keep mail is left out even though IsRead counts it as read.
		for( int i = lst.Count-1; i > -1; i-- )
		{
			if( lst[i].flag_state == (short)(SendboxUtility.MailState.Decided) )
			{
				lstNo.Add( lst[i].no_mail );
			}
		}
		return lstNo.ToArray();
	}

	/// <summary>
	/// 未読のメール数を取得する
	/// </summary>
	/// <returns>未読のメール数</returns>
	public int	GetUnreadDataNum()
	{
		if( _lstUserMailData == null )					{ return 0; }
		
		int	iReturn = 0;
		
		foreach( KeyValuePair<int,UserMailData> pair in _lstUserMailData )
		{
			// Same test as GetNoReadMailList, so this equals the length of that array.
			if( pair.Value.flag_state == (short)(SendboxUtility.MailState.Novelty) || pair.Value.flag_state == (short)(SendboxUtility.MailState.UncheckGet) )
			{
				iReturn ++;
			}
		}
		return iReturn;
	}

	/// <summary>
	/// 未開封のメール数を取得する
	/// </summary>
	/// <returns>未開封のメール数</returns>
	public int	GetNewDataNum()
	{
		if( _lstUserMailData == null )					{ return 0; }
		
		int	iReturn = 0;
		
		foreach( KeyValuePair<int,UserMailData> pair in _lstUserMailData )
		{
			// Narrower than GetUnreadDataNum: UncheckGet mail is not counted.
			if( pair.Value.flag_state == (short)(SendboxUtility.MailState.Novelty) )
			{
				iReturn ++;
			}
		}
		return iReturn;
	}

	/// <summary>
	/// 新規メールか？
	/// </summary>
	public bool IsNew
	{
		get { return flag_state == (short)(SendboxUtility.MailState.Novelty); }
	}

	/// <summary>
	/// 読了メールか？
	/// </summary>
	public bool IsRead
	{
		get { return flag_state == (short)(SendboxUtility.MailState.Decided) || flag_state == (short)(SendboxUtility.MailState.Keep); }
	}

	/// <summary>
	/// 保存メールか？
	/// </summary>
	public bool IsKeep
	{
		get { return flag_state == (short)(SendboxUtility.MailState.Keep); }
	}

	/// <summary>
	/// 配信期限
	/// </summary>
	public string DeliveryTerm
	{
		get { return DateUtility.GetTermName( delivery_date ); }
	}

	/// <summary>
	/// メールの状態のイメージを取得する
	/// </summary>
	public string StatusImage
	{
		get
		{
			// Keep is tested before Novelty, so kept mail shows StatusKeep. Any state that is
			// neither gets an empty string.
			if( IsKeep )
			{
				return "StatusKeep";
			}
			if( IsNew )
			{
				return "StatusNew";
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// メールの状態のイメージを取得する
	/// </summary>
	public string ButtonImage
	{
		get
		{
			// Decided and Keep mail get ReReceive; every other state gets Receive.
			if( IsRead )
			{
				return "ReReceive";
			}
			return "Receive";
		}
	}
	
	/// <summary>
	/// マスターのメール情報を取得する
	/// </summary>
	public MasterMailData MasterMail
	{
		get { return master_mail; }
	}
	
	/// <summary>
	/// マスターのメール情報を設定する
	/// </summary>
	public void SetMaster()
	{
		// A new MasterMailData is built on each call, replacing any earlier one.
		master_mail		= new MasterMailData( id_mail );
	}
}
