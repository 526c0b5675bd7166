/*
 * Posts to Twitter through SocialConnector.PostMessage, attaching the local raw-data path of the
 * user's large icon image. TweetUserInfo sends a fixed text. TweetScore takes the newest score and
 * builds a line from the user's rank, a randomly picked template, the music title, difficulty,
 * rank name and score. Before that, it fills the template's #CHARANAME# and #CHARAFULLNAME#
 * markers with the first and full name of the character in the user status data. If there is no
 * newest score, it shows an error dialog and posts nothing.
 */
using Facebook;
using System;
using System.Text;

/// <summary>
/// Twitter投稿用クラス
/// </summary>
public class TwitterConnector
{
    // 投稿内容に含まれるキャラ名置換用
    private const string CHARA_NAME = "#CHARANAME#";
    private const string CHARA_FULLNAME = "#CHARAFULLNAME#";

    /// <summary>
    /// 投稿時の便利コメント（ネタ）
    /// </summary>
    private static readonly string[] RANDOM_TEMPLETE = new string[] {
        CHARA_NAME+"さいこーーー！",
        CHARA_NAME+"推し！！み・な・ぎ・っ・て・き・たーー！！",
        "I LOVE　"+CHARA_NAME+"！！",
        "彼女たちのライブに燃えつきた…_(:3 」∠)_　",
        "うぉぉぉぉぉぉぉぉぉぉぉぉ！"+CHARA_FULLNAME+"　命!!!",
        CHARA_FULLNAME+"神推し待ったなし!!!",
        CHARA_NAME+"ちゃんマジ天使。",
        CHARA_NAME+"だいしゅきほーるどおおおおおおお！",
        "すまない、"+CHARA_NAME+"推し以外は帰ってくれないか！",
        "スマイル☆シューター★ "+CHARA_FULLNAME+"　★応援中!!",
        "スマイル☆シューター Dear my Dream",
        "スマシューDD　ライブ成功！",
        "超・絶・応・援・中！！"+CHARA_FULLNAME+"",
        "ノープロブレム!!",
        "まかせろ。",
        "┣¨┣¨┣¨ ┣¨┣¨┣¨┣¨",
        CHARA_NAME+"｜∀`＊)_尸゛　推し！",
        "ｯｼｬｰｰｰｰｰ！　o(-`д´- o) ",
        CHARA_NAME+"　☆　推し!!　☆　"+CHARA_NAME,
        ".:*゜.:。:.ライブ成功.:*゜:。:.",
        "(＋´∀｀)v☆ミ☆ミ☆ミ",
        CHARA_FULLNAME+"拡散中!!",
        "今日の一曲！(●ゝω・●)☞",
        "おっちゅーーーん☆",
        "スマイル☆シューーーート！！",
        "【布教】",
        "【プレイ中】",
        "【100000RT】（自称）",
        "【推し】"+CHARA_FULLNAME+"【推し】",
        "【極推し】"+CHARA_FULLNAME
    };

	/// <summary>
	/// 対象のユーザー情報をtweet
	/// </summary>
	public static void TweetUserInfo(){
		// The message is a fixed string; the second argument is empty, and the image is the icon
		// path.
		SocialConnector.PostMessage(
			SocialConnector.ServiceType.Twitter,
			"ユーザー情報投稿",
			string.Empty,
			ResourceManager.GetRawdataLocalPath(DataManager.GetUserStatusData().GetLargeIconImage()));
	}

    /// <summary>
    /// 最新のスコアをtweet
    /// </summary>
    public static void TweetScore()
    {
        UserScoreData userScoreData = DataManager.GetUserScoreData().GetNewScore();
        // Without a newest score there is nothing to describe, so the method returns after the
        // error dialog and skips posting.
        if (userScoreData == null)
        {
            DialogUtil.OpenDefaultDialogError(
                "エラー",
                "スコア情報が無いため\n送信できませんでした",
                null);
            return;
        }

        var sb = new StringBuilder();

        // 適当なコメントを挿入
        var r = new System.Random();
        // r.Next(Length) returns an index from 0 to Length minus 1, so any template can be picked
        // and the index is always in range.
        var tweetContainsTempleate = RANDOM_TEMPLETE[r.Next(RANDOM_TEMPLETE.Length)];
        // Replace swaps every occurrence, so a template with the marker twice gets both filled.
        // "#CHARANAME#" is not a substring of "#CHARAFULLNAME#", so the two replacements don't
        // interfere.
        tweetContainsTempleate = tweetContainsTempleate.Replace(CHARA_NAME, DataManager.GetUserStatusData().MasterCharactor.FirstName);
        tweetContainsTempleate = tweetContainsTempleate.Replace(CHARA_FULLNAME, DataManager.GetUserStatusData().MasterCharactor.FullName);

        // Result shape: "RANK <rank> <template>「<title>(<difficulty name> : <RANK NAME>)」<score>pt
        // <url> #スマシューDD". The rank name is upper-cased, and no space separates 」 from the score.
        sb.Append("RANK ")
            .Append(DataManager.GetUserStatusData().Rank)
            .Append(" ")
            .Append(tweetContainsTempleate)
            .Append("「")
            .Append(userScoreData.MasterMusic.Title)
            .Append("(")
            .Append(GameParam.GetDifficultyLevelName((DifficultyLevel)userScoreData.ChallengeLevel))
            .Append(" : ")
            .Append(GameParam.GetRankName((LiveRank)(userScoreData.Rank)).ToUpper())
            .Append(")」")
            .Append(string.Empty)
            .Append(userScoreData.Score.ToString())
            .Append("pt ")
            .Append(AppConstant.APP_DL_MARKET_URL)
            .Append(" #スマシューDD");
        
        // Posts the composed text with an empty second argument and the same icon path used by
        // TweetUserInfo.
        SocialConnector.PostMessage(
            SocialConnector.ServiceType.Twitter,
            sb.ToString(),
            string.Empty,
            ResourceManager.GetRawdataLocalPath(DataManager.GetUserStatusData().GetLargeIconImage()));
    }
}
