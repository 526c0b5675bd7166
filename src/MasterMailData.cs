/*
 * Loads one mail row by mail id and exposes its text, genre and attached item. The attached item
 * is identified by cid, pid and id_item, together with a quantity.
 */
using UnityEngine;

public class MasterMailData : BaseMasterData
{
	// Column Names
	// id_mail
	// genre
	// mail_title
	// mail_body
	// cid
	// pid
	// id_item
	// pic_banner
	// num

	[SerializeField]
	private int id_mail;
	[SerializeField]
	private short genre;
	[SerializeField]
	private string mail_title;
	[SerializeField]
	private string mail_body;
	[SerializeField]
	private short cid;
	[SerializeField]
	private short pid;
	[SerializeField]
	private int id_item;
	[SerializeField]
	private string pic_banner;
	[SerializeField]
	private int num;

	public MasterMailData(int id_mail){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterMail, id_mail);
		ExecSql(sql);
	}
	
	public int IdMail{
		get{ return id_mail;}
		private set{ id_mail = value; }
	}
	
	/// <summary> ジャンル. 1:運営からのお知らせ 2:虹のカケラプレゼント 3:成りすまし用 </summary>
	public short Genre
	{
		get{ return genre;}
		private set{ genre = value; }
	}
	
	public string MailTitle
	{
		get{ return mail_title;}
		private set{ mail_title = value; }
	}
	
	public string MailBody
	{
		get{ return mail_body;}
		private set{ mail_body = value; }
	}
	
	public short Cid
	{
		get{ return cid;}
		private set{ cid = value; }
	}
	
	public short Pid
	{
		get{ return pid;}
		private set{ pid = value; }
	}
	
	public int IdItem
	{
		get{ return id_item;}
		private set{ id_item = value; }
	}
	
	public string PicBanner
	{
		get{ return pic_banner;}
		private set{ pic_banner = value; }
	}
	
	/// <summary> アイテムの数量 </summary>
	public int Num
	{
		get{ return num;}
		private set{ num = value; }
	}

	~MasterMailData(){
	}
	
	/// <summary> アイテムの種類 </summary>
	public ContentData.EnumItemDataType ItemType{
		// The item category is derived from the same cid, pid and id_item triple that item records
		// use.
		get{ return DataUtility.GetItemDataType(cid, pid, id_item); }
	}
	
	/// <summary> アイテム有りフラグ </summary>
	public bool IsItem{
		// A mail carries an item only when its cid falls in the range DataUtility accepts.
		get{ return DataUtility.isInRangeCid(cid); }
	}
	
	/// <summary> ジャンルアイコン </summary>
	public string GenreImage{
		get{ return "MailIcon" + genre; }
	}
	
	/// <summary> バナー部分アセット名prefix </summary>
	public string BannerPrefix{
		// The mail id is padded to eight digits, so id 1234 gives the server code plus
		// "/00/mb_00001234_". The trailing underscore leaves the name open for the rest to be
		// appended.
		get{ return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Mail) + "/00/mb_" + id_mail.ToString("00000000") + "_"; }
	}
}
