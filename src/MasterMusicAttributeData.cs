/*
 * Loads one music attribute row by attribute number. Item and music records create one of these
 * from their own no_music_attribute. The number also selects the attribute icon names.
 */
using UnityEngine;

public class MasterMusicAttributeData : BaseMasterData
{
	// Column Names
	// no_music_attribute
	// name_music_attribute
	// color_music_attribute
	[SerializeField]
	private short no_music_attribute;
	[SerializeField]
	private string name_music_attribute;
	[SerializeField]
	private int color_music_attribute;

	public MasterMusicAttributeData(short no_music_attribute){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterMusicAttribute, no_music_attribute);
		// If no row matches, the name stays null and the number stays 0, so the icon names end in
		// "0".
		ExecSql(sql);
	}
	
	public short NoMusicAttribute
	{
		get{ return no_music_attribute; }
		private set{ no_music_attribute = value; }
	}
	
	public string NameMusicAttribute
	{
		get{ return name_music_attribute; }
		private set{ name_music_attribute = value; }
	}
	
	public int ColorMusicAttribute
	{
		get{ return color_music_attribute; }
		private set{ color_music_attribute = value; }
	}

	~MasterMusicAttributeData(){
	}
	
	//
	// 以下にマスター以外のラッパー変数、メソッド。
	//
	
	/// <summary>
	/// 	特性アイコンイメージ取得
	/// </summary>
	public string IconMusicAttribute{get{ return "MusicStatus" + no_music_attribute; }}

	/// <summary>
	/// 特性アイコン小画像
	/// </summary>
	public string SmallIconMusicAttribute{get{ return "MusicStatusSmall" + no_music_attribute; }}

}
