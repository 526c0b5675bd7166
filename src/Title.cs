/*
 * Drives the title scene from the splash to the top page: a splash voice and fade, a login movie
 * while server checks run, optional download consent dialogs, a Tips page with a progress bar
 * while data files download, then the opening movie with its music, and finally the top page,
 * whose tap leads to the tutorial or the menu scene. Pages are switched through changePage
 * followed by DisplayChanger, and each step hands off through fade callbacks or coroutines.
 * checkInfo and titleStart run side by side and meet on _blnInfoGetComp. The download coroutine
 * reports progress through _intFileIndex and _blnDownloadFinish, and a failed download sets
 * _blnIsError, which makes the downloading coroutines stop early while an error dialog reloads the
 * scene.
 */
using UnityEngine;
using System.Collections;
using MMT;
using System.IO;

/// <summary>
/// タイトル画面制御クラス
/// </summary>
public class Title : MonoBehaviour {
	#region|variable

	private const string ROOT_NAME_MAIN = "RootMain";
	private const string ROOT_NAME_TIPS = "RootTips";
	private const string ROOT_NAME_TOP = "RootTop";
	private const string ROOT_NAME_SPLASH = "RootSplash";
    private const string ROOT_NAME_OPENING = "RootOpening";
	private const string ROOT_MOVIE = "RootMovie";
	
	private const string ROOT_TIMING= "RootTutorialTiming";
	
	private const float OPEN_INTERVAL = 1f;

	private const string PREFAB_TRANSFER = "Prefabs/Title/TransferDialog";
	private const string PREFAB_RESTORE = "Prefabs/Title/RestoreCompDialog";

	/// <summary>
	/// Minimum seconds the login movie runs before titleStart moves on, even if the server checks
	/// finish sooner.
	/// </summary>
	private const float MOVIE_WAIT_TIME = 3.0f;
	/// <summary>
	/// Seconds the splash stays up before the white fade to the main page.
	/// </summary>
	private const float SPLASH_WAIT_TIME = 2f;

    private const string MOVIE_LOGIN = "Movie/LoginMovie.ogv";

    /// <summary>
    /// Voice id used to build a MasterVoiceData when the master database file is not yet on the
    /// device.
    /// </summary>
    private const string DEFAULT_VOICE = "100";

    private const string PREFAB_RULE = "Prefabs/Title/RuleDialog";

    /// <summary>
    /// Set to force the download list database to be fetched again on the next checkInfo run;
    /// checkInfo clears it after one use.
    /// </summary>
    public static bool _blnDebugDlList = false;

    /// <summary>
	/// ページタイプ
	/// </summary>
	private enum PAGE_TYPE {
		MAIN = 0,
		TIPS,
		TOP,
		SPLASH,
        OPENING
	}
	
	/// <summary>
	/// ムービータイプ
	/// </summary>
	private enum MOVIE_TYPE {
        /// <summary>
        /// LOGIN is played from a relative path with LoopCount -1; OPENING is played from the
        /// downloaded local file with LoopCount 0, and its end advances to the top page.
        /// </summary>
        LOGIN = 0,
        OPENING
	}
	
	/// <summary>
	/// 現在ページタイプ
	/// </summary>
	private PAGE_TYPE _customNowPage = PAGE_TYPE.MAIN;
	
	/// <summary>
	/// 現在ムービータイプ
	/// </summary>
	private MOVIE_TYPE _customNowMovie = MOVIE_TYPE.LOGIN;
	
	/// <summary>
	/// メインページ
	/// </summary>
	private GameObject _gobjMain;
	
	/// <summary>
	/// Tipsページ
	/// </summary>
	private GameObject _gobjTips;
	
	/// <summary>
	/// TOPページ
	/// </summary>
	private GameObject _gobjTop;
	
	/// <summary>
	/// スプラッシュページ
	/// </summary>
	private GameObject _gobjSplash;

    /// <summary>
    /// オープニングページ
    /// </summary>
    private GameObject _gobjOpening;

	/// <summary>
	/// ムービールート
	/// </summary>
	private GameObject _gobjMovie;
	
	/// <summary>
	/// チュートリアル有り無しページ
	/// </summary>
	private GameObject _gobjTiming;
	
	/// <summary>
	/// 作品情報取得終了フラグ
	/// </summary>
	private bool _blnInfoGetComp;
	
	/// <summary>
	/// ダウンロード終了フラグ
	/// </summary>
	private bool _blnDownloadFinish;
	
	/// <summary>
	/// 現在のキャラ
	/// </summary>
	private int _intNowChara;
	
	/// <summary>
	/// ダウンロードファイルリスト
	/// </summary>
	private DataTable _dtNowDownloadFile;
	
	/// <summary>
	/// ダウンロードファイルインデックス
	/// </summary>
	private int _intFileIndex = 0;
	
	/// <summary>
	/// ダウンロード済みファイル数
	/// </summary>
	private int _intDownloadedFileCount = 0;
	

	
	/// <summary>
	/// ムービー管理クラス
	/// </summary>
	private MobileMovieTexture _movTex;

	/// <summary>
	/// エラーフラグ
	/// </summary>
	private bool _blnIsError = false;
    
    /// <summary>
	/// リソース
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resAud = new TResourceAutoPtr<AssetBundleResourceObject>();
    #endregion|variable
    #region|function

	/// <summary>
	/// 開始時処理
	/// </summary>
	private void Start() {
		// The stored IV cookie value is deleted at every scene start, before checkInfo makes any
		// connection.
		AppConstant.InitializeKpi();
        PlayerPrefsWrapper.WrapPPrefs.DeleteKey<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.IV);

		// Each page root is looked up by name under this object; if a name is missing, FindChild
		// returns null and the .gameObject access throws here.
		_gobjMain = transform.FindChild(ROOT_NAME_MAIN).gameObject;
		_gobjTips = transform.FindChild(ROOT_NAME_TIPS).gameObject;
		_gobjTop = transform.FindChild(ROOT_NAME_TOP).gameObject;
		_gobjSplash = transform.FindChild(ROOT_NAME_SPLASH).gameObject;
        _gobjOpening = transform.FindChild(ROOT_NAME_OPENING).gameObject;

        _gobjMovie = transform.FindChild(ROOT_MOVIE).gameObject;
		
		_gobjTiming = transform.FindChild(ROOT_TIMING).gameObject;

		_movTex = _gobjMovie.transform.FindChild("MovMovie").GetComponent<MobileMovieTexture>();

		// MovieEnd reads _customNowMovie to decide whether a finished movie moves the flow on.
		_movTex.onFinished += MovieEnd;
		
		// The movie root stays hidden until movieChange starts a movie.
		_gobjMovie.SetActive(false);

		if (Singleton<SoundManager>.Instance != null) {
			Singleton<SoundManager>.Instance.FadeOut(0f);
		}

		// The whole flow starts from the splash coroutine.
		StartCoroutine(splashStart());
	}
	
	/// <summary>
	/// 更新時処理
	/// </summary>
	private void Update() {
	}

    /// <summary>
	/// メイン表示
	/// </summary>
	private void dispMain() {
		// The main page becomes active while the splash root is still on; DisplayChanger then
		// switches from splash to main.
		changePage(PAGE_TYPE.MAIN);
		
		DisplayChanger.ObjectChangeNoAnim (_gobjSplash,_gobjMain,true);
		
		// Both coroutines start together: titleStart plays the login movie and waits, while
		// checkInfo runs the server checks and downloads that release it.
		StartCoroutine(titleStart());
        StartCoroutine(checkInfo());
	}

    /// <summary>
	/// スプラッシュ表示
	/// </summary>
	private void dispSplash() {
		changePage(PAGE_TYPE.SPLASH);
	}
	
	/// <summary>
	/// Tips表示
	/// </summary>
	private void dispTips() {
		changePage(PAGE_TYPE.TIPS);
		
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
		
		// The download coroutine waits for the fade into the Tips page before starting the tips.
		StartCoroutine(fileDownload());
	}

	/// <summary>
	/// TOP表示
	/// </summary>
	private void dispTop() {
		// Stops the opening movie, since the top page can be reached by tapping before the movie
		// ends.
		movieChange(MOVIE_TYPE.OPENING, false);

		changePage(PAGE_TYPE.TOP);
		
		DisplayChanger.ObjectChangeNoAnim(_gobjOpening,_gobjTop,true);

        AppConstant.SendKpiEvent(AppConstant.KpiEvent.KPI_GAME_TITLE_DISP);
		
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
		// Runs once the fade completes: releases the screen lock taken in ClickOpening, then
		// checks for a login bonus and plays a login voice after it.
		Singleton<MenuSceneFadeManager>.Instance.SetFadeEndAction(() => {
			ScreenLockAll.End(gameObject);
			LoginUtility.CheckAndOpenLoginBonus(transform, () => {
				SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.Login);
			});
		});

		// Shows the app version followed by the downloaded data version in parentheses.
		_gobjTop.transform.FindChild("RootRight/LblVersion").GetComponent<LabelExtension>().text = "Ver." + AppConstant.AppVersion() + "(" + FileDownloadUtility.GetVersion() + ")";
		// Issuing a transfer code is enabled only after the tutorial is finished.
		_gobjTop.transform.FindChild("RootRight/SprTransferOutput").GetComponent<CustomButton>().SetEnable(DataManager.GetUserFlagData().IsTutorialEnd);
	}

    /// <summary>
    /// OPENING表示
    /// </summary>
    private void dispOpening() {
        StartCoroutine(openingDownload());
    }

    private IEnumerator openingDownload() {
        // The opening movie is fetched only when it is not already local with a matching hash; if
        // the download fails, the coroutine stops and the retry routine's error dialog takes over.
        if (FileDownloadUtility.CheckFileExistAndHash(ContentData.FILENAME_OPENINGMOVIE) != FileDownloadUtility.FILE_STATUS.LOCAL) {
            yield return StartCoroutine(downloadFileToRetry(ContentData.FILENAME_OPENINGMOVIE));
            if (_blnIsError) {
                yield break;
            }
        }

        // Waits a frame between steps: the login movie is stopped and the opening page is shown
        // before the music is requested.
        yield return null;

        movieChange(MOVIE_TYPE.LOGIN, false);

        changePage(PAGE_TYPE.OPENING);

        yield return null;

        setOpeningAudio();
    }

    private void setOpeningAudio() {
        // Loads the opening music asset bundle; the movie starts only from the sound callback, so
        // if loading fails or the result is not an AssetResourceObject, the handle is released and
        // no movie is started here.
        _resAud.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(ContentData.FILENAME_OPENINGMUSIC, (ResourceObject o) => {
            if (o.IsFailed()) {
                _resAud.Reset();
            } else  {
                AssetResourceObject a = o as AssetResourceObject;
                if (a != null) {
                    AudioClip c = a.GetAssetBundle().mainAsset as AudioClip;

                    // Once the sound manager has switched to the clip, the opening movie starts
                    // and the fade callback is ended, so music and movie begin together.
                    Singleton<SoundManager>.Instance.ChangeToFade(c, false, () => {
                        movieChange(MOVIE_TYPE.OPENING, true);
                        Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
                    }, 0.0f);
                } else {
                    _resAud.Reset();
                }
            }
        }));
    }

	/// <summary>
	/// スプラッシュ初期化
	/// </summary>
	private IEnumerator splashStart() {
		dispSplash();
		
		DisplayChanger.ObjectChangeNoAnim(_gobjMain,_gobjSplash,true);
		
		// Chooses the splash voice by whether the master database file exists: without it, a
		// MasterVoiceData is built directly from DEFAULT_VOICE; otherwise the Divergence voice
		// group is used.
		if (!File.Exists(ResourceManager.GetLocalPath(ContentData.FILENAME_MASTERDB + ContentData.FILENAME_EXTENSION))) {
            MasterVoiceData svoice = new MasterVoiceData(1, DEFAULT_VOICE, true);
			SoundUtility.ExecVoice(transform, svoice);
		} else {
            SoundUtility.ExecVoice(this.transform, ContentData.EnumVoiceGroup.Divergence);
		}
		
		yield return new WaitForSeconds(SPLASH_WAIT_TIME);
		
		// After the wait, a white fade runs and dispMain is called from it.
		Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(dispMain, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA, false);
	}

	/// <summary>
	/// タイトル初期化
	/// </summary>
	private IEnumerator titleStart() {
		
		//ムービー変更
		movieChange(MOVIE_TYPE.LOGIN, true);
		
		// The loop ends only when the server checks are done and MOVIE_WAIT_TIME has passed. For
		// example, checks finishing at 1.2 s still wait until 3 s, and checks finishing at 5 s end
		// the loop at 5 s. If checkInfo stops early, the loop keeps waiting.
		float fltTime = 0f;
		while (!_blnInfoGetComp || fltTime < MOVIE_WAIT_TIME) {
			fltTime += Time.deltaTime;
			yield return null;
		}

		bool wait = false;
		bool isQuit = false;
		// Dialogs appear only when files of the default genre still need downloading; with none,
		// the flow goes straight to the fade into titleEnd.
		DataTable downloadFile = FileDownloadUtility.GetDownloadFileList(ContentData.EnumDownloadGenre.StatusDefault);
		if (downloadFile != null && downloadFile.Rows.Count > 0) {
            // A device without a stored user sees the rule dialog and then the first-download
            // dialog; a known user sees only the update dialog.
            if (!checkUser()) {
                RuleDialog dialog = DialogUtil.OpenDialog<RuleDialog>(PREFAB_RULE, false);
                if (dialog != null) {
                    wait = true;
                    // The left button means decline and marks the app to quit; either button
                    // closes the dialog, and the close callback releases the wait loop.
                    dialog.m_actButtonClick = (d, o, p) => {
                        if (p == DialogButtonPosition.Left) {
                            isQuit = true;
                        }
                        d.CloseDialog();
                    };
                    dialog.m_actCloseDialog = (dlg, val) => {
                        wait = false;
                    };
                    while (wait) {
                        yield return null;
                    }
                    dialog = null;
                }

                // Declining the rules skips the download prompt and leads straight to quitting.
                if (!isQuit) {
				    wait = true;
				    DialogUtil.OpenDefaultDialogDoubleButton ("FirstDownloadDialog", "初回アプリのダウンロード", 
					    "\n\nアプリに必要なデータのダウンロードを行います。\n本アプリは容量が大きいためダウンロードには\nWi-Fi回線の利用を強くお勧めします。\n\nダウンロードを開始しますか？", 470, "ButtonOK", "ButtonCancel",
					    (d, o, p) => {
					    if (p == DialogButtonPosition.Left) {
						    isQuit = true;
					    }
					    d.CloseDialog();

				    },(dlg, val) => {
					    wait = false;
				    });
				    while (wait) {
					    yield return null;
				    }
                }
			} else {
				wait = true;
				DialogUtil.OpenDefaultDialogDoubleButton ("UpdateDownloadDialog", "更新データのダウンロード", 
					"\n\n新しいデータのダウンロードを行います。\nダウンロードにはWi-Fi回線の利用を強くお勧めします。\n\nダウンロードを開始しますか？", 440, "ButtonOK", "ButtonCancel", 
					(d, o, p) => {
					if (p == DialogButtonPosition.Left) {
						isQuit = true;
					}
					d.CloseDialog();

				}, (dlg, val) => {
					wait = false;
				});
				while (wait) {
					yield return null;
				}
			}
		}
		// Declining any prompt quits the application; otherwise a white fade leads to titleEnd.
		if (isQuit) {
			Application.Quit();
		} else {
			Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(titleEnd, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA ,true);
		}
	}
	
	/// <summary>
	/// ログイン他端末情報チェック
	/// </summary>
	private IEnumerator checkInfo() {
		bool bln101End = false;
		
		// Waits for the existing-login connection to finish before reading the app version it
		// stored.
		Connect101ExistLogin.StartConnection(() => {
			bln101End = true;
		});
		
		while (!bln101End) {
			yield return null;
		}
		
		Debug.Log("アプリバージョン:" + DataManager.GetUserExistData().AppVer);

		// When the app is outdated, the dialog opens APP_DL_MARKET_URL and the coroutine stops
		// without setting _blnInfoGetComp, so titleStart keeps waiting.
		if (!checkAppVersion()) {
			Debug.Log("アプリバージョン違い");
			DialogUtil.OpenDefaultDialogError("確認", "最新のアプリがあります。\nアプリを更新してください。", () => {
				Application.OpenURL(AppConstant.APP_DL_MARKET_URL);
			});
			yield break;
		}
		
		// The download list database is fetched again when its version check fails or the debug
		// flag is set; the flag is cleared first so it applies only once.
		if (!FileDownloadUtility.BlnCheckVersion() || _blnDebugDlList) {
			_blnDebugDlList = false;
			DebugLog.Default("DLListダウンロード");
			yield return StartCoroutine(downloadFileToRetry(ContentData.FILENAME_DLLISTDB));
			if (_blnIsError) {
				yield break;
			}
		}

		DebugLog.Default("DLListのバージョン確認終了");

		//TIPS前の必要データのダウンロードを開始
        StartCoroutine(fileDonwloadMain(FileDownloadUtility.GetDownloadFileList(ContentData.EnumDownloadGenre.StatusBeforeTips)));

		// Files needed before the Tips page are downloaded by fileDonwloadMain, which sets
		// _blnDownloadFinish only after reaching the end of the list; after a download error it
		// never does, and this loop keeps waiting.
		while (!_blnDownloadFinish) {
			yield return null;
		}
		
		// User info is received only when checkUser reports a stored user; either way the path
		// ends in checkInfoEnd.
		if (checkUser()) {
			Debug.Log("ユーザー情報取得します");
			DataManager.BlnFrameWait = true;
			Connect201ReceiveUserInfos.StartConnection(checkInfoEnd);
		} else {
			Debug.Log("ユーザーなし");
			checkInfoEnd();
		}
		yield break;
	}
	
	/// <summary>
	/// ログイン他端末情報チェックを終了する
	/// </summary>
	private void checkInfoEnd() {
		// _blnInfoGetComp becomes true only from the CheckKey callback, and that is what lets
		// titleStart continue.
		AccountUtility.CheckKey(() => {
			_blnInfoGetComp = true;
		});
	}
	
	/// <summary>
	/// チェック後の画面遷移
	/// </summary>
	private void titleEnd() {
		_intDownloadedFileCount = 0;
		// Re-reads the remaining default-genre files; the already downloaded count from the list
		// database lets the progress bar measure against the whole set, not just what remains.
		_dtNowDownloadFile = FileDownloadUtility.GetDownloadFileList(ContentData.EnumDownloadGenre.StatusDefault);
		if (_dtNowDownloadFile != null && _dtNowDownloadFile.Rows.Count > 0) {
			DataTable dt = FileDownloadUtility.ExecDlListSQL(ContentData.SqlStrings.StrSelectDownloadListNum);
			if (dt != null && dt.Rows.Count > 0) {
				_intDownloadedFileCount = (int) dt.Rows[0]["count"];
			}
			DebugLog.Default("DownloadNum=" + _dtNowDownloadFile.Rows.Count + " DownloadedNum=" + _intDownloadedFileCount);

			// With files left, the login movie stops and the Tips page runs the download; without
			// any, the flow goes directly to the opening page.
			movieChange(MOVIE_TYPE.LOGIN, false);
			
			dispTips();
			
			DisplayChanger.ObjectChangeNoAnim(_gobjMain, _gobjTips, true);
		} else {
            dispOpening();
			
			DisplayChanger.ObjectChangeNoAnim(_gobjMain, _gobjOpening, true);
		}
	}

	/// <summary>
	/// ダウンロード（Tips画像を表示させるバージョン）
	/// </summary>
	private IEnumerator fileDownload() {
		TipsLabel _tips = LoginUtility.CreateTips(_gobjTips.transform.FindChild("RootTipsLabel"));

		// A random character is shown now and again each time the tip text changes.
		setChara();
		_tips.SetOnChange(() => {
			setChara();
		});
		
		// Tips start only once the fade into this page has ended.
		while (!Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeEnd()) {
			yield return null;
		}
		_tips.SetTipsStart();
		
		setTipsBar();
        // The callback refreshes the progress bar before the first file and after each one.
        StartCoroutine(fileDonwloadMain(_dtNowDownloadFile, () => {
            setTipsBar();
        }, _tips));

		while (!_blnDownloadFinish) {
			yield return null;
		}
		
		setTipsBar();
        
		// After the last file, a white fade leads to tipsEnd and then the opening.
		Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(
            () => { tipsEnd(); },
            MenuSceneFadeManager.FADE_COLOR.WHITE,
			MenuSceneFadeManager.FADE_TYPE.ALLALPHA ,
            true);
	}
	
	/// <summary>
	/// ダウンロード処理
	/// </summary>
	private IEnumerator fileDonwloadMain (DataTable dt, System.Action act = null, TipsLabel tips = null) {
		// Resets the shared progress state. This coroutine must not run twice at once, because
		// both runs would share _intFileIndex and _blnDownloadFinish.
		_blnDownloadFinish = false;
		_intFileIndex = 0;

        if (act != null) {
            act();
        }

		// A null table finishes at once.
		if (dt != null) {
			while(_intFileIndex < dt.Rows.Count) {
				string strFile = (string) dt.Rows[_intFileIndex]["file_path"];
				// Only files whose status is DOWNLOAD are fetched; other rows are still passed to
				// UpdateDownloadFlag and counted.
				if (FileDownloadUtility.CheckFileExistAndHash(strFile) == FileDownloadUtility.FILE_STATUS.DOWNLOAD) {
					yield return StartCoroutine(downloadFileToRetry(strFile));
					// On failure the tips stop and the coroutine ends without setting
					// _blnDownloadFinish; by then the retry routine has opened an error dialog
					// that reloads the scene.
					if (_blnIsError) {
						if (tips != null) {
							tips.SetTipsStop();
						}
						yield break;
					}
				}
				
				FileDownloadUtility.UpdateDownloadFlag(strFile);
				
				_intFileIndex++;
                if (act != null) {
                    act();
                }
				
				// Waiting one frame per file keeps the bar and the tips updating.
				yield return null;
			}
		}
		_blnDownloadFinish = true;
	}
	
	/// <summary>
	/// キャラ画像セット
	/// </summary>
	private void setChara() {
		UISprite spr = _gobjTips.transform.FindChild("SprChara").GetComponent<UISprite>();
		int n = _intNowChara;
		// Draws numbers from 1 to MAIN_CHARACTOR_NUM until one differs from the current character;
		// _intNowChara starts at 0, so the first draw is always accepted.
		while (_intNowChara == n) {
			n = new System.Random().Next(ContentData.MAIN_CHARACTOR_NUM) + 1;
		}
		_intNowChara = n;
        MasterCharacterData c = new MasterCharacterData((short)n);
		if (c != null) {
			spr.spriteName = c.ResultImage;
		}
		
		UISprite txt = _gobjTips.transform.FindChild("SprText").GetComponent<UISprite>();
		if (txt != null) {
			// The text sprite name is dl_ plus the number padded to two digits; for example, 7
			// gives dl_07.
			txt.spriteName = "dl_" + n.ToString("00");	
		}
	}
	
	/// <summary>
	/// Tips終了処理
	/// </summary>
	private void tipsEnd() {
        dispOpening();
		
		DisplayChanger.ObjectChangeNoAnim(_gobjTips, _gobjOpening, true);
	}
	
	/// <summary>
	/// ダウンロードメーター設定
	/// </summary>
	private void setTipsBar() {
		// Progress counts files done in earlier runs plus files finished in this run, over the
		// whole set. For example, with 30 remaining rows, 10 earlier downloads and _intFileIndex
		// 5: (5+10)*100/(30+10) = 37.5, rounded up to 38%, and the bar fill is 0.38.
		int per = Mathf.CeilToInt((float) (_intFileIndex + _intDownloadedFileCount) * 100 / (_dtNowDownloadFile.Rows.Count + _intDownloadedFileCount));
		UISprite spr = _gobjTips.transform.FindChild("SprBarFront").GetComponent<UISprite>();
		
		_gobjTips.transform.FindChild("LblDL").GetComponent<UILabel>().text = per.ToString() + "%";
		spr.fillAmount = (float) per / 100;
	}
	
	/// <summary>
	/// TOPタップ
	/// </summary>
	public void ClickTop() {
		Singleton<SoundManager>.Instance.PlaySEOnlyOne(Resources.Load<AudioClip>("SE/top_tap"));
		
		bool blnRank = false;
		// blnRank receives the out value from reading the tutorial score RANK key.
		PlayerPrefsWrapper.WrapPPrefs.GetInt<PlayerPrefsWrapper.EnumTutorialScore>(PlayerPrefsWrapper.EnumTutorialScore.RANK, out blnRank);
		
		// Three cases: tutorial not finished and no rank flag go to the tutorial timing page;
		// tutorial not finished with the rank flag opens the tutorial dialog; a finished tutorial
		// goes straight to the menu scene.
		if (!DataManager.GetUserFlagData().IsTutorialEnd && !blnRank) {
			Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(goTimming, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA ,false);
		} else if (!DataManager.GetUserFlagData().IsTutorialEnd && blnRank) {
			TutorialDialog dialog = TutorialDialog.CreateTutorialDialog(_gobjTop.transform.FindChild("RootTutorial"));
			if (dialog != null) {
				// In the result callback, LoadEnd moves the tutorial on, and End fades to the menu
				// scene.
				dialog.InitResultEnd((state, time) => {
					switch (state) {
						case TutorialDialog.State.LoadEnd:
							dialog.OnTutorialMoveNext();
							break;
						case TutorialDialog.State.End:
							Singleton<MenuSceneFadeManager>.Instance.FadeOutAllWhite(goMenu);
							break;
					}
				});
			}
		} else {
			Singleton<MenuSceneFadeManager>.Instance.FadeOutAllWhite(goMenu);
		}
	}

    /// <summary>
    /// OPENINGタップ
    /// </summary>
    public void ClickOpening() {
        // Also reached from MovieEnd when the opening movie ends. The lock taken here is released
        // in dispTop's fade-end action.
        ScreenLockAll.Begin(gameObject);

		// The sound fades out over 0.5 s first; the white fade to dispTop and the top BGM start
		// from its callback.
		Singleton<SoundManager>.Instance.FadeOut(0.5f, () => {
		    Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(dispTop, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA, false);

		    SoundUtility.ExecBGM(this.transform, ContentData.EnumVoiceGroup.TopBGM);
		}, true);
    }
	
	/// <summary>
	/// Menuへの以降
	/// </summary>
	private void goMenu() {
		Application.LoadLevel("MenuScene");
	}
	
	/// <summary>
	/// 引き継ぎの共通コードボタン
	/// </summary>
	public void ClickTransfer() {
		DialogUtil.OpenDialog<TransferDialog>(PREFAB_TRANSFER, false);
	}
	
	/// <summary>
	/// 引き継ぎコード発行
	/// </summary>
	public void ClickTransferCreate() {
		// Issues a transfer code through the server, then shows the completion dialog from the
		// callback.
		Connect403SignifyIssueKeepCode.StartConnection (() => {
			DialogUtil.OpenDialog<RestoreCompDialog> (PREFAB_RESTORE, false);
		});
	}
	
	/// <summary>
	/// ムービー変更処理
	/// </summary>
	private void movieChange(MOVIE_TYPE type, bool isStart) {
		if (isStart) {
			_gobjMovie.SetActive(true);
			// Sets the source and loop count for the chosen movie before playing it.
			switch (type) {
				//ログイン用ムービー
				case MOVIE_TYPE.LOGIN :
					_movTex.Path = MOVIE_LOGIN;
					_movTex.AbsolutePath = false;
					_movTex.LoopCount = -1;
					break;
                //オープニング用ムービー
                case MOVIE_TYPE.OPENING :
                    _movTex.Path = ResourceManager.GetLocalPath(ContentData.FILENAME_OPENINGMOVIE + ContentData.FILENAME_EXTENSION);
                    _movTex.AbsolutePath = true;
                    _movTex.LoopCount = 0;
                    break;
			}
			// Recorded so MovieEnd knows which movie finished.
			_customNowMovie = type;
			
			_movTex.Play();
			// Pause is cleared one frame after Play, through pauseEnd.
			StartCoroutine(pauseEnd());
		} else {
			// Stopping also hides the movie root; type is ignored when isStart is false.
			_movTex.Stop();
			_gobjMovie.SetActive(false);
		}
	}
	
	/// <summary>
	/// ポーズ終了
	/// </summary>
	private IEnumerator pauseEnd() {
		yield return null;
		_movTex.Pause = false;
	}

	/// <summary>
	/// ムービー終了コールバック
	/// </summary>
	private void MovieEnd(MobileMovieTexture sender) {
		// Only the end of the opening movie acts; it takes the same path as tapping the opening
		// page.
		switch (_customNowMovie) {
            case MOVIE_TYPE.OPENING:
                ClickOpening();
			    break;
		}
	}
	
	/// <summary>
	/// ページ変更
	/// </summary>
	private void changePage(PAGE_TYPE type) {
		// Activates both the current root and the new one and deactivates all others. For example,
		// going from SPLASH to MAIN leaves splash and main active, and callers then switch between
		// them with DisplayChanger.
		_gobjMain.SetActive(_customNowPage == PAGE_TYPE.MAIN || type == PAGE_TYPE.MAIN);
		
		_gobjTips.SetActive(_customNowPage == PAGE_TYPE.TIPS || type == PAGE_TYPE.TIPS);
		
		_gobjTop.SetActive(_customNowPage == PAGE_TYPE.TOP || type == PAGE_TYPE.TOP);
		
		_gobjSplash.SetActive(_customNowPage == PAGE_TYPE.SPLASH || type == PAGE_TYPE.SPLASH);

        _gobjOpening.SetActive(_customNowPage == PAGE_TYPE.OPENING || type == PAGE_TYPE.OPENING);

		_customNowPage = type;
	}
	
	/// <summary>
	///アプリバージョンチェック
	/// </summary>
	/// <returns><c>true</c>, if app version was checked, <c>false</c> otherwise.</returns>
	public static bool checkAppVersion() {
		// Compares the version stored from the server with the app's own, part by part. It returns
		// true when they match or the app is ahead at the first differing part, and false when the
		// stored one is ahead, the part counts differ, or a part is not a number. For example,
		// 1.2.0 against 1.3.0 gives true, 1.4.0 against 1.3.9 gives false, and 1.4 against 1.3.9
		// gives false.
		string strNowVersion = DataManager.GetUserExistData().AppVer;
		
		string[] strVersions = strNowVersion.Split('.');
		string[] strNow = AppConstant.AppVersion().Split ('.');
		
		bool blnReturn = false;
		if (strVersions.Length == strNow.Length) {
			blnReturn = true;
			int intVersionOne = 0;
			int intNowOne = 0;
			for (int i = 0; i < strVersions.Length; i++) {
				if (!int.TryParse(strVersions [i], out intVersionOne) || !int.TryParse(strNow [i], out intNowOne)) {
					return false;
				}
				Debug.Log (intVersionOne + "@" + intNowOne);
				
				// The first part where the app is ahead decides the result; later parts are not
				// checked.
				if (intVersionOne < intNowOne) {
					break;
				} else if (intVersionOne == intNowOne) {
					continue;
				} else {
					return false;
				}
			}
		}
		return blnReturn;
	}
	
	/// <summary>
	/// ユーザー存在チェック
	/// </summary>
	private bool checkUser() {
		bool blnRet;
		// Returns the out flag from reading the UNIQUE cookie; the string value itself is not
		// used.
		PlayerPrefsWrapper.WrapPPrefs.GetString<PlayerPrefsWrapper.EnumApiCookie>(PlayerPrefsWrapper.EnumApiCookie.UNIQUE, out blnRet);
		return blnRet;
	}
	
	/// <summary>
	/// チュートリアルページへ
	/// </summary>
	private void goTimming() {
		// Hides the top page, shows the tutorial timing page, and has it call turotialEnd when
		// done.
		_gobjTop.SetActive(false);
		_gobjTiming.SetActive(true);
		
		TutorialTiming timing = _gobjTiming.GetComponent<TutorialTiming>();
		if (timing != null) {
			timing.SetEnd(turotialEnd);
		}
	}
	
	/// <summary>
	/// チュートリアル選択終了
	/// </summary>
	private void turotialEnd() {
		Singleton<MenuSceneFadeManager>.Instance.FadeOutAllWhite(goMenu);
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	private void OnDestroy() {
        // Releases the opening music resource handle.
        CommonLib.SafeDispose(ref _resAud);
	}

    /// <summary>
	/// 失敗したらリトライをかける
	/// </summary>
	private IEnumerator downloadFileToRetry(string strFile) {
		// A null or empty name returns at once without setting _blnIsError.
		if (string.IsNullOrEmpty(strFile)) {
			yield break;
		}
		
		int count = 0;
		while(true) {
			DebugLog.Default("「" + strFile + "」ダウンロード開始");
			HttpDataGetUtility.DataCopy(strFile);
		
			// Waits frame by frame until the copy finishes or reports an error.
			while (!HttpDataGetUtility._BlnCopyFinish && !HttpDataGetUtility._BlnError) {
				yield return null;
			}
		
			if (HttpDataGetUtility._BlnError) {
				count++;
				
				DebugLog.Error("Retry count=" + count);
				// The third failure ends the retries: after failures 1 and 2 it waits 1 s and
				// tries again, so a file gets at most three attempts. The dialog text depends on
				// whether writing the file failed, and its button reloads TitleScene.
				if (count > 2) {
					if (HttpDataGetUtility._BlnWriteError) {
						DebugLog.Error("DownloadFile WriteError filePath=" + strFile);
						DialogUtil.OpenDefaultDialogError("エラー", "ダウンロードファイルの書き込みに失敗しました。\n内蔵ストレ－ジなどの容量をご確認下さい。", () => {
							Application.LoadLevel("TitleScene");
						});
					} else {
						DebugLog.Error("Download Error filePath=" + strFile);
						DialogUtil.OpenDefaultDialogError("エラー", "ダウンロードに失敗しました。\n通信環境の良いところで再度お試し下さい。", () => {
							Application.LoadLevel("TitleScene");
						});
					}
					// Callers check this flag after this coroutine returns and stop their own
					// work.
					_blnIsError = true;
					yield break;
				}
				yield return new WaitForSeconds(1f);
			} else {
				break;
			}
		}
	}
	#endregion|function
}
