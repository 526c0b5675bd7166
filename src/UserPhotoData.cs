/*
 * Keeps the user's photo records in a shared static dictionary keyed by id_photo, which the first
 * constructor call creates. Add and AddOwn store a record under that key, and GetPhotoPath hands
 * back the stored file name.
 */
using UnityEngine;
using System.Collections.Generic;

//	ユーザーのフォト情報
public class UserPhotoData : BaseData
{
	[SerializeField]
	private string				uid;		//	ユーザーＩＤ
	[SerializeField]
	private int						id_photo;	//	写真ＩＤ
	[SerializeField]
	private short				cid;		//	キャラクターＩＤ
	[SerializeField]
	private string				photo_name;	//	写真のファイル名
	[SerializeField]
	private byte				photo_thumbnail;	//	写真のサムネイル
	[SerializeField]
	private long				create_date;//	作成日
	
	/// <summary>
	/// 配列の初期化
	/// </summary>
	public UserPhotoData()
	{
		if( _lstUserPhotoData == null )					{ _lstUserPhotoData = new Dictionary<int,UserPhotoData>(); }
	}
	
	/// <summary>
	/// Shared by every instance and set to null by destroy, after which Add needs another
	/// constructor call before it can store anything.
	/// </summary>
	private static Dictionary<int,UserPhotoData>		_lstUserPhotoData = null;

	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}

	public int IdPhoto
	{
		get { return id_photo; }
		private set { id_photo = value; }
	}

	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}

	public string PhotoName
	{
		get { return photo_name; }
		private set { photo_name = value; }
	}

	public byte PhotoThumbnail
	{
		get { return photo_thumbnail; }
		private set { photo_thumbnail = value; }
	}

	public long CreateDate
	{
		get { return create_date; }
		private set { create_date = value; }
	}
	
	~UserPhotoData()
	{
	}

	public void destroy()
	{
		ClearList();
		
		_lstUserPhotoData = null;
	}
	
	public override void AddOwn()
	{
		Add( this );
	}
	
	public static void Add( UserPhotoData data )
	{
		// Indexer assignment adds or overwrites, so a repeated id_photo replaces the earlier
		// record instead of throwing.
		_lstUserPhotoData[data.id_photo]	= data;
	}
	
	public static void ClearList()
	{
		if( _lstUserPhotoData != null )
		{
			_lstUserPhotoData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	
	/// <summary>
	/// 写真のサムネイルを取得する
	/// </summary>
	public byte[] GetPhotoThumbnail()
	{
		return null;
	}
	
	/// <summary>
	/// 写真の保存先を取得する
	/// </summary>
	public string GetPhotoPath()
	{
		// Returns photo_name exactly as stored, with nothing prepended.
		return photo_name;
	}
}
