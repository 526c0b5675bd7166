/*
 * Posts a fixed feed entry with the user's icon image through the Facebook SDK. FbFeed first
 * initialises the SDK if needed, then logs in with publish permissions. fbFeedMain posts only when
 * login returns no error. A temporary GameObject holds a ScreenLock while the post is in flight,
 * and the feed callback ends that lock and destroys the object.
 */
using UnityEngine;

/// <summary>
/// Facebook接続処理
/// </summary>
public class FacebookConnector
{
    private const string    FACEBOOK_LINKURL    = "http://www.yahoo.co.jp/";
    private const string    FACEBOOK_LINKNAME   = "リンク名";
    private const string    FACEBOOK_TITLE      = "ウォールタイトル";
    private const string    FACEBOOK_BODY       = "ウォール内容\n2行目\n3行目";

    private static GameObject       _gobjLock;

    /// <summary>
    /// タイムラインに投稿
    /// </summary>
    public static void FbFeed()
    {
        if (FB.IsInitialized == true)
        {
            FB.Login("email,publish_actions,publish_stream,user_photos", fbFeedMain);
        }
        else
        {
            FB.Init(
                () =>
                {
                    //ログイン後のコールバックで投稿を実行
                    FB.Login("email,publish_actions,publish_stream,user_photos", fbFeedMain);
                }
            );
        }
    }

    // Feedに登録するメインの処理
    private static void fbFeedMain(FBResult result)
    {
        // If login reports an error, nothing is posted and no lock is taken.
        if(result.Error == null)
        {

            // The lock object is kept in a static field so fbFeedCallback can end the lock and
            // destroy the object; a second post started before the callback would replace it.
            _gobjLock = new GameObject();
            ScreenLock.Begin(_gobjLock);

            FB.Feed(string.Empty,
                FACEBOOK_LINKURL,
                FACEBOOK_LINKNAME,
                FACEBOOK_TITLE,
                FACEBOOK_BODY,
                ResourceManager.GetRawdataURL(DataManager.GetUserStatusData().GetIconImage()),
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                fbFeedCallback);
        }
    }
    //フィード完了後のコールバック処理
    private static void fbFeedCallback(FBResult result)
    {
        // Runs whether or not the post succeeded, so the screen is unlocked in either case.
        ScreenLock.End(_gobjLock);
        GameObject.Destroy(_gobjLock);
    }
}
