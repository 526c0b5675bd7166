/*
 * Sends one encrypted JSON request to the server and applies the response. The caller builds the
 * body with CreateAndSetSendJson, then StartConnection runs a coroutine that locks the screen,
 * posts through WWWManager and polls two flags that postConnection_callback sets. After a third
 * failed attempt, an error dialog offers another round or the title scene. A decoded response goes
 * to DataManager. dataSetCallback then stores cookie and user id values, runs version and
 * download-list checks, and finally invokes cb, which unlocks the screen and calls the caller's
 * action. intType drives the endpoint, IV mode, cookie handling and post-processing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ConnectionBase
{
    /// <summary>
    /// Connection type number such as 201 or 318. Its hundreds range picks the endpoint, and exact
    /// values pick IV mode, cookie handling and response post-processing.
    /// </summary>
    private int     intType;

    /// <summary>JSON文字列の保持.</summary>
    private string  StrSendJsonData { get; set; }
    ~ConnectionBase()
    {
        StrSendJsonData = null;
    }
    /**
     * WebAPI管理
     */
    /// <summary>WebAPIURL.</summary>
    private const string WEBAPI_URL_API_1XX = "alive-info";
    /// <summary>WebAPIURL.</summary>
    private const string WEBAPI_URL_API_2XX = "value-reference";
    /// <summary>WebAPIURL.</summary>
    private const string WEBAPI_URL_API_3XX = "value-operation";
    /// <summary>WebAPIURL.</summary>
    private const string WEBAPI_URL_API_4XX = "other-operation";


    /// <summary>接続タイプ.</summary>
    private const int ConnTypeBase1XX = 100;
    /// <summary>接続タイプ.</summary>
    private const int ConnTypeBase2XX = 200;
    /// <summary>接続タイプ.</summary>
    private const int ConnTypeBase3XX = 300;
    /// <summary>接続タイプ.</summary>
    private const int ConnTypeBase4XX = 400;
    /// <summary>接続タイプ.</summary>
    private const int ConnTypeBase5XX = 500;

    /// <summary>WebAPIURL.</summary>
    private string _strWebAPIURL;

    /// <summary>接続完了.</summary>
    private bool _blnConnectionFinish;
    /// <summary>接続エラー.</summary>
    private bool _blnConnectionError;

    /// <summary>接続完了関数.</summary>
    private System.Action cb;

    /// <summary>一度だけ.</summary>
    private bool _blnOneMore;

    /// <summary>ダミー.</summary>
    private GameObject _gobjDummy;

    // バージョンチェック
    private bool _blnAppVerCheck = true;

    /// <summary>
    /// コンストラクター
    /// </summary>
    public ConnectionBase(int dataType, bool useVerCheck = true)
    {
        intType = dataType;
        _blnAppVerCheck = useVerCheck;

        // The endpoint is fixed here from dataType, and nothing else recomputes it.
        setWebAPIURL();
    }

    /// <summary>
    /// _strWebAPIURLの設定
    /// </summary>
    private void setWebAPIURL()
    {
        _strWebAPIURL = AppConstant.WEBAPI_URL_BASE;
        // Appends a path by hundreds range: 150 gives alive-info, 250 value-reference, 318
        // value-operation and 402 other-operation. A type of 500 or more leaves only the base URL.
        // A type below 100 fails the first test but passes the second, so it gets value-reference.
        if (ConnTypeBase1XX <= this.intType && this.intType < ConnTypeBase2XX)
        {// 1XX系ならば
            _strWebAPIURL += WEBAPI_URL_API_1XX;
        }
        else if (this.intType < ConnTypeBase3XX)
        {// 2XX系ならば
            _strWebAPIURL += WEBAPI_URL_API_2XX;
        }
        else if (this.intType < ConnTypeBase4XX)
        {// 3XX系ならば
            _strWebAPIURL += WEBAPI_URL_API_3XX;
        }
        else if (this.intType < ConnTypeBase5XX)
        {// 4XX系ならば
            _strWebAPIURL += WEBAPI_URL_API_4XX;
        }
        else
        {
            // 不明な数値はとりあえず何もしない
        }
    }


    /// <summary>
    /// サーバコネクション処理呼び出し
    /// </summary>
    /// <param name="sendJsonData">サーバへ送るjson文字列</param>
    /// <returns>true:正常に呼び出し false:異常発生（呼び出し中）</returns>
    public bool execConnection(string sendJsonData, System.Action func)
    {
        bool ret = true;

        // Returns false without starting anything when no endpoint is set. Otherwise the request
        // runs asynchronously, and true only means it was started.
        if (_strWebAPIURL != null && _strWebAPIURL.Length > 0)
        {
            // The wrapper unlocks the screen before calling func, which must be non-null because
            // it is invoked without a check. It is stored in cb and runs only after a successful
            // response passes dataSetCallback's checks.
            cb = delegate {
                lockScreen (false);
                func ();
            };

            MonoUtility.MonoStartCoroutine(this.connectionToRetry(sendJsonData));
        }
        else
        {
            ret = false;
        }

        return ret;
    }

    private CryptoData checkAndSetIv4Encrypto(out bool isError)
    {
        CryptoData iv = null;
        // Connect402SignifyCreateUserDate forces a new IV; Connect101ExistLogin,
        // Connect201ReceiveUserInfos and Connect401SignifyRestoreCode use AnyOne; every other type
        // uses NotCreate. isError is taken from the constructed CryptoData.
        if (intType == Connect402SignifyCreateUserDate.IntConnectionDataType)
        {
            iv = new CryptoData(CryptoData.EnumCreateIv.ForceCreate);
            isError = iv.isError;
        }
        else if (    intType == Connect101ExistLogin.IntConnectionDataType
                  || intType == Connect201ReceiveUserInfos.IntConnectionDataType
                  || intType == Connect401SignifyRestoreCode.IntConnectionDataType)
        {
            iv = new CryptoData(CryptoData.EnumCreateIv.AnyOne);
            isError = iv.isError;
        }
        else
        {
            iv = new CryptoData(CryptoData.EnumCreateIv.NotCreate);
            isError = iv.isError;
        }
        return iv;
    }
    private CryptoData checkAndSetIv4Decrypto(string cStr)
    {
        CryptoData iv = null;
        if (intType == Connect402SignifyCreateUserDate.IntConnectionDataType)
        {
            // The response cookie value is split into its first 48 characters and the next 32, so
            // cStr must hold at least 80 characters or Substring throws. For a 100-character value
            // the parts are 0 to 47 and 48 to 79, and dataSetCallback saves 80 to 99 as the
            // cookie.
            iv = new CryptoData(cStr.Substring(0, 48), cStr.Substring(48, 32), CryptoData.EnumCreateIv.ForceCreate);
        }
        else if (    intType == Connect101ExistLogin.IntConnectionDataType
                  || intType == Connect201ReceiveUserInfos.IntConnectionDataType
                  || intType == Connect401SignifyRestoreCode.IntConnectionDataType)
        {
            iv = new CryptoData(cStr.Substring(0, 48), cStr.Substring(48, 32), CryptoData.EnumCreateIv.AnyOne);
        }
        else
        {
            iv = new CryptoData(cStr.Substring(0, 48), cStr.Substring(48, 32), CryptoData.EnumCreateIv.NotCreate);
        }
        return iv;
    }

    /// <summary>
    /// 接続リトライ処理
    /// </summary>
    /// <param name="sendJsonData">サーバへ送るjson文字列</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator connectionToRetry(string sendJsonData)
    {
        // ダミーを作成
        lockScreen(true);

        // Headers are built once and reused on every retry; only the Cookie entry is rewritten per
        // attempt.
        Dictionary<string, string> sheaders = new Dictionary<string, string>();
        sheaders["User-Agent"] = "SmileShooter-001";
        sheaders["Accept"] = "application/octet-stream";
        sheaders["Content-Type"] = "application/octet-stream; charset=utf-8";
        string tmp_str = null;
        string cookie = null;
        // A user-creation request sends no stored cookie; every other type appends the one saved
        // by dataSetCallback.
        if (this.intType != Connect402SignifyCreateUserDate.IntConnectionDataType)
        {
            cookie = PlayerPrefsWrapper.WrapPPrefs.GetPrefsDecode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.COOKIE);
        }
        tmp_str = PlayerPrefsWrapper.WrapPPrefs.GetPrefsDecode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.JSESSION);
        // The session id is sent as its own header only when one is stored.
        if (tmp_str != null)
        {
            Debug.Log("set JSESSIONID");
            sheaders["JSESSIONID"] = tmp_str;
        }

        // Cleared before the loop so a retry choice from an earlier run cannot carry over.
        this._blnOneMore = false;

        int count = 0;
        while (true) {

            // Both flags are reset for each attempt, because postConnection_callback only sets
            // them to true and the wait below polls them.
            this._blnConnectionFinish = false;
            this._blnConnectionError = false;

            WWWManager customWWW = new WWWManager();
            // If the IV cannot be built, the error flag is already true, no request is sent, and
            // the attempt counts as a failure at once.
            CryptoData iv = checkAndSetIv4Encrypto(out this._blnConnectionError);
            if (!this._blnConnectionError)
            {
                string encodeData = CryptoUtility.Encrypto(sendJsonData, iv);
                // The Cookie header carries the converted IV and body hash, followed by the stored
                // cookie when there is one.
                string ivStr = iv.GetIvConvStr() + iv.bodyHash;
                if (!string.IsNullOrEmpty(ivStr))
                {
                    if (cookie != null)
                    {
                        sheaders["Cookie"] = "c=" + ivStr + cookie;
                    }
                    else
                    {
                        sheaders["Cookie"] = "c=" + ivStr;
                    }
                }
                customWWW.WWWRequest(
                    this._strWebAPIURL,
                    this.postConnection_callback,
                    encodeData,
                    sheaders
                );
            }

            // Waits one frame at a time until the response callback reports finish or error.
            while (!this._blnConnectionFinish && !this._blnConnectionError) {
                yield return null;
            }

            if (this._blnConnectionError) {
                ++count;
                // The first two failures wait a second and retry; the third opens the dialog.
                // Choosing retry sets _blnOneMore, which resets the count so three more attempts
                // follow. Any other choice ends the coroutine without calling cb.
                if (count > 2)
                {
                    // The screen is unlocked while the dialog runs so it can be tapped, then
                    // locked again afterwards.
                    IEnumerator co = this.openErrorDialog();
                    lockScreen(false);
                    while (co.MoveNext())
                    {
                        yield return co.Current;
                    }
                    lockScreen(true);

                    if (this._blnOneMore) {
                        this._blnOneMore = false;
                        count = 0;
                    } else {
                        this.lockScreen(false);
                        MonoUtility.Reset();
                        yield break;
                    }
                }
                // Also runs after a retry choice, so the next attempt starts a second later.
                yield return new WaitForSeconds(1f);
            } else {
                break;
            }
        }

        // Reached only on success. The flags are cleared so a stale true value cannot end a later
        // wait early.
        this._blnConnectionFinish = false;
        this._blnConnectionError = false;

        this.lockScreen(false);
        MonoUtility.Reset();
    }

    /// <summary>
    /// 画面lock.
    /// </summary>
    private void lockScreen(bool isLock)
    {
        if (isLock) {
            // One dummy object per instance owns the lock. It is made lazily and destroyed on
            // unlock, so a lock after an unlock creates a new one.
            if (this._gobjDummy == null) {
                this._gobjDummy = new GameObject();
            }
            ScreenLockAll.Begin(this._gobjDummy);
        } else {
            // Unlocking with no dummy does nothing, so the repeated unlocks from cb and
            // connectionToRetry are harmless.
            if (this._gobjDummy == null) {
                return;
            }
            ScreenLockAll.End(this._gobjDummy);
            Object.Destroy(this._gobjDummy);
            this._gobjDummy = null;
        }
    }

    /// <summary>
    /// エラーダイアログオープン.
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator openErrorDialog() {
        
        // The active lock object is hidden while the dialog is up and shown again only when the
        // player stays in the scene.
        if (ScreenLockAll.Current != null) {
            ScreenLockAll.Current.gameObject.SetActive(false);
        }

        bool isSceneChange = false;
        bool isCloseDialog = false;
        bool isOpenErrorDialog = false;
        float time = Time.realtimeSinceStartup;

        string msg = "通信ができませんでした。\n通信環境の良いところで再度お試し下さい。";
        // Connect355UpdateResultAccounting gets its own message text.
        if (this.intType == Connect355UpdateResultAccounting.IntConnectionDataType) {
            msg = "通信ができませんでした。\n次回通信時に購入情報を送信します。";
        }
        DialogUtil.OpenDefaultDialogDoubleButton(
            "gobjConnectionError",
            "通信失敗",
            msg,
            350,
            "ButtonRetry",
            "ButtonTitle",
            (DialogBase dialog, GameObject obj, DialogButtonPosition pos) => {
                // The right button asks for another round of attempts through _blnOneMore. Any
                // other button sends the player to the title scene once the dialog closes.
                switch (pos) {
                    case DialogButtonPosition.Right: {
                        _blnOneMore = true;
                    }
                    break;
                    default: {
                        isSceneChange = true;
                    }
                    break;
                }
                dialog.CloseDialog();
            },
            (DialogBase d, object v) => {
                isCloseDialog = true;
            }
        );
        // Waits for the close callback, which fires after CloseDialog.
        while (!isCloseDialog) {
            yield return null;
        }

        if (isOpenErrorDialog) {
            isCloseDialog = false;
            DialogUtil.OpenDefaultDialogError("確認", "通信ができませんでした。\n通信環境の良いところで再度お試し下さい。", () => {
                isCloseDialog = true;
                isSceneChange = true;
            });
        }
        while (!isCloseDialog) {
            yield return null;
        }
        if (isSceneChange) {
            Application.LoadLevel("TitleScene");
        } else if (ScreenLockAll.Current != null) {
            ScreenLockAll.Current.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// サーバへリクエストしたDATAが取得できた時のコールバック処理
    /// </summary>
    /// <param name="www">WWW.</param>
    /// <param name="info">info.</param>
    private void postConnection_callback(WWW www, ConnectionResponse info)
    {
        // Any status other than OK, or an OK with no WWW object, marks the attempt failed so
        // connectionToRetry retries.
        ConnectionResponse.STATUS_CODE status_code = info.statusCode;
        switch (status_code) {
            case ConnectionResponse.STATUS_CODE.OK: {
                // 取得成功
                if (www != null) {
                    string cookieStr = null;
                    // 暗号化の切替
                    bool isCrypt = true;
                    // Header names are compared upper-cased, so server casing does not matter. A
                    // Content-Type without application/octet-stream marks the body as unencrypted.
                    foreach (KeyValuePair<string, string> kvp in www.responseHeaders) {
                        if (kvp.Key.ToUpper().Contains("CONTENT-TYPE")) {
                            if (kvp.Value.IndexOf("application/octet-stream") < 0) {
                                // 暗号化なしレスポンス
                                isCrypt = false;
                            }
                        } else if (kvp.Key.ToUpper().Contains("SET-COOKIE")) {
                            // cookie取得・取得ならばそのまま保存
                            foreach (string setCookie in kvp.Value.Split(new string[] { "; ", ";" }, System.StringSplitOptions.RemoveEmptyEntries)) {
                                // Takes the first Set-Cookie part that begins with "c=" and drops
                                // the prefix, so "c=XYZ; Path=/" gives "XYZ".
                                if (setCookie.StartsWith("c=")) {
                                    cookieStr = setCookie.Substring(2);
                                    break;
                                }
                            }
                        }
                    }

                    if (isCrypt) {
                        if (cookieStr != null) {
                            // Saves the first 48 characters as the IV preference, except for user
                            // creation, which deletes it instead.
                            if (this.intType != Connect402SignifyCreateUserDate.IntConnectionDataType) {
                                PlayerPrefsWrapper.WrapPPrefs.SetString<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.IV, cookieStr.Substring(0, 48));
                            } else {
                                PlayerPrefsWrapper.WrapPPrefs.DeleteKey<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.IV);
                            }
                        } else {
                            // An encrypted response without the c cookie cannot be decrypted, so
                            // it counts as a failed attempt.
                            this._blnConnectionError = true;
                            return;
                        }

                        Dictionary<string, System.Object> jsonDic = null;
                        if (www.text != null && www.text.Length > 0) {
                            // The IV is rebuilt from the response cookie, not from the one sent.
                            CryptoData iv = this.checkAndSetIv4Decrypto(cookieStr);
                            string decString = CryptoUtility.Decrypro(www.text, iv);
                            if (!iv.isError) {
                                jsonDic = MiniJSON.Json.Deserialize(decString) as Dictionary<string, System.Object>;
                            }
                        }
                        // An empty body, a decryption error, or JSON that is not a non-empty
                        // object all count as failure.
                        if (jsonDic == null || jsonDic.Count <= 0) {
                            this._blnConnectionError = true;
                        } else {
                            // Setting finish ends the wait in connectionToRetry. Cookie storage,
                            // version checks and cb are deferred through MonoUtility.setOnDestory,
                            // while DataManager.SetUserData starts as its own coroutine.
                            this._blnConnectionFinish = true;
                            // データセット処理
                            MonoUtility.setOnDestory(delegate() {
                                this.setDataManagerCallback(delegate() {
                                    this.dataSetCallback(
                                        cookieStr,
                                        this.cb
                                    );
                                });
                            });
                            // isEnd is passed to DataManager.SetUserData; only type 318 turns it
                            // off.
                            bool isEnd = true;
                            switch (this.intType) {
                                case 318: {
                                // ガチャドロンは再取得を行っているので、SetPlayerStatusは行わない
                                isEnd = false;
                                break;
                            }
                            }
                            MonoUtility.MonoStartCoroutine(DataManager.SetUserData(jsonDic, isEnd));
                        }
                    } else {
                        // Finish is set so the retry loop stops. This path never queues
                        // dataSetCallback, so cb is not called, and only the dialog's button leads
                        // to the title scene.
                        this._blnConnectionFinish = true;
                        // サーバメンテ中
                        string maintenanceMsg;
                        if (www.text != null && www.text.Length > 0) {
                            // The server text becomes the message, with line breaks converted to
                            // the platform newline. The built-in text is used when the body is
                            // empty.
                            maintenanceMsg = www.text.Replace("\n", System.Environment.NewLine);
                        } else {
                            maintenanceMsg = "ただいま、下記の期間でメンテナンス中を行っています。\nメンテナンス終了後、アプリを起動してください。".Replace("\n", System.Environment.NewLine);
                        }
                        // All screen locks are ended first so the dialog can be used.
                        ScreenLockAll.AllEnd();
                        DialogUtil.OpenDefaultDialogSingleButton(
                            "gobjComplete",
                            "メンテナンスのご連絡",
                            maintenanceMsg,
                            400,
                            "",
                            (DialogBase dialog, GameObject obj, DialogButtonPosition pos) => {
                                switch (pos) {
                                    case DialogButtonPosition.Center: {
                                        Application.LoadLevel("TitleScene");
                                    }
                                    break;
                                }
                        },
                            (DialogBase dialog, object value) => {
                        }
                        );
                    }
                } else {
                    this._blnConnectionError = true;

                }
            }
            break;
            default: {
                // エラー
                this._blnConnectionError = true;
            }
            break;
        }
        Debug.Log(" end ");
    }


    /// <summary>
    /// データの設定
    /// </summary>
    private void dataSetCallback(string cookies, System.Action func) {

        // After user creation or restore-code requests, the uid that DataManager now holds is
        // saved. A restore also deletes the stored cookie, though the length check below may store
        // one from this response.
        if (this.intType == Connect402SignifyCreateUserDate.IntConnectionDataType || this.intType == Connect401SignifyRestoreCode.IntConnectionDataType)
        {
            if (DataManager.GetUserCreateData().Uid != null)
            {
                PlayerPrefsWrapper.WrapPPrefs.SetPrefsEncode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.UNIQUE, DataManager.GetUserCreateData().Uid);
                if (this.intType == Connect401SignifyRestoreCode.IntConnectionDataType)
                {
                    PlayerPrefsWrapper.WrapPPrefs.DeleteKey<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.COOKIE);
                }
            }
        }
        if (DataManager.GetUserExistData().Uid != null && this.intType != Connect401SignifyRestoreCode.IntConnectionDataType)
        {
            // Reads the stored uid and writes it back unchanged when it is non-empty.
            string uid = PlayerPrefsWrapper.WrapPPrefs.GetPrefsDecode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.UNIQUE);
            if (uid != null && uid.Length > 0)
            {
                PlayerPrefsWrapper.WrapPPrefs.SetPrefsEncode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.UNIQUE, uid);
            }
        }
        // Everything after the first 80 characters is kept as the cookie for later requests. A
        // 100-character value stores its last 20, and one of 80 or fewer stores nothing.
        if (cookies != null && cookies.Length > 80) {
            PlayerPrefsWrapper.WrapPPrefs.SetPrefsEncode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.COOKIE, cookies.Substring(80));
        }

        // ６月２９日の仕様変更に伴いバージョンチェック処理
        bool isVersionCheck = this._blnAppVerCheck;
        // With version checking off, func runs at once. An outdated app opens the store and
        // returns to the title without calling func. A changed download list, or the debug flag,
        // downloads first and calls func only on success. Otherwise func runs directly.
        if (!isVersionCheck)
        {
            Debug.Log("バージョンチェックなし");
            if (func != null) {
                func();
            }
        }
        else if (!Title.checkAppVersion())
        {
            Debug.Log("アプリバージョン違い");
            DialogUtil.OpenDefaultDialogError("確認", "最新のアプリがあります。\nアプリを更新してください。", delegate
            {
                Application.OpenURL(AppConstant.APP_DL_MARKET_URL);
                Application.LoadLevel("TitleScene");
            });
        }
        else if (FileDownloadUtility.BlnCheckVersion() == false || Title._blnDebugDlList == true)
        {
            // 現状の保存バージョンと「ダウンロードリスト情報ファイル」のバージョンが異なっていた場合
            // 通信を行い、マスタファイルのダウンロードを行う

            // ファイルのコピー
            MonoUtility.MonoStartCoroutine(
                this.downloadFileToRetry(delegate {
                    if (func != null) {
                        func();
                    }
                })
            );
   
        } else {
            if (func != null) {
                func();
            }
        }
    }

    /// <summary>
    /// ファイルダウンロードのリトライ.
    /// </summary>
    /// <param name="func">Func.</param>
    /// <returns>IEnumerator.</returns>
    private IEnumerator downloadFileToRetry(System.Action func) {

        // Copies the download list file, polling HttpDataGetUtility's static finish and error
        // flags each frame.
        string strFile = ContentData.FILENAME_DLLISTDB;

        bool _blnIsError = false;
        int count = 0;

        while (true) {
            HttpDataGetUtility.DataCopy(strFile);

            while (!HttpDataGetUtility._BlnCopyFinish && !HttpDataGetUtility._BlnError) {
                yield return null;
            }

            if (HttpDataGetUtility._BlnError) {
                ++count;
                DebugLog.Error("Retry count=" + count);
                // The first two failures wait a second and retry. The third shows a write-error or
                // download-error dialog that returns to the title, and func is skipped.
                if (count > 2) {
                    if (HttpDataGetUtility._BlnWriteError) {
                        // 書き込みエラー
                        DebugLog.Error("DownloadFile WriteError filePath=" + strFile);
                        DialogUtil.OpenDefaultDialogError("エラー", "ダウンロードファイルの書き込みに失敗しました。\n内蔵ストレ－ジなどの容量をご確認下さい。", delegate
                        {
                            Application.LoadLevel("TitleScene");
                        });
                    } else {
                        // ダウンロードエラー
                        DebugLog.Error("Download Error filePath=" + strFile);
                        DialogUtil.OpenDefaultDialogError("エラー", "ダウンロードに失敗しました。\n通信環境の良いところで再度お試し下さい。", delegate
                        {
                            Application.LoadLevel("TitleScene");
                        });
                    }
                    _blnIsError = true;
                    break;
                } else {
                    yield return new WaitForSeconds(1f);
                }
            } else {
                break;
            }
        }

        if (!_blnIsError && func != null) {
            func();
        }
        // Runs after success and after the final failure alike.
        MonoUtility.Reset();
    }

    /// <summary>
    /// データマネージャーの設定処理
    /// </summary>
    private void setDataManagerCallback(System.Action func)
    {
        // Only forwards to func and adds no step of its own.
        if (func != null) {
            func();
        }
    }

    /// <summary>
    /// サーバへのデータ送信処理
    /// </summary>
    /// <returns>true:正常終了 false:異常終了</returns>
    public bool StartConnection(System.Action resultFunc)
    {
        // Fails without connecting until CreateAndSetSendJson has stored a body.
        if (StrSendJsonData == null) {
            return false;
        }
        /**
         * WebAPIへ接続しJSON文字列を送る
         */
        return execConnection(StrSendJsonData, resultFunc);
    }
    /// <summary>
    /// サーバ送信JSON文字列の作成＋所持
    /// </summary>
    /// <returns>サーバ送信JSON文字列</returns>
    /// <param name="type">接続タイプ.</param>
    public string CreateAndSetSendJson(int type, IDictionary<string, System.Object> data = null) {
        // Switching intType changes IV mode, cookie and response handling for this instance, but
        // not the endpoint chosen in the constructor.
        StrSendJsonData = this.CreateSendJson(type, data);
        this.intType = type;
        return StrSendJsonData;
    }
    /// <summary>
    /// サーバ送信JSON文字列の作成
    /// </summary>
    /// <returns>サーバ送信JSON文字列</returns>
    /// <param name="type">接続タイプ.</param>
    public string CreateSendJson(int type, IDictionary<string, System.Object> data = null)
    {

        if (data == null) {
            data = new Dictionary<string, System.Object>(1);
        }
        // Writes "type" into the caller's own dictionary, so a dictionary passed in is changed.
        data["type"] = type;

        // The request data is always a one-element list. Type 201 with no data gives a list
        // holding {"type": 201}.
        IList<IDictionary<string, System.Object>> datas = new List<IDictionary<string, System.Object>>();
        datas.Add(data);

        IDictionary<string, System.Object> sendData = new Dictionary<string, System.Object>();
        sendData[ContentData.EnumBaseDataKey.app_ver.ToString()] = AppConstant.AppVersion();
        sendData[ContentData.EnumBaseDataKey.platform.ToString()] = AppConstant.PLATFORM_NAME;
        sendData[ContentData.EnumBaseDataKey.uid.ToString()] = PlayerPrefsWrapper.WrapPPrefs.GetPrefsDecode<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.UNIQUE);
        sendData[ContentData.EnumBaseDataKey.time.ToString()] = DateUtility.convLocalTimeToUnixUtcTime(System.DateTime.Now);
        sendData[ContentData.EnumBaseDataKey.result_code.ToString()] = 0;
        sendData[ContentData.EnumBaseDataKey.data.ToString()] = datas;

        return JsonMapper.ToJson(sendData);
    }
    /// <summary>
    /// ConnectionBaseを継承したクラスで通信を中止しなくてはいけない場合に
    /// このfuncを上書きしてWWWがdestroyされるので,WWWにsetOnDestoryする
    /// </summary>
    public virtual void cancel() {}
}
