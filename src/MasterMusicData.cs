/*
 * Loads the music row for a song id and challenge level, including score thresholds, stamina cost,
 * experience and credits. It then attaches that song's music attribute record. The remaining
 * members derive display names, image names and asset-bundle paths from mid, challenge_level and
 * disp_level.
 */
using UnityEngine;

public class MasterMusicData : BaseMasterData
{
	// Column Names
	// mid
	// challenge_level;
	// no_music_attribute
	// disp_level
	// title
	// description
	// lyric_writer
	// composer
	// arrangement
	// clear_score_d
	// clear_score_c
	// clear_score_b
	// clear_score_a
	// clear_score_s
	// clear_score_ss
	// use_stamina
	// get_exp_failed
	// get_exp_success_base
	// music
	// intro_msec

	[SerializeField]
	private int			mid;
	[SerializeField]
	private short		challenge_level;
	[SerializeField]
	private short		no_music_attribute;
	[SerializeField]
	private short		disp_level;
	[SerializeField]
	private string		title;
	[SerializeField]
	private string		description;
	[SerializeField]
	private string		lyric_writer;
	[SerializeField]
	private string		composer;
	[SerializeField]
	private string		arrangement;
	[SerializeField]
	private int			clear_score_d;
	[SerializeField]
	private int			clear_score_c;
	[SerializeField]
	private int			clear_score_b;
	[SerializeField]
	private int			clear_score_a;
	[SerializeField]
	private int			clear_score_s;
	[SerializeField]
	private int			clear_score_ss;
	[SerializeField]
	private int			use_stamina;
	[SerializeField]
	private int			get_exp_failed;
	[SerializeField]
	private int			get_exp_success_base;
	[SerializeField]
	private string		music;
	[SerializeField]
	private int			intro_msec;
		

	// sub data
	[SerializeField]
	private MasterMusicAttributeData master_music_attribute;
	
	public MasterMusicData(int mid, short challenge_level){
		// The constructor queries first and calls SetMaster second, because the attribute lookup
		// needs no_music_attribute from the loaded row.
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterMusic, mid, challenge_level);
		ExecSql(sql);
		SetMaster();
	}
	
	public int Mid
	{
		get{ return mid; }
		private set{ mid = value; }
	}
	
	public short ChallengeLevel
	{
		get{ return challenge_level; }
		private set{ challenge_level = value; }
	}
	
	public short NoMusicAttribute
	{
		get{ return no_music_attribute; }
		private set{ no_music_attribute = value; }
	}

	public short DispLevel
	{
		get{ return disp_level; }
		private set{ disp_level = value; }
	}

	public string Title
	{
		get{ return title; }
		private set{ title = value; }
	}
	
	public string Description
	{
		get{ return description; }
		private set{ description = value; }
	}
	
	public string LyricWriter
	{
		get{ return lyric_writer; }
		private set{ lyric_writer = value; }
	}
	
	public string Composer
	{
		get{ return composer; }
		private set{ composer = value; }
	}
	
	public string Arrangement
	{
		get{ return arrangement; }
		private set{ arrangement = value; }
	}
	
	public int ClearScoreD
	{
		get{ return clear_score_d; }
		private set{ clear_score_d = value; }
	}
	
	public int ClearScoreC
	{
		get{ return clear_score_c; }
		private set{ clear_score_c = value; }
	}
	
	public int ClearScoreB
	{
		get{ return clear_score_b; }
		private set{ clear_score_b = value; }
	}
	
	public int ClearScoreA
	{
		get{ return clear_score_a; }
		private set{ clear_score_a = value; }
	}
	
	public int ClearScoreS
	{
		get{ return clear_score_s; }
		private set{ clear_score_s = value; }
	}
	
	public int ClearScoreSS
	{
		get{ return clear_score_ss; }
		private set{ clear_score_ss = value; }
	}
	
	public int UseStamina
	{
		get{ return use_stamina; }
		private set{ use_stamina = value; }
	}

	/// <summary> 失敗時獲得経験値 </summary>
	public int GetExpFailed
	{
		get{ return get_exp_failed; }
		private set{ get_exp_failed = value; }
	}
	/// <summary> 成功時基礎経験値 </summary>
	public int GetExpSuccessBase
	{
		get{ return get_exp_success_base; }
		private set{ get_exp_success_base = value; }
	}
	
	/// <summary> 錬習曲ファイル名</summary>
	public string Music
	{
		get{ return music; }
		private set{ music = value; }
	}

	/// <summary>
	/// 	 イントロの時間
	/// </summary>
	/// <value>
	/// The intro msec.
	/// </value>
	public int IntroMsec
	{
		get{ return intro_msec; }
		private set{ intro_msec = value; }
	}

	~MasterMusicData(){
	}

	//
	// 以下にマスター以外のラッパー変数、メソッド。
	//
	public MasterMusicAttributeData MasterMusicAttributeData{
		get{ return master_music_attribute; }
	}

	/// <summary> 表示ランク名漢字 </summary>
	public string DispLevelName{ get { 
			// disp_level is used directly as an index into the level-name array, so it must be a
			// valid position in that array.
			return ContentData._Str_MusicLevel[disp_level];
		}}

	/// <summary> 表示ランク名ひらがな </summary>
	public string DispLevelNameKana{ get { 
			// This uses the same disp_level index, into the kana array.
			return ContentData._Str_MusicLevel_Kana[disp_level];
		}}

	//
	// 以下リソース画像パス
	//
	// 楽曲画像
	public string PicIcon{ get { return "mj_" + mid.ToString("000");}}
	// 楽曲タイトル画像
	public string TitleIcon{ get { return "mt_" + mid.ToString("000");}}
	// 楽曲タイトル画像select
	public string TitleIconSelect{ get { return "mt_" + mid.ToString("000") + "_on";}}
	// 楽曲詳細タイトル画像
	public string MusicDetailTitle{ get { return "mdt_" + mid.ToString("000");}}
	// レベルアイコン
	public string LevelIcon{ get { return "LiveLevel" + challenge_level;}}
	// レベルアイコン文字部分
	public string LevelTextIcon{get{return "LevelText" + challenge_level;}}
	
	/// <summary> イメージアセットバンドル名を取得 </summary>
	public string ImageAssetBundle{get{return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/00/m_" + mid.ToString("000");}}
	
	/// <summary> 楽曲ファイルアセットバンドル名を取得 </summary>
	public string MusicJsonAsset{get{return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/01/mjs_" + mid.ToString("000") + "_" + challenge_level.ToString();}}
	
	/// <summary> 楽曲BGMバンドル名を取得 </summary>
	public string MusicBgmAsset{get{return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/02/mb_" + intMid().ToString("000");}}
	
	/// <summary> カメラファイルアセットバンドル名を取得 </summary>
	public string CameraAssetBundle{get{return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/03/c_" + intMid().ToString("000");}}
	
	/// <summary> ステージ用アセットバンドル名を取得 </summary>
	public string StageAssetBundle{get{return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/04/s_" + shtChallengeLevel().ToString();}}
	
	/// <summary> ミュージックバー用アセットバンドル名を取得 </summary>
	public string MusicBarAssetBundle{get{return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/05/mmp_" + mid.ToString("000") + "_" + challenge_level.ToString();}}
	
	/// <summary> イントロ用アセットバンドル名を取得 </summary>
	public string MusicIntro{
		get{
			// The intro bundle uses mid unchanged, so mid 0 gives "mi_000", unlike the BGM and
			// camera bundles.
			return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Music ) + "/06/mi_" + mid.ToString("000");
		}
	}
	
	/// <summary> masterを手動設定 </summary>
	public void SetMaster(){
		// This is public so the attribute can be loaded again. Each call creates a new attribute
		// object and runs another query.
		master_music_attribute = new MasterMusicAttributeData(no_music_attribute);
	}

	// 旧チュートリアルならmidを1に
	private int intMid(){
		// Only the BGM and camera bundle names use this. For mid 0 they become "/02/mb_001" and
		// "/03/c_001", while PicIcon still gives "mj_000".
		int local = mid;
		if(mid == 0){
			local = 1;
		}
		return local;
	}
	
	// 旧チュートリアルならchallenge_levelを1に
	private short shtChallengeLevel(){
		// The substitution is keyed on mid, not on the level. With mid 0 and challenge_level 3,
		// the stage bundle is "/04/s_1".
		short local = challenge_level;
		if(mid == 0){
			local = 1;
		}
		return local;
	}
}
