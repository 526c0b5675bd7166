/*
 * Central static configuration for the Android build. It holds the API, resource and bucket base
 * URLs, which can be overridden by environment variables, plus fixed web page links, a shared
 * request header and the app version, which is read lazily from the Android package manager. It
 * also defines the tracking event IDs. The Get...EventID methods turn game values (costume rarity,
 * gacha id, music id, story selection, rank) into those IDs, and return -1 with an error log when
 * nothing matches. SendKpiEvent drops -1, so a failed lookup is logged twice but never reaches
 * Partytrack. InitializeKpi starts the Partytrack session with the app ID and key.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AppConstant
{
	/// <summary>
	/// Static readonly initializers run in textual order when the class is first touched, so this
	/// URL is fixed from the environment at that moment and later environment changes are not seen.
	/// </summary>
	public static readonly string	WEBAPI_URL_BASE			= getSetting("GAME_API_URL", "https://api.game-site.example/api/");
	/// <summary>
	/// Also serves as the "not yet read" marker: AppVersion queries Android again for as long as
	/// _strAppVersion still equals this value.
	/// </summary>
	private const string _DEFAULTAPPVERSION = "0.0.0";

	private const string	_TERMINAL_VERSION		= "1.0.0.14";

	public const int	KPI_APP_ID			= 0; /** KPI対策アプリのアプリID **/
	public const string	KPI_APP_KEY			= "YOUR_KPI_APP_KEY";	/** KPI対策アプリのキー文字列				**/
	
	public const int	KPI_EVENT_ID_TUTORIAL_START				= 29758;	// 29758 fla_kug_ssdd_0001 チュートリアルスタート
	public const int	KPI_EVENT_ID_TUTORIAL_END				= 29786;	// 29786 fla_kug_ssdd_0002 チュートリアル終了
	public const int	KPI_EVENT_ID_ACCESS						= 29809;	// 29809 fla_kug_ssdd_0003 アクセスイベント
	public const int	KPI_EVENT_ID_INFO_OPEN					= 29811;	// 29811 fla_kug_ssdd_0004 アプリ内広告起動

	/// <summary>
	/// Nested aliases for event IDs; KPI_GAME_TITLE_DISP has the same value as KPI_EVENT_ID_ACCESS,
	/// so sending either records one and the same event.
	/// </summary>
	public class KpiEvent
	{
		public const int	KPI_GAME_TITLE_DISP		= KPI_EVENT_ID_ACCESS;	// タイトル表示（アクセスイベント）
	}

	// ガチャ　最高レア（紫）&課金
	public const int	KPI_EVENT_ID_ITEM_1						= 29787;	// 29787 fla_kug_ssdd_0005 アイテム経験済み最高レア
	// ガチャ　決められたレア（紫）&課金
	public const int	KPI_EVENT_ID_ITEM_2						= 29788;	// 29788 fla_kug_ssdd_0006 アイテム経験済み第2レア
	// ガチャ　最低レア（紫）&課金
	public const int	KPI_EVENT_ID_ITEM_3						= 29789;	// 29789 fla_kug_ssdd_0007 アイテム経験済み第3レア

	public const int	KPI_EVENT_ID_MUSIC_1					= 29790;	// 29790 fla_kug_ssdd_0008 最初の楽曲５種
	public const int	KPI_EVENT_ID_MUSIC_2					= 29791;	// 29791 fla_kug_ssdd_0009 1000Pt越えのKawaii曲
	public const int	KPI_EVENT_ID_MUSIC_3					= 29792;	// 29792 fla_kug_ssdd_0010 1100Pt越えのCOOL曲
	public const int	KPI_EVENT_ID_MUSIC_4					= 29793;	// 29793 fla_kug_ssdd_0011 1100Pt越えのPOP曲
	public const int	KPI_EVENT_ID_MUSIC_5					= 29794;	// 29794 fla_kug_ssdd_0012 900Pt越えのsexy系（pop or cool)
	public const int	KPI_EVENT_ID_MUSIC_6					= 29795;	// 29795 fla_kug_ssdd_0013 700Pt未満の曲
	public const int	KPI_EVENT_ID_MUSIC_7					= 29796;	// 29796 fla_kug_ssdd_0014 dreamstar_2
	public const int	KPI_EVENT_ID_MUSIC_8					= 29797;	// 29797 fla_kug_ssdd_0015 キラッとプリチャン
	public const int	KPI_EVENT_ID_MUSIC_9					= 29798;	// 29798 fla_kug_ssdd_0016 スマイルバトル
	public const int	KPI_EVENT_ID_MUSIC_10					= 29799;	// 29799 fla_kug_ssdd_0017 レモネード
	public const int	KPI_EVENT_ID_MUSIC_11					= 29800;	// 29800 fla_kug_ssdd_0018 Get you! YaYa!!!
	public const int	KPI_EVENT_ID_MUSIC_12					= 29801;	// 29801 fla_kug_ssdd_0019 エール
	public const int	KPI_EVENT_ID_MUSIC_13					= 29802;	// 29802 fla_kug_ssdd_0020 VIVA-LA-VIDA

	public const int	KPI_EVENT_ID_STORY_1					= 29803;	// 29803 fla_kug_ssdd_0021 かなで賛同ストーリー
	public const int	KPI_EVENT_ID_STORY_2					= 29804;	// 29804 fla_kug_ssdd_0022 きらら賛同ストーリー
	public const int	KPI_EVENT_ID_STORY_3					= 29805;	// 29805 fla_kug_ssdd_0023 みなみ賛同ストーリー

	public const int	KPI_EVENT_ID_GATYA_1					= 29806;	// 29806 fla_kug_ssdd_0024 無料ガチャ
	public const int	KPI_EVENT_ID_GATYA_2					= 29807;	// 29807 fla_kug_ssdd_0025 初回限定ガチャ
	public const int	KPI_EVENT_ID_GATYA_3					= 29808;	// 29808 fla_kug_ssdd_0026 プレミアムガチャ
	public const int	KPI_EVENT_ID_GATYA_4					= 30064;	// 30064 fla_kug_ssdd_0027 ピックアップ無料ガチャ
	public const int	KPI_EVENT_ID_GATYA_5					= 30065;	// 30065 fla_kug_ssdd_0028 ピックアップガチャ

	public const int	KPI_EVENT_ID_ENTRY_1					= 29810;	// 29810 fla_kug_ssdd_0029 エントリおろうのタップ成功

	/// <summary>
	/// Rank IDs run consecutively for ranks 2 to 25, then continue with only 50, 75 and 100;
	/// GetRankUpEventID maps exactly these ranks and no others.
	/// </summary>
	public const int	KPI_EVENT_ID_RANK_2						= 37942;	// 37942 fla_kug_ssdd_0030 ランク2に上昇
	public const int	KPI_EVENT_ID_RANK_3						= 37943;	// 37943 fla_kug_ssdd_0031 ランク3に上昇
	public const int	KPI_EVENT_ID_RANK_4						= 37944;	// 37944 fla_kug_ssdd_0032 ランク4に上昇
	public const int	KPI_EVENT_ID_RANK_5						= 37945;	// 37945 fla_kug_ssdd_0033 ランク5に上昇
	public const int	KPI_EVENT_ID_RANK_6						= 37946;	// 37946 fla_kug_ssdd_0034 ランク6に上昇
	public const int	KPI_EVENT_ID_RANK_7						= 37947;	// 37947 fla_kug_ssdd_0035 ランク7に上昇
	public const int	KPI_EVENT_ID_RANK_8						= 37948;	// 37948 fla_kug_ssdd_0036 ランク8に上昇
	public const int	KPI_EVENT_ID_RANK_9						= 37949;	// 37949 fla_kug_ssdd_0037 ランク9に上昇
	public const int	KPI_EVENT_ID_RANK_10					= 37950;	// 37950 fla_kug_ssdd_0038 ランク10に上昇
	public const int	KPI_EVENT_ID_RANK_11					= 37951;	// 37951 fla_kug_ssdd_0039 ランク11に上昇
	public const int	KPI_EVENT_ID_RANK_12					= 37952;	// 37952 fla_kug_ssdd_0040 ランク12に上昇
	public const int	KPI_EVENT_ID_RANK_13					= 37953;	// 37953 fla_kug_ssdd_0041 ランク13に上昇
	public const int	KPI_EVENT_ID_RANK_14					= 37954;	// 37954 fla_kug_ssdd_0042 ランク14に上昇
	public const int	KPI_EVENT_ID_RANK_15					= 37955;	// 37955 fla_kug_ssdd_0043 ランク15に上昇
	public const int	KPI_EVENT_ID_RANK_16					= 37956;	// 37956 fla_kug_ssdd_0044 ランク16に上昇
	public const int	KPI_EVENT_ID_RANK_17					= 37957;	// 37957 fla_kug_ssdd_0045 ランク17に上昇
	public const int	KPI_EVENT_ID_RANK_18					= 37958;	// 37958 fla_kug_ssdd_0046 ランク18に上昇
	public const int	KPI_EVENT_ID_RANK_19					= 37959;	// 37959 fla_kug_ssdd_0047 ランク19に上昇
	public const int	KPI_EVENT_ID_RANK_20					= 37960;	// 37960 fla_kug_ssdd_0048 ランク20に上昇
	public const int	KPI_EVENT_ID_RANK_21					= 37961;	// 37961 fla_kug_ssdd_0049 ランク21に上昇
	public const int	KPI_EVENT_ID_RANK_22					= 37962;	// 37962 fla_kug_ssdd_0050 ランク22に上昇
	public const int	KPI_EVENT_ID_RANK_23					= 37963;	// 37963 fla_kug_ssdd_0051 ランク23に上昇
	public const int	KPI_EVENT_ID_RANK_24					= 37964;	// 37964 fla_kug_ssdd_0052 ランク24に上昇
	public const int	KPI_EVENT_ID_RANK_25					= 37965;	// 37965 fla_kug_ssdd_0053 ランク25に上昇
	public const int	KPI_EVENT_ID_RANK_50					= 37966;	// 37966 fla_kug_ssdd_0054 ランク50に上昇
	public const int	KPI_EVENT_ID_RANK_75					= 37967;	// 37967 fla_kug_ssdd_0055 ランク75に上昇
	public const int	KPI_EVENT_ID_RANK_100					= 37968;	// 37968 fla_kug_ssdd_0056 ランク100に上昇

	public static readonly string	RESOURCE_URL			= getSetting("GAME_RESOURCE_URL", "http://resource.game-cdn.example/resource/"); 	// S3の本番にはresource
	public static readonly string	BUCKET_RAW_DATA			= "ssdd-resource";	// S3の生データ
	public static readonly string	BUCKET_RESOURCE_URL		= getSetting("GAME_BUCKET_URL", "http://" + BUCKET_RAW_DATA + ".s3.amazonaws.com/");

	// 環境変数で指定があればその値、なければ既定値
	private static string getSetting(string name, string strDefault)
	{
		// An unset variable yields null, and both null and an empty value fall back to the
		// default, so a variable set to "" cannot blank a URL.
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? strDefault : value;
	}

	public	static readonly string	URL_AGREEMENTS	= "http://www.game-site.example/ssdd/agreements/";
	public	static readonly string	URL_SHIKIN_KESSAI = "http://www.game-site.example/ssdd/shikin_kessai_android/";
	public	static readonly string	URL_CRYSTAL_AGREEMENTS = "http://www.game-site.example/ssdd/crystal_agreements_android/";
	public	static readonly string	URL_TOKUSHOHOU	= "http://www.game-site.example/ssdd/tokushohou_android/";
	public	static readonly string	URL_FAQ			= "http://www.game-site.example/ssdd/faq/";
	public	static readonly string	URL_HELP		= "http://www.game-site.example/ssdd/faq/";
	public	static readonly string	URL_PRIVACY		= "http://www.publisher.example/japan/?page_id=632";
	public	static readonly string	URL_GATYA_RATE_DESCRIPTION = "http://www.game-site.example/ssdd/sma_gacha/";
	
	public	static readonly string	PLATFORM_NAME	= "android";
	public	static readonly string	APP_DL_MARKET_URL = "https://play.google.com/store/apps/details?id=com.example.game";
	
	/// <summary>
	/// Cached version string, starting at the marker value and replaced on the first AppVersion
	/// call.
	/// </summary>
	private static string _strAppVersion = _DEFAULTAPPVERSION;
	
	/// <summary>
	/// Public, mutable and static: one dictionary is shared by every user of the class, and any
	/// entry added anywhere is seen by all of them.
	/// </summary>
	public static Dictionary<string, string> DicRequestHeader = new Dictionary<string, string>() {
		{ "User-Agent", "SelvoBex-001" },
	};
	
	/// <summary>
	/// Lazy getter. The first call reads versionName through getAppVersionNameAndroid and caches
	/// it, and later calls return the cache.
	/// </summary>
	public static string AppVersion()
	{
		if (_strAppVersion.Equals(_DEFAULTAPPVERSION)) {
			setAppVersion(getAppVersionNameAndroid());
		}
		return _strAppVersion;
	}
	
	// 起動時初回にiOSで起動するかも
	private static void setAppVersion(string version)
	{
		_strAppVersion = version;
	}
	
	/// <summary>
	/// Reads PackageInfo.versionName through Unity's Java bridge, so it depends on a running
	/// Android player.
	/// </summary>
	private static string getAppVersionNameAndroid()
	{
		AndroidJavaObject packageInfo = getPackageInfo();
		string appVer = packageInfo.Get<string>("versionName");
		return appVer;
	}
	
	private static AndroidJavaObject getPackageInfo()
	{
		AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jaoActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject jaoContext = jaoActivity.Call<AndroidJavaObject>("getApplicationContext");
		AndroidJavaObject jaoPackageManager = jaoContext.Call<AndroidJavaObject>("getPackageManager");
		// Walks the chain UnityPlayer.currentActivity → application context → PackageManager →
		// getPackageInfo(own package name, GET_ACTIVITIES); the flag value is read from
		// PackageManager's static field instead of being hard-coded.
		AndroidJavaObject jaoPackageInfo = jaoPackageManager.Call<AndroidJavaObject>("getPackageInfo", jaoContext.Call<string>("getPackageName"), jaoPackageManager.GetStatic<int>("GET_ACTIVITIES"));
		return jaoPackageInfo;
	}

	// コスチュームからKPI EventIDを取得する
	public static int GetItemEventID(MasterCostumeData data)
	{
		// Rare 3, 2 and 1 map to ITEM_1, ITEM_2 and ITEM_3. Any other rarity falls through to the
		// error log, and null data is logged separately; both return -1.
		if (data != null) {
			switch (data.Rare) {
			case 3:	// レア度は4(金)だが、ここでは3(紫)として判定 [紫]
				return KPI_EVENT_ID_ITEM_1;
			case 2:	// レア度は3(銀)だが、ここでは2(紫)として判定 [紫]
				return KPI_EVENT_ID_ITEM_2;
			case 1:	// レア度は2(青)だが、ここでは1(紫)として判定 [紫]
				return KPI_EVENT_ID_ITEM_3;
			default:
				break;
			}
			DebugLog.Error(string.Format("KPI Item EventId 取得に失敗 cid={0} pid={1} id_item={2} level_base={3}", data.Cid, data.Pid, data.IdItem, data.levelItem));
		}
		else {
			DebugLog.Error(string.Format("KPI Item EventId 取得に失敗 MasterCostumeData=null"));
		}
		return -1;
	}

	/// <summary>
	/// Wraps the four values in a new MasterCostumeData and delegates, so the same rarity mapping
	/// and -1 fallback apply.
	/// </summary>
	public static int GetItemEventID(short cid, short pid, int id_item, int level_base)
	{
		MasterCostumeData data = new MasterCostumeData(cid, pid, id_item, level_base);
		return GetItemEventID(data);
	}

	// ガチャからKPI EventIDを取得する
	public static int GetGatyaEventID(int id)
	{
		// Only gacha ids 1, 2, 3, 11 and 12 are known; for example, id 4 logs an error and yields
		// -1.
		switch (id) {
		case 1:	// 無料ガチャ
			return KPI_EVENT_ID_GATYA_1;
		case 2:	//初回限定ガチャ
	        return KPI_EVENT_ID_GATYA_2;
		case 3:	// プレミアムガチャ
			return KPI_EVENT_ID_GATYA_3;
		case 11: //ピックアップ無料ガチャ
	        return KPI_EVENT_ID_GATYA_4;
		case 12: //ピックアップガチャ
	        return KPI_EVENT_ID_GATYA_5;
		default:
			break;
		}
		DebugLog.Error(string.Format("KPI Gatya EventId 取得に失敗 id={0}", id));
		return -1;
	}

	// ミュージックからKPI EventIDを取得する
	public static int GetMusicEventID(int mid, int challengeLevel)
	{
		// Cases are not in numeric order: mid 0 and 1 both map to MUSIC_1, and 2 through 13 each
		// have their own event. Any mid outside 0–13 returns -1; challengeLevel does not affect
		// the result.
		switch (mid) {
		case 0:
		case 1:	// バイバイファンタジー
			return KPI_EVENT_ID_MUSIC_1;
		case 12: // 寄り道カフェテラス
			return KPI_EVENT_ID_MUSIC_2;
		case 2:	// ふんわりワンダーパレード
			return KPI_EVENT_ID_MUSIC_3;
		case 5:	// Stardream Melody
			return KPI_EVENT_ID_MUSIC_4;
		case 11: // my myu HEART
			return KPI_EVENT_ID_MUSIC_5;
		case 13: // エバーグリーン
			return KPI_EVENT_ID_MUSIC_6;
		case 9:	// スピリット☆オン☆リズム
			return KPI_EVENT_ID_MUSIC_7;
		case 4:	// キラッとプリチャーン☆
			return KPI_EVENT_ID_MUSIC_8;
		case 7:	// プリズムスポットライト
			return KPI_EVENT_ID_MUSIC_9;
		case 3:	// Let's prizmmy☆
			return KPI_EVENT_ID_MUSIC_10;
		case 6:	// Lunalu→Luralulun☆(フルサイズMix)
			return KPI_EVENT_ID_MUSIC_11;
		case 10: // スマイルストレージ
			return KPI_EVENT_ID_MUSIC_12;
		case 8:	// ブリリアント☆レインボー
			return KPI_EVENT_ID_MUSIC_13;
		default:
			break;
		}
		DebugLog.Error(string.Format("KPI Music EventId 取得に失敗 Mid={0}", mid));
		return -1;
	}

	// ストーリーからKPI EventIDを取得する
	public static int GetStoryEventID(UserStoryData userstory)
	{
		if (userstory != null) {
			// The hundreds digit of Selection picks the story: 105 → 1 → STORY_1, 250 → 2 →
			// STORY_2, and 99 → 0 → error and -1.
			switch (Mathf.FloorToInt(userstory.Selection / 100)) {
			case 1: // さら
				return KPI_EVENT_ID_STORY_1;
			case 2: // はるか
				return KPI_EVENT_ID_STORY_2;
			case 3: // なお
				return KPI_EVENT_ID_STORY_3;
			default:
				break;
			}
			DebugLog.Error(string.Format("KPI Story EventId 取得に失敗 selection={0}", userstory.Selection));
		}
		else {
			DebugLog.Error(string.Format("KPI Story EventId 取得に失敗 userstory=null"));
		}
		return -1;
	}
	
	// エントリからKPI EventIDを取得する
	public static int GetEnterEventID(int eventId)
	{
		// Every eventId maps to the single entry event.
		return KPI_EVENT_ID_ENTRY_1;
	}

	// KPIの初期化処理
	public static void InitializeKpi()
	{
		// Debug info is opened before start, and only in builds where BuildInfo enables debug
		// functions.
		if (BuildInfo.IsEnableDebugFunction) {
			Partytrack.openDebugInfo();
		}
		Partytrack.start(KPI_APP_ID, KPI_APP_KEY);
	}

	// KPIにイベントを送信する
	public static void SendKpiEvent(int eventId)
	{
		// -1 is the failure value returned by every Get...EventID method, so a failed lookup is
		// logged here and never sent.
		if (eventId == -1) {
			DebugLog.Error(string.Format("イベントIDが-1で送信されようとしています！！"));
			return;
		}
		Partytrack.sendEvent(eventId);
	}

	// KPIに課金イベントを送信する
	public static void SendKpiPaymentEvent(string itemName, double itemPrice, int itemNum = 1, string itemPriceCurrency = "JPY")
	{
		// item_price doubleで切ってる！
		Partytrack.sendPayment(itemName, itemNum, itemPriceCurrency, itemPrice);
	}

	// ランクアップからKPI EventIDを取得する
	public static int GetRankUpEventID(int rank)
	{
		// Any rank not listed, for example 26 or 30, logs an error and returns -1.
		switch (rank) {
		case 2:
			return KPI_EVENT_ID_RANK_2;
		case 3:
			return KPI_EVENT_ID_RANK_3;
		case 4:
			return KPI_EVENT_ID_RANK_4;
		case 5:
			return KPI_EVENT_ID_RANK_5;
		case 6:
			return KPI_EVENT_ID_RANK_6;
		case 7:
			return KPI_EVENT_ID_RANK_7;
		case 8:
			return KPI_EVENT_ID_RANK_8;
		case 9:
			return KPI_EVENT_ID_RANK_9;
		case 10:
			return KPI_EVENT_ID_RANK_10;
		case 11:
			return KPI_EVENT_ID_RANK_11;
		case 12:
			return KPI_EVENT_ID_RANK_12;
		case 13:
			return KPI_EVENT_ID_RANK_13;
		case 14:
			return KPI_EVENT_ID_RANK_14;
		case 15:
			return KPI_EVENT_ID_RANK_15;
		case 16:
			return KPI_EVENT_ID_RANK_16;
		case 17:
			return KPI_EVENT_ID_RANK_17;
		case 18:
			return KPI_EVENT_ID_RANK_18;
		case 19:
			return KPI_EVENT_ID_RANK_19;
		case 20:
			return KPI_EVENT_ID_RANK_20;
		case 21:
			return KPI_EVENT_ID_RANK_21;
		case 22:
			return KPI_EVENT_ID_RANK_22;
		case 23:
			return KPI_EVENT_ID_RANK_23;
		case 24:
			return KPI_EVENT_ID_RANK_24;
		case 25:
			return KPI_EVENT_ID_RANK_25;
		case 50:
			return KPI_EVENT_ID_RANK_50;
		case 75:
			return KPI_EVENT_ID_RANK_75;
		case 100:
			return KPI_EVENT_ID_RANK_100;
		default:
			break;
		}
		DebugLog.Error(string.Format("KPI RankUp EventId 取得に失敗 Rank={0}", rank));
		return -1;
	}
}
