using UnityEngine;

/// <summary>
/// One character row, keyed by cid.
/// </summary>
public class MasterCharacterData : BaseMasterData
{
	// Column Names
	// cid
	// last_name
	// first_name
	// description
	// description2
	// charactor_color
	// face_x
	// face_y

	[SerializeField]
	private short		cid;
	[SerializeField]
	private string		last_name;
	[SerializeField]
	private string		first_name;
	[SerializeField]
	private string		description;
	[SerializeField]
	private string		description2;
	[SerializeField]
	private int			charactor_color;
	[SerializeField]
	private int			face_x;
	[SerializeField]
	private int			face_y;
	
	/// <summary>
	/// If no row matches, cid stays 0 rather than taking the argument.
	/// </summary>
	public MasterCharacterData(short cid){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterCharacter, cid);
		ExecSql(sql);
	}

	public short Cid
	{
		get{ return cid; }
		private set{ cid = value; }
	}

	public string LastName
	{
		get{ return last_name; }
		private set{ last_name = value; }
	}

	public string FirstName
	{
		get{ return first_name; }
		private set{ first_name = value; }
	}
	
	public string Description
	{
		get{ return description; }
		private set{ description = value; }
	}
	
	public string Description2
	{
		get{ return description2; }
		private set{ description2 = value; }
	}
	
	public int CharactorColor
	{
		get{ return charactor_color; }
		private set{ charactor_color = value; }
	}

	public int FaceX
	{
		get{ return face_x; }
		private set{ face_x = value; }
	}
	
	public int FaceY
	{
		get{ return face_y; }
		private set{ face_y = value; }
	}

	~MasterCharacterData(){
	}
	
	/// <summary> 大きいストーリバナー画像 </summary>
	public string StoryChapterImage{ get{ return "StoryChapterIcon" + cid; }}
	/// <summary> 大きいサイドストーリバナー画像 </summary>
	public string SideStoryImage{ get{ return "SideStoryIcon" + cid; }}
	/// <summary> 馬の人リストのチェック画像 </summary>
	public string ProfileImage{ get{ return "ProfileChara" + cid; }}
	/// <summary> スマイル選択画面のアバター画像 </summary>
	public string RecommendMainImage{ get{ return "Profile" + cid; }}
	/// <summary> スマイル選択画面の名前画像 </summary>
	public string RecommendNameImage{ get{ return "CharaName" + cid; }}
	/// <summary> スマイル選択画面のCV名画像 </summary>
	public string RecommendCVImage{ get{ return "CharaCV" + cid; }}
	/// <summary> コレクションタイトル画像 </summary>
	public string CollectionTitleImage{ get{ return "CollectionCharaIcon" + cid; }}
	/// <summary> 小アバター画像 </summary>
	public string FaceIconImage{ get{ return "chara" + cid; }}
	/// <summary> リザルト画像 </summary>
	public string ResultImage{ get{ return "chara_" + cid; }}
	/// <summary> ランキング名前枠画像 </summary>
	public string RankingResultFrameImage{ get{ return "ResultFrame" + cid; }}
	/// <summary> ランキング名前枠（選択時）画像 </summary>
	public string RankingSelectFrameImage{ get{ return "RankingFrame" + cid; }}
	/// <summary> 馬の人名前文字画像 </summary>
	public string NameTextImage(bool isSelect = true){
		// Example: cid 5 gives "NameText5_on" when selected and "NameText5" otherwise.
		string s = "NameText" + cid;
		if(isSelect) s += "_on";
		return s;
	}
	/// <summary> チュートリアル:思い出のアルバム対象馬の人アバター画像 </summary>
	public string DefaultThumbnail{ get{ return "DefaultThumbnail" + cid; }}
	/// <summary> チュートリアル:思い出のアルバム対象馬の人アバター詳細画像 </summary>
	public string DefaultImage{ get{ return "DefaultImage" + cid; }}

	/// <summary> 馬の人のフルネーム（姓+名） </summary>
	public string FullName{ get{ return last_name + " " + first_name; }}
	/// <summary> 馬の人のフルネーム（スペースなし版） </summary>
	public string FullNameNoSpace{ get{ return last_name + first_name; }}

	/// <summary>
	/// 	 馬の人の代表色取得 
	/// </summary>
	/// <returns>
	/// The color.
	/// </returns>
	public Color GetColor(){
		// charactor_color is packed as 0xRRGGBB; the top byte is ignored. Example: 0xFF8000 gives
		// r 1.0, g about 0.502, b 0.0.
		float b = ((int)((charactor_color & 0xff)))/255.0f;
		float g = ((int)((charactor_color >> 8) & 0xff))/255.0f;
		float r = ((int)((charactor_color >> 16) & 0xff))/255.0f;
		return new Color(r, g, b);
	}

	/// <summary>
	/// 馬の人の顔位置を指定して3次元ベクトルを取得
	/// </summary>
	/// <returns>
	/// The face position.
	/// </returns>
	public Vector3 GetFacePosition(){
		// Face offset as integers, with z always 0.
		return new Vector3(face_x, face_y, 0);
	}
}
