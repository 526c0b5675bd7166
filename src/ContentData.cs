/*
 * Holds shared constants and enums. Static readonly ratios compare the live Unity screen to a
 * 1280×720 reference, and server file paths are built from two-digit codes. Sort presets, a gacha
 * option table and SQL templates with string.Format slots are also kept here, along with enums
 * that number values exchanged with the server. Static initializers run once, in textual order, on
 * first use of the class, so the screen ratios and filenames are fixed from then on.
 * GetFlagTypeForStory and GetFlagTypeForMusic map story chapter/selection pairs and music ids to
 * EnumUserFlag members, falling back to None.
 */
using UnityEngine;

/// <summary>
/// Description
/// 静的な定数など定義
/// Date
/// 2012/4/22
/// </summary>
public class ContentData
{
    /// <summary>
    /// 画面比率
    /// </summary>
    public static readonly float DEFAULT_SCREEN_WIDTH = 1280.0f;
    /// <summary>
    /// Reference layout height. DISPLAY_RATIO scales the live screen height against it.
    /// </summary>
    public static readonly float DEFAULT_SCREEN_HEIGHT = 720.0f;
    /// <summary>
    /// Read once when the class initializes, so a later resolution change is not reflected. For
    /// example, a 1080-pixel-high screen gives 1080 / 720 = 1.5.
    /// </summary>
    public static readonly float DISPLAY_RATIO = (float)Screen.height / DEFAULT_SCREEN_HEIGHT;
    /// <summary>
    /// 1280 / 720 ≈ 1.778, the 16:9 reference that ASPECT_RATIO can be compared against.
    /// </summary>
    public static readonly float DEFAULT_ASPECT_RATIO = DEFAULT_SCREEN_WIDTH / DEFAULT_SCREEN_HEIGHT;
    /// <summary>
    /// The float cast on width keeps the division from being integer division. For example,
    /// 1920×1080 gives 1.778, while 2048×1536 gives 1.333.
    /// </summary>
    public static readonly float ASPECT_RATIO = (float)Screen.width / Screen.height;
	/// <summary>
	/// Expresses the target frame rate relative to 60, so a target of 30 would give 0.5. Like the
	/// other ratios, it is fixed at type initialization.
	/// </summary>
	public static readonly float FRAMERATE_RATIO = GameParam.TARGET_FRAME_RATE / 60f;

    /// <summary>
    /// サーバーファイルコードの取得
    /// </summary>
    public static string GetServerFileCode(EnumServerFileCode code)
    {
        // The "00" format pads to at least two digits, so Tips (8) becomes "08" and MasterDB (50)
        // stays "50". That gives the master DB path "50/00/md_001", and the same formatting
        // prefixes every FILENAME_* path.
        return ((int)code).ToString("00");
    } // GetServerFileCode()

	/// <summary>
	/// サーバーファイルコードの取得
	/// </summary>
	public static string GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode code)
	{
		// Same two-digit formatting for raw data codes, so User (0) becomes "00".
		return ((int)code).ToString("00");
	} // GetServerRawdataFileCode()

    /// <summary>
    /// マスターDBファイル名
    /// </summary>
    public static readonly string FILENAME_MASTERDB = GetServerFileCode(EnumServerFileCode.MasterDB) + "/00/md_001";

    /// <summary>
    /// ダウンロードディクショナリファイル名
    /// </summary>
    public static readonly string FILENAME_DLLISTDB = GetServerFileCode(EnumServerFileCode.DLList) + "/00/dd_001";

    /// <summary>
    /// TIPS画像ファイル名
    /// </summary>
    public static readonly string FILENAME_TIPS = GetServerFileCode(EnumServerFileCode.Tips) + "/00/tjs_001";

    /// <summary>
    /// オープニングムービーファイル名
    /// </summary>
    public static readonly string FILENAME_OPENINGMOVIE = GetServerFileCode(EnumServerFileCode.Opening) + "/00/op_001";

    /// <summary>
    /// オープニング音声ファイル名
    /// </summary>
    public static readonly string FILENAME_OPENINGMUSIC = GetServerFileCode(EnumServerFileCode.Opening) + "/01/op_001";

    /// <summary>
    /// 拡張子の変更
    /// </summary>
    public static readonly string FILENAME_EXTENSION = ".smile";

    /// <summary>
    /// アイテムソートオーダー
    /// </summary>
    public static readonly SortOrder[] SortOrderCostume = new SortOrder[] { SortOrder.GET_DATE, SortOrder.FAVORITE, SortOrder.ATTRIBUTE, SortOrder.STATUS, };
    /// <summary>
    /// Each preset lists the SortOrder keys offered for one list. readonly only fixes the array
    /// reference, so the elements can still be reassigned by any caller.
    /// </summary>
    public static readonly SortOrder[] SortOrderGoods = new SortOrder[] { SortOrder.GET_DATE, SortOrder.FAVORITE, SortOrder.CHARACTOR, SortOrder.STATUS, };
    public static readonly SortOrder[] SortOrderGradeUp = new SortOrder[] { SortOrder.GET_DATE, SortOrder.PARTS, SortOrder.CHARACTOR, SortOrder.STATUS, };
    /// <summary>
    /// The friend preset starts with AGREE and, unlike the item presets, has three keys instead of
    /// four.
    /// </summary>
    public static readonly SortOrder[] SortOrderFriend = new SortOrder[] { SortOrder.AGREE, SortOrder.FAVORITE, SortOrder.CHARACTOR, };

	/// <summary>
	/// お知らせジャンル名
	/// </summary>
	public static string[] INFO_GENRE_TEXT = { "Star", "Exclamation", "Box" };
	/// <summary>
	/// Index 0 is empty so the array can be indexed directly by an EnumMusicLevel value. For
	/// example, (int)LevelHard is 4, which gives "HARD".
	/// </summary>
	public static string[] _Str_MusicLevel = { string.Empty, "LESSON", "EASY", "NORMAL", "HARD", "EXTRA" };
	/// <summary>
	/// Runs parallel to _Str_MusicLevel and uses the same index rule, so index 4 gives the label
	/// matching LevelHard's comment.
	/// </summary>
	public static string[] _Str_MusicLevel_Kana = { string.Empty, "レッスン", "ミニステージ", "ライブ", "野外ライブ", "スペシャル" };
	/// <summary>
	/// ガチャデータ保存場所
	/// </summary>
	public static GATYA_SELECT[] GATYA_SELECT_LIST = new GATYA_SELECT[] {
		new GATYA_SELECT( 1,   "Crystal",  1, 5, "Left",   "クリスタル", false, "lig", GATYA_SELECT.RareType.Lig),
		new GATYA_SELECT( 2,   "Crystal",  3, 7, "Center", "クリスタル", false, "nom", GATYA_SELECT.RareType.Nom),
		new GATYA_SELECT( 3,   "Crystal",  5, 9, "Right",  "クリスタル", true,  "pre", GATYA_SELECT.RareType.Pre),
		new GATYA_SELECT(11,   "Heart",  5000, 5, "Left",   "スマイルハート", false, "lig", GATYA_SELECT.RareType.Lig),
		new GATYA_SELECT(12,   "Heart", 30000, 7, "Center", "スマイルハート", false, "nom", GATYA_SELECT.RareType.Nom),
	};


	/// <summary>
	/// ステータス初期設定
	/// </summary>
	public static int MAIN_CHARACTOR_NUM = 6;
	/// <summary>
	/// These counts are public static but not readonly, so any code can change them at runtime.
	/// </summary>
	public static int PROFILE_CHARACTOR_NUM = 6;

	/// <summary>
	/// Four costume parts match EnumPartsID values 1 through 4.
	/// </summary>
	public static int COSTUME_PARTS_NUM = 4;
	public static int GOODS_PARTS_NUM = 4;
	/// <summary>
	/// Goods part ids begin at 11, the value of GOODS_HEAD, so the four goods parts span 11 to 14.
	/// </summary>
	public static int GOODS_PARTS_START = 11;

	/// <summary>
	/// Unit counts for costume and goods sets. Like the other counts here, they stay writable.
	/// </summary>
	public static int COSTUME_UNIT_NUM = 5;
	public static int GOODS_UNIT_NUM = 1;

	/// <summary>
	/// Upper limits for the crystal and smile heart balances.
	/// </summary>
	public static int MAX_STATUS_CRYSTAL = 9999;
	public static int MAX_STATUS_SMILE = 999999;

	/// <summary>
	/// メール、お知らせ関係
	/// </summary>
	public static readonly string[] MAIL_IMAGE_DELIMITER = new string[] { "#" };
	/// <summary>
	/// A plain literal placeholder, unlike MAIL_TAG_CHALLENGECLASS, which is a regex pattern.
	/// </summary>
	public static readonly string MAIL_TAG_ITEM = "$item$";
	public static readonly string MAIL_TAG_NUM = "$num$";
	/// <summary>
	/// A verbatim regex. The \$ escapes stop $ from acting as an anchor, and \d+ needs at least one
	/// digit, so "$class_3$" matches while "$class_$" does not.
	/// </summary>
	public static readonly string MAIL_TAG_CHALLENGECLASS = @"\$class_\d+\$";

    /// <summary>
    /// JSONのハッシュキー
    /// </summary>
    public const string DATA_KEY_TYPE                   = "type";           //!< データID取得用キー
    /// <summary>
    /// Key for reading the data list out of a JSON payload.
    /// </summary>
    public const string DATA_DATA_LIST                  = "data";           //!< データリスト取得用キー

    public const int    VALUE_STORY_MAIN_STORY			= 0;                //!< メインストーリー処理用
    /// <summary>
    /// Also the divisor GetFlagTypeForStory uses to turn a chapter-0 selection into a main story
    /// part number.
    /// </summary>
    public const int    VALUE_STORY_SPECIAL_STORY		= 100;              //!< スペシャルストーリー処理用

	public static short GetShortFromBool(bool flg)
	{
		// Returns 1 for true and 0 for false, with no other results.
		return flg ? (short)1 : (short)0;
	}

	/// <summary>
	/// ストーリー、楽曲のフラグステータス取得
	/// </summary>
	public static EnumUserFlag GetFlagTypeForStory( int chapter, int selection )
	{
		// Chapters 1–6 map straight to sub-story flags and ignore the selection. Any other chapter
		// falls through to None.
		switch( chapter )
		{
		case 0:
			// Integer division picks the hundreds band. For example, selection 150 gives 1, which
			// maps to MainStory1stClear, and 250 gives 2. A selection of 99 gives 0, and 400 gives
			// 4; both reach default and, via the break, return None.
			switch( selection / VALUE_STORY_SPECIAL_STORY )
			{
			case 1:		return EnumUserFlag.MainStory1stClear;
			case 2:		return EnumUserFlag.MainStory2ndClear;
			case 3:		return EnumUserFlag.MainStory3rdClear;
			default:	break;
			} // switch
			// Leaves the outer switch so chapter 0 with an unmatched selection returns None.
			break;
		case 1:		return EnumUserFlag.SubStoryYurinaClear;
		case 2:		return EnumUserFlag.SubStoryAiriClear;
		case 3:		return EnumUserFlag.SubStoryMayuClear;
		case 4:		return EnumUserFlag.SubStoryRurikaClear;
		case 5:		return EnumUserFlag.SubStoryKaedeClear;
		case 6:		return EnumUserFlag.SubStoryTiinaClear;
		default:	break;
		} // switch

		// Shared fallback for unmatched chapters and for chapter 0 selections outside 100–399.
		return EnumUserFlag.None;
	} // GetFlagTypeForStory()

	/// <summary>
	/// 楽曲
	/// </summary>
	public static EnumUserFlag GetFlagTypeForMusic( int mid )
	{
		// Only ids 1–4, 6, 8–10, 12 and 13 have flags. Ids such as 5, 7, 11 or 14 return None.
		switch( mid )
		{
		case 1:			return EnumUserFlag.Music01Clear;
		case 2:			return EnumUserFlag.Music02Clear;
		case 3:			return EnumUserFlag.Music03Clear;
		case 4:			return EnumUserFlag.Music04Clear;
		case 6:			return EnumUserFlag.Music06Clear;
		case 8:			return EnumUserFlag.Music08Clear;
		case 9:			return EnumUserFlag.Music09Clear;
		case 10:		return EnumUserFlag.Music10Clear;
		case 12:		return EnumUserFlag.Music12Clear;
		case 13:		return EnumUserFlag.Music13Clear;
		default:		return EnumUserFlag.None;
		} // switch
	} // GetFlagTypeForMusic()

	/// <summary>
	/// ガチャ選択肢
	/// </summary>
	public struct GATYA_SELECT
	{
		/// <summary>
		/// GATYA_SELECT is a struct, so reading an element from GATYA_SELECT_LIST into a local
		/// copies it. Changes to the local do not reach the array.
		/// </summary>
		public int ID;
		public int USE_NUM;
		public int SECOND;
		public string SHOW_SPR_NAME;
		public string POSITION;
		public string USE_TYPE;
		public string USE_TYPE_NAME;
		public bool FLG_GOLD;
		public RareType RARE_TYPE;

		/// <summary>
		/// Arguments come in a different order from the fields. The second argument is use_type and
		/// the third is use_num, so the list entry with id 11 sets USE_TYPE "Heart", USE_NUM 5000
		/// and SECOND 5.
		/// </summary>
		public GATYA_SELECT(int id, string use_type, int use_num, int second, string position, string use_type_name, bool flg_gold, string show_name, RareType rare)
		{
			// All nine fields are assigned, as a struct constructor must do before it returns.
			ID = id;
			USE_NUM = use_num;
			SECOND = second;
			POSITION = position;
			USE_TYPE = use_type;
			USE_TYPE_NAME = use_type_name;
			FLG_GOLD = flg_gold;
			SHOW_SPR_NAME = show_name;
			RARE_TYPE = rare;
		}

		/// <summary>
		/// Numbered 0–2. In GATYA_SELECT_LIST, each entry pairs a rarity with the show name of the
		/// same spelling.
		/// </summary>
		public enum RareType
		{
			Lig = 0,
			Nom,
			Pre,
		}
	} // GATYA_SELECT

	/// <summary>
	/// Values after None are implicit: TutorialEnd is 1, and the count runs up to Music13Clear at
	/// 23. Inserting a member in the middle renumbers every member after it.
	/// </summary>
	public enum EnumUserFlag
	{
		/// <summary>
		/// Returned by both flag lookups when no flag applies.
		/// </summary>
		None = 0,

		TutorialEnd,
		FirstTweet,
		FirstStoryEnd,
		FirstFriendEnd,

		MainStory1stClear,
		MainStory2ndClear,
		MainStory3rdClear,

		SubStoryYurinaClear,
		SubStoryAiriClear,
		SubStoryMayuClear,
		SubStoryRurikaClear,
		SubStoryKaedeClear,
		SubStoryTiinaClear,

		Music01Clear,
		Music02Clear,
		Music03Clear,
		Music04Clear,
		Music06Clear,
		Music08Clear,
		Music09Clear,
		Music10Clear,
		Music12Clear,
		Music13Clear,
	}

	/// <summary>
	/// ユーザフラグの値
	/// </summary>
	public enum EnumUserFlagValue
	{
		/// <summary>
		/// DEFAULT is 0 and END is 1.
		/// </summary>
		DEFAULT = 0,
		END,
	}

	public enum SortOrder
	{
		/// <summary>
		/// Numbering starts at 1, so default(SortOrder), which is 0, is not a named member.
		/// </summary>
		GET_DATE = 1,
		FAVORITE,
		ATTRIBUTE,
		STATUS,
		PARTS,
		CHARACTOR,
		AGREE,
	};

	/// <summary>
	/// リストのソートオーダー
	/// </summary>
	public enum SortOrderKind
	{
		/// <summary>
		/// Numbered implicitly from 0.
		/// </summary>
		COSTUME,
		GOODS,
		GRADEUP,
	};

	/// <summary>
	/// SQLステートメント
	/// </summary>
	public class SqlStrings
	{
		/// <summary>
		/// The strings are public static and writable. Their {n} slots are filled with
		/// string.Format, which inserts the values as text. Slots wrapped in quotes, such as '{1}',
		/// expect string values; the others expect numbers.
		/// </summary>
		public SqlStrings() {}

		/// <summary>
		/// Master
		/// </summary>
		public static string StrSelectMasterCharacter                = "SELECT cid,last_name,first_name,description,description2,charactor_color,face_x,face_y FROM master_character WHERE cid = {0};";
		public static string StrSelectMasterCostume                  = "SELECT cid,pid,id_item,level_item,flag_individual,no_music_attribute,value_parameter,rare,value_sell,name,description,level_max,id_level_pattern FROM master_costume WHERE cid = {0} AND pid = {1} AND id_item = {2} AND level_item = {3};";
		public static string StrSelectMasterGoods                    = "SELECT cid,pid,id_item,level_item,value_parameter,rare,value_sell,point_up_value,consumption_smile,name,description,level_max,id_level_pattern FROM master_goods WHERE cid = {0} AND pid = {1} AND id_item = {2} AND level_item = {3};";
		/// <summary>
		/// Looks up the exp needed for one level of one growth pattern.
		/// </summary>
		public static string StrSelectMasterLevelPattern             = "SELECT id_level_pattern,level,need_exp_value FROM master_level_pattern WHERE id_level_pattern = {0} AND level = {1};";
		public static string StrSelectMasterMail                     = "SELECT genre,mail_title,mail_body,cid,pid,id_item,num FROM master_mail WHERE id_mail = {0};";
		public static string StrSelectMasterMusic                    = "SELECT mid,challenge_level,no_music_attribute,title,description,lyric_writer,composer,arrangement,clear_score_d,clear_score_c,clear_score_b,clear_score_a,clear_score_s,clear_score_ss,use_stamina,get_exp_failed,get_exp_success_base,music,intro_msec FROM master_music WHERE mid = {0} AND challenge_level = {1};";
		public static string StrSelectMasterMusicAttribute           = "SELECT no_music_attribute,name_music_attribute,color_music_attribute FROM master_music_attribute WHERE no_music_attribute = {0};";
		public static string StrSelectMasterRank                     = "SELECT rank,need_exp_value,up_value_stamina,status_card,num_take_photo FROM master_rank WHERE rank = {0};";
		public static string StrSelectMasterStory                    = "SELECT chapter,selection,index_title,index_title,story_title,filename_story,create_date FROM master_story WHERE chapter = {0} AND selection = {1};";
		/// <summary>
		/// LIMIT 1 returns at most one row even if several rows share cid and voice_data.
		/// </summary>
		public static string StrSelectMasterVoice                    = "SELECT id_voice,cid,voice_data,voice_group,need_passion_charactor FROM master_voice WHERE cid = {0} AND voice_data='{1}' LIMIT 1;";
		/// <summary>
		/// {1} takes zero or more StrSelectMasterVoiceFromGroupWhereGroup fragments, and {2} takes
		/// StrSelectMasterVoiceFromGroupWhereCid or an empty string. For example, groups 1000 and
		/// 1001 with cid 3 give "WHERE (voice_group = 1000  OR voice_group = 1001)  AND cid = 3".
		/// ORDER BY RANDOM() LIMIT 1 then picks one random matching row.
		/// </summary>
		public static string StrSelectMasterVoiceFromGroup           = "SELECT id_voice,cid,voice_data,voice_group,need_passion_charactor FROM master_voice WHERE (voice_group = {0} {1}) {2} ORDER BY RANDOM() LIMIT 1;";
		/// <summary>
		/// Same group filter without a cid slot or random pick, so every matching voice is
		/// returned.
		/// </summary>
		public static string StrSelectMasterVoiceListFromGroup       = "SELECT id_voice,cid,voice_data,voice_group,need_passion_charactor FROM master_voice WHERE (voice_group = {0} {1});";
		/// <summary>
		/// The leading space keeps each appended fragment separate from the previous token.
		/// </summary>
		public static string StrSelectMasterVoiceFromGroupWhereGroup = " OR voice_group = {0}";
		public static string StrSelectMasterVoiceFromGroupWhereCid   = " AND cid = {0}";
		/// <summary>
		/// UNION ALL merges the item ids from both tables, and the descending sort with LIMIT 1
		/// yields the single highest one. If both tables are empty, no row is returned.
		/// </summary>
		public static string StrSelectMasterMaxItemId                = "SELECT id_item FROM (SELECT id_item from master_costume UNION ALL SELECT id_item from master_goods) ORDER BY id_item DESC LIMIT 1";
		public static string StrSelectMasterWeekryChallengeClassName = "SELECT name FROM master_weekly_challenge_class WHERE no_class = {0};";

		/// <summary>
		/// ダウンロードリスト
		/// </summary>
		public static string StrSelectDLListVersion                  = "SELECT os, no, app_version, resource_index FROM master_version where no  = (SELECT MAX(no) AS no FROM master_version WHERE os = '{0}' GROUP BY os ) and os = '{0}'";
		/// <summary>
		/// Lists files not yet downloaded (flag 0) for one genre, in file_id order.
		/// </summary>
		public static string StrSelectDownloadList                   = "SELECT file_path FROM master_download_list WHERE flag_download = 0 AND genre_download = {0} ORDER BY file_id ASC";
		/// <summary>
		/// Counts files already downloaded (flag 1), with the genre fixed at 0 rather than taken as
		/// a parameter.
		/// </summary>
		public static string StrSelectDownloadListNum                = "SELECT count(file_path) as count FROM master_download_list WHERE flag_download = 1 AND genre_download = 0";
		/// <summary>
		/// Returns the stored hash and download flag for one file path.
		/// </summary>
		public static string StrSelectFileHash                       = "SELECT file_hash,flag_download FROM master_download_list WHERE file_path = '{0}'";
		/// <summary>
		/// Sets the flag StrSelectDownloadList filters on, so the file drops out of later pending
		/// lists.
		/// </summary>
		public static string StrUpdateDownloadFlag                   = "UPDATE master_download_list SET flag_download = 1 WHERE file_path = '{0}'";

		/// <summary>
		/// チュートリアルカードガチャ用
		/// </summary>
		public static string StrTutorialSelectMasterCostume          = "SELECT cid,pid,id_item,level_item,flag_individual,no_music_attribute,value_parameter,rare,value_sell,name,description,level_max,id_level_pattern FROM master_costume WHERE pid = 4 AND id_item > 0 AND id_item < 5000 AND level_item = 1 AND rare = 1 ORDER BY RANDOM() LIMIT 1;";
		/// <summary>
		/// {0} chooses the rarity, and one random level-1 goods row is returned.
		/// </summary>
		public static string StrTutorialSelectMasterGoods            = "SELECT cid,pid,id_item,level_item,value_parameter,rare,value_sell,point_up_value,consumption_smile,name,description,level_max,id_level_pattern FROM master_goods WHERE level_item = 1 AND rare = {0} ORDER BY RANDOM() LIMIT 1;";
	} // SqlStrings


	/// <summary>
	/// JSONキー
	/// </summary>
	/// <remarks>
	/// 基本データ
	/// </remarks>
	public enum EnumBaseDataKey
	{
		/// <summary>
		/// Member names use the key spelling itself, so ToString() gives text such as
		/// "result_code".
		/// </summary>
		app_ver,	///< アプリバージョン
		platform,	///< プラットフォーム
		uid,		///< ユーザID
		time,		///< リクエスト日付
		result_code,///< 戻りコード
		data,		///< ゲームデータ
	} // EnumBaseDataKey


	/// <summary>
	/// ゲームデータ
	/// </summary>
	/// <remarks>
	/// クライアントバージョンの授受に使用。
	/// </remarks>
	public enum EnumDataKey
	{
		/// <summary>
		/// Explicit starts group the keys by hundreds. User keys run from 101 to 120
		/// (user_charge_history), and the explicit 126 leaves 121–125 unassigned.
		/// </summary>
		user_status = 101,				///< ユーザステータス
		user_parameter,					///< ユーザパラメータ
		user_flag,						///< ユーザフラグ
		user_story,						///< ストーリーステータス
		user_character,					///< 所持キャラクタ
		user_character_equipment,		///< キャラクタステータス
		user_goods_equipment,			///< グッズ
		user_item,						///< アイテム
		user_item_status,				///< アイテムステータス
		user_friend,					///< フレンド
		user_login_bonus,				///< ログインボーナス
		user_info,
		user_mail,						///< メール
		user_music_status,				///< 楽曲
		user_photo,						///< フォトデータ
		user_ranking,					///< ランキング
		user_score,						///< スコアデータ
		user_tribute,					///< 推しデータ
		user_event,
		user_charge_history,			///< クリスタル課金履歴
		user_mission_weekry = 126,		///< 【バージョン18以上対象】週替わりチャレンジミッション
		user_mission_weekry_Remuneration = 127,	///< 【バージョン18以上対象】週替わりチャレンジ報酬情報

		/// <summary>
		/// Delivery keys run from 201 to 205.
		/// </summary>
		delivery_info = 201,			///< お知らせ
		delivery_login_bonus,
		delivery_event_info,
		delivery_ranking,
		delivery_ranking_item,

		/// <summary>
		/// Master keys run from 301 (master_character) to 308 (master_voice).
		/// </summary>
		master_character = 301,			///< マスタキャラクタ
		master_costume,					///< マスタコスチューム
		master_goods,					///< マスタグッズ
		master_level_pattern,			///< マスタ成長計画
		master_music,					///< マスタ楽曲
		master_music_attribute,			///< マスタ楽曲属性
		master_story,					///< マスタストーリー
		master_voice,					///< マスタボイス

		/// <summary>
		/// Keys 401–403, then 410 and 411, then error at 500.
		/// </summary>
		user_input_keepcode = 401,		///< 利用規約同意データ
		user_create,					///< ユーザ作成リクエスト
		user_issue_keepcode,			///< 引き継ぎコード発行リクエスト

		user_live_support = 410,		///< ライブ援助データ
		user_basic_simple,				///< 基本情報（引き継ぎ完了時）

		error = 500,					///< エラー情報
	} // EnumDataKey

	/// <summary>
	/// サーバーとの通信データ種別
	/// </summary>
	public enum EnumConnectionDataType
	{
		/// <summary>
		/// Request kinds are numbered in bands: Basic from 101, Receive 201–211, Update 301–321,
		/// further updates 351–358, 381, and Signify 401–404.
		/// </summary>
		BasicAlive = 101,
		BasicClockTime,

		ReceiveAllUserInfos = 201,
		ReceiveGameData,
		ReceiveRankingMember,
		ReceiveRanking,
		ReceiveEvent,
		ReceiveBlog,
		ReceiveSupportCalalog,
		ReceiveSupportThumbnail,
		ReceiveSupportPicture,
		ReceiveFriendCatalog,
		ReceiveInfoMail,

		/// <summary>
		/// UpdateSellItem lands on 308 and UpdateCostumeUpgrade on 309. Both numbers appear as
		/// prefixes in EnumConnectionErrorCode.
		/// </summary>
		UpdateMailStatus = 301,
		UpdateInfoStatus,
		UpdateRankingMember,
		UpdateStoryStatus,
		UpdateScoreInfo,
		UpdateFriendPrefer,
		UpdateFavoriteCostume,
		UpdateSellItem,
		UpdateCostumeUpgrade,
		UpdateEquipGoods,
		UpdateGatyaDrawing,
		UpdateFriendDelete,
		UpdateFriendApply,
		UpdateCostumeUnitCopy,
		UpdateGatyaEntry,
		UpdateLoginBonus,
		UpdateFriendFavorite,
		UpdateUserFlag,
		UpdateEquipCostume,
		UpdateEvent,
		UpdateAccountEntry,

		/// <summary>
		/// Restarts at 351, giving UpdateChangeName 351, UpdateUseStamina 352 and UpdateUseCristal
		/// 354.
		/// </summary>
		UpdateChangeName = 351,
		UpdateUseStamina,
		UpdateChangePicture,
		UpdateUseCristal,
		UpdateResultAccounting,
		UpdateExpandCostumeBox,
		UpdateExpandGoodsBox,
		UpdateFaboriteMember,

		UpdateLiveError = 381,

		/// <summary>
		/// SignifyRestoreCode is 401 and SignifyConfirmGiftCode is 404.
		/// </summary>
		SignifyRestoreCode = 401,
		SignifyCreateUserDate,
		SignifyIssueKeepCode,
		SignifyConfirmGiftCode,
	} // EnumConnectionDataType

	/// <summary>
	/// サーバーに送信するイベントステータスフラグ一覧
	/// </summary>
	/// <remarks>
	/// この値は送受信で使用されます。
	/// </remarks>
	public enum EnumEventStatusFlag
	{
		/// <summary>
		/// -1 keeps "not set" apart from the sent values 0–2.
		/// </summary>
		None = -1,						//!< 未設定（送信しない）
		StatusNew = 0,                  //!< 未読
		StatusRead,                     //!< 既読
		StatusDelete,                   //!< 削除状態
	};

	/// <summary>
	/// サーバーに送信するフレンドステータスフラグ一覧
	/// </summary>
	/// <remarks>
	/// この値は送受信で使用されます。
	/// </remarks>
	public enum EnumFriendStatusFlag
	{
		/// <summary>
		/// Follow, follower, friend and delete states sit in separate bands of ten, starting at 1,
		/// 10, 20 and 30.
		/// </summary>
		StatusFollow = 1,               //!< フォロー中
		StatusFollowRefuse,             //!< フォロー中      (拒否・電話帳同期しなかった場合)

		StatusFollowerNew = 10,         //!< 新フォロワー
		StatusFollower,                 //!< フォロワー
		StatusFollowerRefuse,           //!< フォロワー      (拒否)

		StatusFriendNew = 20,           //!< 新フレンド      (新フォロワー、自動フォロー/※フォローしていない場合は自分がフォローに含まれる)
		StatusFriend,                   //!< フレンド        (フォローに含まれていない場合は自動フォローをONに登録する)
		StatusFavorite,                 //!< お気に入り      (フレンドに含むことが前提)

		StatusDelete = 30,              //!< 削除状態
		StatusDeleted,                  //!< 削除済状態
	};

	/// <summary>
	/// サーバーとのコネクションエラーコード
	/// </summary>
	/// <remarks>
	/// サーバーで判定しているコードと連動。
	/// </remarks>
	public enum EnumConnectionErrorCode : int
	{
		/// <summary>
		/// Each value is its three-digit prefix times 100 plus a sequence number, so 30801 is 308 ×
		/// 100 + 1. The prefix matches an EnumConnectionDataType value in cases such as 308
		/// (UpdateSellItem) and 352 (UseStamina).
		/// </summary>
		_302_ITEMBOX_NOT_ENOUGH				= 30201,			///< "アイテムＢＯＸに空きがありません"
		_302_STAMINA_MAX					= 30202,			///< "体力が最大値のため、体力を回復できません"

		_303_RANKING_ALREADY_SELECT			= 30301,			///< "【返却】既に入替え済みのランキング対象者"
		_303_RANKING_TERM_END				= 30302,			///< "【返却】ランキングが終了している"

		_306_MY_FRIEND_MAX					= 30601,			///< "【返却】自分の最大フレンド数を超える"
		_306_PARTNER_FRIEND_MAX				= 30602,			///< "【返却】対象の最大フレンド数を超える"

		_308_FAVORITE_SELL					= 30801,			///< "【返却】お気に入りに設定されているので売却不可"
		_308_EQUIPMENT_ITEM					= 30802,			///<"【返却】装備中アイテムの売却不可"

		_309_GOODS_GRADEUP					= 30901,			///<"【返却】強化費用に使用するアイテムが、装備に変更され売却不可"
		_309_GOODS_NODELETE					= 30902,			///<"【返却】強化費用に使用するアイテムが、お気に入りに変更されて削除不可"
		_309_COSTUME_MAX_LEVEL				= 30903,			///<"【返却】最大ランクに達しているので強化不可"
		_309_NO_SMILE						= 30904,			///<"【返却】スマイルハートが足りない"

		_313_MY_FRIEND_MAX					= 31301,			///< "【返却】自分の最大フレンド数を超える"
		_313_PARTNER_FRIEND_MAX				= 31302,			///< "【返却】相手の最大フレンド数を超える"

		_315_NO_CRYSTAL						= 31501,			///< "【返却】使用するクリスタルが足りない"
		_315_NO_SMILE						= 31502,			///< "【返却】使用するスマイルハートが足りない"

		_317_FRIEND_REQUEST_ERROR			= 31701,			///<"【返却】フレンドになることができないユーザの相手に、フレンド申請を送ろうとしている"

		_318_STATUS_ALREADY_ON				= 31801,			///<"【返却】対象のユーザ状態フラグ既に99で更新済み"

		_319_COSTUME_NOT_HAVE				= 31901,			///<"【返却】装備しようとしているアイテムをユーザが持っていない"
		_319_PARTS_NOFIT					= 31902,			///<"【返却】カテゴリーが装備部位（pid）と不一致のアイテムを装備しよう（id_item × pid:個人名、pid:パーツ）"

		_321_CRYSTAL_MAX					= 32101,			///<"【返却】クリスタルが上限に達している"

		_351_NOT_CHANGE_TERM				= 35101,			///<"【返却】「入力できない文字が含まれる」または「32文字以上の入力」"
		_351_NG_CHAR						= 35102,			///<"【返却】変更変更できない用語"

		_352_STAMINA_NOT_ENOUGH				= 35201,			///<"【返却】体力が足りないため楽曲を実行不可"

		_354_CRYSTAL_NOT_ENOUGH				= 35401,			///<"【返却】クリスタルが足りない"

		_355_CRYSTAL_CHARGE_NOT_MATCH		= 35501,			///<"【返却】クリスタル内訳の合計と、追加するクリスタル数とが不一致"

		_356_CRYSTAL_NOT_ENOUGH				= 35601,			///<"【返却】クリスタルが足りない"

		_357_CRYSTAL_NOT_ENOUGH				= 35701,			///<"【返却】クリスタルが足りない"

		_401_CODE_NOT_ACCORD				= 40101,			///<"【返却】入力された引継ぎI Dとパスコードが一致しない"
		_401_NOT_INPUT_TERM					= 40102,			///<"【返却】入力されていない"

		_402_NG_CHAR						= 40201,			///<"【返却】変更変更できない用語"

		_404_SERIAL_NOT_ACCORD				= 40401,			///<"【返却】シリアルコードが一致しない"
		_404_SERIAL_ALREADY_GET				= 40402,			///<"【返却】シリアルコード報酬取得者で一致するデータが存在する"
		_404_SERIAL_ALREADY_COMP			= 40403,			///<"【返却】位置コードキャンペーン報酬取得者で、一致するデータが存在する"

		_405_SERIAL_NOT_ACCORD				= 40501,			///<"【返却】シリアルコードが一致しない"
		_405_SERIAL_ALREADY_COMP			= 40502,			///<"【返却】コネクトを完了しているユーザ"

	} // EnumConnectionErrorCode

	/// <summary>
	/// サーバーに送信する楽曲難易度一覧
	/// </summary>
	/// <remarks>
	/// この値は送受信で使用されます。
	/// </remarks>
	public enum EnumMusicLevel : short
	{
		/// <summary>
		/// The values 1–5 serve as indexes into _Str_MusicLevel and _Str_MusicLevel_Kana, whose
		/// index 0 is empty.
		/// </summary>
		LevelLesson = 1,            //!< レッスン
		LevelEasy,                  //!< ミニステージ
		LevelNormal,                //!< ライブ
		LevelHard,                  //!< 野外ライブ
		LevelExtra,                 //!< スペシャル
	}

	/// <summary>
	/// お知らせメールのステータスフラグ一覧
	/// </summary>
	public enum EnumMailStatusFlag : int
	{
		/// <summary>
		/// Numbered 0–4 in the listed order.
		/// </summary>
		StatusNew = 0,					//!< 新着
		StatusNoread,					//!< 未読
		StatusRead,						//!< 既読
		StatusKeep,						//!< 保存
		StatusDelete,					//!< 削除状態
	};

	/// <summary>
	/// お知らせメールの種類
	/// </summary>
	public enum EnumMailType
	{
		/// <summary>
		/// Starts at 1, so 0 is not a named type.
		/// </summary>
		INFO = 1,						//!< お知らせ
		MAIL,							//!< メール
	};

	/// <summary>
	/// 楽曲ステータス一覧
	/// </summary>
	public enum EnumMusicStatusFlag
	{
		/// <summary>
		/// Numbered 0–3.
		/// </summary>
		StatusNewNoDisp = 0,			//!< 新着表示なし
		StatusNewDisp,					//!< 新着表示あり
		StatusLib,						//!< ライブラリ
		StatusLimitLib,					//!< リミったライブラリ
	};

	/// <summary>
	/// お知らせアイコン種類一覧
	/// </summary>
	public enum EnumInfoGenre : short
	{
		/// <summary>
		/// Values 0–2 line up with the entries of INFO_GENRE_TEXT, so GenreBox (2) gives "Box".
		/// </summary>
		GenreStar = 0,					//!< ★
		GenreExclamation,				//!< ！
		GenreBox,						//!< Box
	};

	/// <summary>
	/// 配信ファイルのGenreType
	/// </summary>
	public enum EnumDownloadGenre : int
	{
		/// <summary>
		/// These are the values of the genre_download column that StrSelectDownloadList filters on.
		/// StrSelectDownloadListNum fixes it at StatusDefault (0).
		/// </summary>
		StatusDefault = 0,				///< 標準
		StatusBeforeTips,				///< トップメニューに行く前のTips
	};

	/// <summary>
	/// サーバーファイルコード
	/// </summary>
	public enum EnumServerFileCode : int
	{
		/// <summary>
		/// Numbered 0–13 up to Opening, with MasterDB jumping to 50. GetServerFileCode turns them
		/// into path prefixes such as "02" for DLList and "13" for Opening.
		/// </summary>
		LargeModel = 0,
		SDModel,
		DLList,
		Item,
		Music,
		Info,
		Mail,
		EventBanner,
		Tips,
		Story,
		EyeContact,
		Sound,
		Atlas,
		Opening,

		MasterDB = 50,
	};

	/// <summary>
	/// サーバーRawデータファイルコード
	/// </summary>
	public enum EnumServerRawdataFileCode : int
	{
		/// <summary>
		/// The only raw data code, formatted as "00".
		/// </summary>
		User = 0,
	};

	/// <summary>
	/// バンドルのアトラス
	/// </summary>
	public enum EnumBundleAtlasCode : int
	{
		/// <summary>
		/// Numbered 1–5.
		/// </summary>
		MenuTutorial = 1,
		GatyaResult,
		GatyaChara,
		GatyaLargeChara,
		RecommendProfile,
	};

	/// <summary>
	/// イベント管理用のジャンル
	/// </summary>
	public enum EnumEventGenre
	{
		/// <summary>
		/// Numbered 0–8 in the listed order.
		/// </summary>
		EventNormal = 0,
		EventRanking,
		EventMusic,
		EventSpecialStory,
		EventStoryTop,
		EventCampaignGatya,
		EventSpecialGatya,
		EventSerialCode,
		EventUrl,
	};

	/// <summary>
	/// ストーリーステータス一覧
	/// </summary>
	public enum EnumStoryStatusFlag
	{
		/// <summary>
		/// Numbered 0–3.
		/// </summary>
		StatusNoDisp = 0,				///< 非表示
		StatusNewDisp,					///< NEW表示あり
		StatusLib,						///< ライブラリ
		StatusClear,					///< ライブラリ＆クリア
	};

	/// <summary>
	/// アイテムステータス一覧
	/// </summary>
	public enum EnumItemStatusFlag
	{
		/// <summary>
		/// Numbered 0–3.
		/// </summary>
		StatusNew = 0,					///< 新着
		StatusKeep,						///< 通常
		StatusFavorite,					///< お気に入り
		StatusDelete,					///< 削除クッキータグ
	} // EnumItemStatusFlag

	/// <summary>
	/// コストチューム部位ID一覧
	/// </summary>
	public enum EnumPartsID
	{
		/// <summary>
		/// Costume parts use 1–4 and goods parts use 11–14, which matches COSTUME_PARTS_NUM,
		/// GOODS_PARTS_START and GOODS_PARTS_NUM.
		/// </summary>
		COSTUME_TOPS = 1,				///< トップス
		COSTUME_BOTTOM = 2,				///< ボトム
		COSTUME_SHOES = 3,				///< シューズ
		COSTUME_ACCE = 4,				///< アクセサリー

		GOODS_HEAD = 11,				///< ヘアアクセサリー
		GOODS_JACKET = 12,				///< ジャケット
		GOODS_INNER = 13,				///< インナー
		GOODS_HAND = 14,				///< スティックモーション
	}

	/// <summary>
	/// アイテム配布/消費時のステータスフラグ
	/// </summary>
	public enum EnumItemDataType
	{
		/// <summary>
		/// Stamina, smile heart and crystal are 3, 4 and 5 here but 0, 1 and 2 in EnumOtherItemId,
		/// so a plain cast between the two enums changes meaning.
		/// </summary>
		TypeItemNone,					///< None
		TypeItemCostume,				///< コスチューム
		TypeItemGoods,					///< グッズ
		TypeItemStamina,				///< スタミナ
		TypeItemSmileHeart,				///< スマイルハート（お金）
		TypeItemCrystal,				///< クリスタル

	}; // EnumItemDataType

	/// <summary>
	/// その他アイテム配布/消費時のステータスフラグ
	/// </summary>
	public enum EnumOtherItemId : int
	{
		/// <summary>
		/// Numbered from 0 for the three non-item resources.
		/// </summary>
		TypeItemStamina = 0,			///< スタミナ
		TypeItemSmileHeart,				///< スマイルハート（お金）
		TypeItemCrystal,				///< クリスタル

	} // EnumOtherItemId

	/// <summary>
	/// ボイス再生用のグループID一覧
	/// </summary>
	/// <remarks>
	/// マスターで登録されているgroup_id
	/// </remarks>
	public enum EnumVoiceGroup : short
	{
		/// <summary>
		/// ライブ
		/// </summary>
		LiveVoice1 = 1,
		/// <summary>
		/// Implicit values continue from the explicit start: LiveVoice2 to LiveVoice4 are 2 to 4,
		/// and the later bands work the same way.
		/// </summary>
		LiveVoice2,
		LiveVoice3,
		LiveVoice4,

		/// <summary>
		/// スピーカータイム
		/// </summary>
		SpeakerTime1 = 1000,
		/// <summary>
		/// The speaker time groups span 1000–1005. Common and the five time-of-day names on the
		/// next line are aliases for them.
		/// </summary>
		SpeakerTime2,
		SpeakerTime3,
		SpeakerTime4,
		SpeakerTime5,
		SpeakerTime6,
		// ホームの挨拶（時間帯）
		Common = SpeakerTime1, Morning = SpeakerTime2, Noon = SpeakerTime3, Afternoon = SpeakerTime4, Evening = SpeakerTime5, Midnight = SpeakerTime6,

		/// <summary>
		/// スピーカー月
		/// </summary>
		SpeakerMonth1 = 1101,
		SpeakerMonth2,
		SpeakerMonth3,
		SpeakerMonth4,
		SpeakerMonth5,
		SpeakerMonth6,
		SpeakerMonth7,
		SpeakerMonth8,
		SpeakerMonth9,
		SpeakerMonth10,
		SpeakerMonth11,
		SpeakerMonth12,
		/// <summary>
		/// Only Month_01 is set explicitly. Each later alias counts up from the member before it,
		/// so Month_02 is 1102, the same as SpeakerMonth2. Enum.ToString on a value with two names
		/// may return either name.
		/// </summary>
		Month_01 = SpeakerMonth1, Month_02, Month_03, Month_04, Month_05, Month_06, Month_07, Month_08, Month_09, Month_10, Month_11, Month_12,

		/// <summary>
		/// スピーカー季節
		/// </summary>
		SpeakerSeason1 = 1201,
		SpeakerSeason2,
		SpeakerSeason3,
		SpeakerSeason4,
		SpeakerSeason5,
		SpeakerSeason6,
		SpeakerSeason7,
		SpeakerSeason8,
		/// <summary>
		/// SpeakerSeason9 is 1209, the same value as the Summer alias.
		/// </summary>
		SpeakerSeason9,			//夏
		SpeakerSeason10,
		SpeakerSeason11,
		// ホームの挨拶（季節）。夏はSpeakerSeason9
		New_Year = SpeakerSeason1, Valentine, April_Fool, Locus_Kiss, Golden_Week, Star_Festival, Year_End, Halloween, Summer, Christmas, Boxing_Day,

		/// <summary>
		/// スピーカー誕生日
		/// </summary>
		SpeakerBirthday1 = 1301,
		/// <summary>
		/// The seven birthday groups span 1301–1307. Each has an alias on the line below, again
		/// counted up from the first.
		/// </summary>
		SpeakerBirthday2,
		SpeakerBirthday3,
		SpeakerBirthday4,
		SpeakerBirthday5,
		SpeakerBirthday6,
		SpeakerBirthday7,
		Member_Birthday = SpeakerBirthday1, Culture_Day, Anniversary, Ayasu_Birthday, Karin_Birthday, Kanan_Birthday, Setsuna_Birthday,

		/// <summary>
		/// メニュー
		/// </summary>
		Tutorial = 2001,
		/// <summary>
		/// Within each band the values count up, so Splash is 2002, Title 2003 and LoginBonus 2004.
		/// </summary>
		Splash,
		Title,
		LoginBonus,
		MenuBGM = 2101,
		MenuSE,
		StoryBGM = 2201,
		StorySE,
		StoryVoice,
		StorySelectVoice,
		LiveIntro = 2301,
		LiveStart,
		GatyaBGM = 2401,
		GatyaSE,
		TopBGM = 2501,
		TopSE,
		/// <summary>
		/// Aliases share values with earlier members: Divergence is 2002, Login 2003, UNIT_SELECT
		/// 2302 and MAIN_CLEAR_ALL 2204.
		/// </summary>
		Divergence = Splash, Login = Title, UNIT_SELECT = LiveStart, MAIN_CLEAR_ALL = StorySelectVoice,

		/// <summary>
		/// ライブ関係
		/// </summary>
		LiveResult = 5001,
		LiveCombo,
		LiveEyecontact,
		LiveFullCombo,
		LiveSuccess,
		LiveFailed,

		/// <summary>
		/// コンボボイス
		/// </summary>
		LiveCombo50 = 5101,
		LiveCombo100,
		LiveCombo200,
		LiveCombo300,
		LiveCombo400,
		LiveCombo500,

		/// <summary>
		/// プロフィール
		/// </summary>
		Profile = 6001,
		/// <summary>
		/// ProfileSelect is 6002. VOICE_TITLE_START below is an alias for it.
		/// </summary>
		ProfileSelect,

		/// <summary>
		/// 共通効果音
		/// </summary>
		CommonSE = 6011,

		/// <summary>
		/// Rankup is 6101 and Unlock 6102. The aliases below reuse these values and the profile
		/// values.
		/// </summary>
		Rankup = 6101,
		Unlock,
		LiveRankUpChara = Rankup, ENTRY2 = Unlock, AD_CMN_0002_A_UNLOCK = Unlock,
		VOICE_TITLE_CALL = Profile, VOICE_TITLE_START = ProfileSelect,

		/// <summary>
		/// チュートリアル用演出ボイス
		/// </summary>
		TutorialIngame1 = 6201,
		TutorialIngame2,
		TutorialIngame3,
		TutorialIngame4,
		TutorialIngame5,
		TutorialIngame6,
		TutorialIngame7,
	}; // EnumVoiceGroup

	/// <summary>
	/// An explicit cast is needed because one enum's member cannot initialize another enum's member
	/// without conversion. LOGIN ends up as 2004.
	/// </summary>
	public enum VoiceCommon : short { LOGIN = (short)EnumVoiceGroup.LoginBonus };
}
