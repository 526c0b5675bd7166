/*
 * Runs HTTP requests as Unity coroutines on a hidden holder GameObject. MonoInstance creates that
 * object when it is missing, begins ScreenLockAll on it, and supplies a MonoBehaviour to start the
 * coroutine on. WWWRequestMain and WWWRequestUploadMain poll each frame until the request is done
 * or TIME_OUT seconds of Time.time pass. They report OK, TIME_OUT or WWW_ERROR through the
 * callback, then dispose the WWW, end the lock and destroy the holder. Because the holder is
 * destroyed after each request, the next request makes a fresh one.
 */
using Facebook;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// WWW通信管理クラス
/// </summary>
public class WWWManager
{
	//***************************************************
	// 定数
	//***************************************************
	/// <summary>
	/// タイムアウト時間
	/// </summary>
	public const float TIME_OUT = 30.0f;

	/// <summary>
	/// プロパティ郡
	/// </summary>
	/// <value>The mono instance.</value>
	GameObject _objMono;
	/// <summary>
	/// Every read begins the screen lock, and each public method reads it once, pairing with the
	/// single ScreenLockAll.End at the end of its coroutine.
	/// </summary>
	MonoBehaviour MonoInstance {
		get {
			// Unity's == reports a destroyed object as null, so a holder destroyed by an earlier
			// request is replaced here.
			if(_objMono == null){
				_objMono = new GameObject();
			}
			ScreenLockAll.Begin(_objMono);
			
			MonoBehaviour mono = _objMono.GetComponent<MonoBehaviour>();
			if(mono == null){
				_objMono.AddComponent<MonoBehaviour>();
			}
			
			return _objMono.transform.GetComponent<MonoBehaviour>();
		}
	}

	/// <summary>
	/// HTTPRequest
	/// </summary>
	/// <param name="url">データ送信URL</param>
	/// <param name="callback">コールバック</param>
	public void WWWRequest(string url, System.Action<WWW, ConnectionResponse> callback = null, object info = null, Dictionary<string, string> headers = null)
	{
		// The coroutine lives on the holder, so destroying the holder at the end also ends
		// anything still running on it.
		MonoInstance.StartCoroutine(WWWRequestMain(url, callback, info, headers));
	}

    /// <summary>
	/// HTTPRequestメイン処理
	/// </summary>
	/// <param name="url">データ送信URL</param>
	/// <param name="callback">コールバック</param>
	private IEnumerator WWWRequestMain(string url, System.Action<WWW, ConnectionResponse> callback, object info, Dictionary<string, string> headers)
	{
        //デバッグ
        DebugLog.Default("「" + url +"」" + "取得処理開始");

		// コールバックが無効なら処理を抜けます
		if (callback == null) { 
			// With no callback, no request is sent, but the lock begun by MonoInstance is still
			// ended so the screen does not stay locked.
			DebugLog.Error("callback設定がnull");
			ScreenLockAll.End(_objMono);
			Object.Destroy(_objMono);
			yield break; 
		}
		
        //タイプにより通信クラスを分ける
		WWW www = null;
		// A POST body is sent only when both headers and info are given. If either is null, the
		// request uses AppConstant.DicRequestHeader with no body, and info is still passed into
		// each ConnectionResponse.
		if (headers == null || info == null)
		{
		    www = new WWW(url, null, AppConstant.DicRequestHeader);
		}
		else
		{
		    // info must be a string here; any other object makes the cast throw
		    // InvalidCastException.
		    var postData = System.Text.Encoding.UTF8.GetBytes((string) info);
		    www = new WWW(url, postData, headers);
        }
		
		if (www == null)
		{
			callback(null, new ConnectionResponse(ConnectionResponse.STATUS_CODE.WWW_NULL, "WWW null", info));
		}
		else
		{
			// 接続処理フラグ
			bool isTimeout = false;
			
			// 通信実行タイム(現在時間)
			var requestTime = Time.time;

			// 処理が完了するまで待ちます
			while (!www.isDone)
			{
				// 現在時間(curTime) - 通信実行タイム(requestTime) がTIME_OUT以下だったら
				if (Time.time - requestTime < TIME_OUT)
				{
					// 次のフレームまで待機
					yield return null;
				}
				else
				{
					// The timeout is checked once per frame. For example, with requestTime 10.0,
					// at Time.time 40.0 the difference is 30.0, which is not below TIME_OUT, so
					// the loop stops. Time.time is scaled game time, so the limit follows
					// Time.timeScale.
					isTimeout = true;
					break;
				}
			}
			
			// タイムアウト判定
			if (isTimeout)
			{
				//エラー
                DebugLog.Default("「" + url + "」" + "タイムアウト");
				// On timeout, the callback gets the unfinished www, not null.
				callback(www, new ConnectionResponse(ConnectionResponse.STATUS_CODE.TIME_OUT, "Timeout", info));
			}
			else
			{
				if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
				{
                    DebugLog.Default("「" + url + "」" + "ファイル取得ＯＫ");
					callback(www, new ConnectionResponse(ConnectionResponse.STATUS_CODE.OK, "OK", info));
				}
				else
				{
                    // The error branch passes null in place of www, so callbacks must null-check
                    // the first argument.
                    DebugLog.Default("「" + url + "」" + "ファイル取得エラー");
                    //エラー
					callback(null, new ConnectionResponse(ConnectionResponse.STATUS_CODE.WWW_ERROR, www.error, info));
				}
			}
		}
		
		// 通信終了
		www.Dispose();
		ScreenLockAll.End(_objMono);
		Object.Destroy(_objMono);
        DebugLog.Default("「" + url + "」" + "取得処理終了");
	}

    /// <summary>
    /// Upload
    /// </summary>
    /// <param name="url">データ送信URL</param>
    /// <param name="callback">コールバック</param>
    public void WWWRequestUpload(string url, WWWForm wForm, System.Action<WWW, ConnectionResponse> callback = null)
    {
        // Uses the same holder, lock and cleanup as WWWRequest.
        MonoInstance.StartCoroutine(WWWRequestUploadMain(url, wForm, callback));
    }

    /// <summary>
    /// Uploadメイン処理
    /// </summary>
    /// <param name="url">データ送信URL</param>
    /// <param name="callback">コールバック</param>
    private IEnumerator WWWRequestUploadMain(string url, WWWForm wForm, System.Action<WWW, ConnectionResponse> callback)
    {
        // Posts the form with no extra header dictionary.
        WWW www = new WWW(url, wForm);
        if (www == null)
        {
            // Here the callback is optional: each branch checks it, and the request still runs
            // without one.
            if (callback != null)
            {
                callback(null, new ConnectionResponse(ConnectionResponse.STATUS_CODE.WWW_NULL, "WWW null", wForm));
            }
        }
        else
        {
            // 接続処理フラグ
            bool isTimeout = false;

            // 通信実行タイム(現在時間)
            var requestTime = Time.time;

            // 処理が完了するまで待ちます
            while (!www.isDone)
            {
                // 現在時間(curTime) - 通信実行タイム(requestTime) がTIME_OUT以下だったら
                if (Time.time - requestTime < TIME_OUT)
                {
                    // 次のフレームまで待機
                    yield return null;
                }
                else
                {
                    isTimeout = true;
                    break;
                }
            }

            // タイムアウト判定
            if (isTimeout)
            {
                if (callback != null)
                {
                    callback(www, new ConnectionResponse(ConnectionResponse.STATUS_CODE.TIME_OUT, "Timeout", wForm));
                }
            }
            else
            {
                // Only an error string counts as failure here, so an empty body is reported OK,
                // unlike in WWWRequestMain.
                if (string.IsNullOrEmpty(www.error))
                {
                    if (callback != null)
                    {
                        callback(www, new ConnectionResponse(ConnectionResponse.STATUS_CODE.OK, "OK", wForm));
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(null, new ConnectionResponse(ConnectionResponse.STATUS_CODE.WWW_ERROR, www.error, wForm));
                    }
                }
            }
        }

        // 通信終了
        www.Dispose();
        // Ends the lock taken by MonoInstance and destroys the holder, as in WWWRequestMain.
        ScreenLockAll.End(_objMono);
        Object.Destroy(_objMono);
    }
}
