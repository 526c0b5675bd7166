/*
 * Runs one in-game play scene as a per-frame state machine. Start checks the user data and enters
 * Init, and Update passes control to _OnUpdate. Init walks a chain of asynchronous loads: chart
 * JSON, camera clips, BGM, model, dome, bar texture, voices and stage. After that the scene enters
 * either the scripted tutorial, driven by TutorialDialog events, or the start sequence of title,
 * countdown and music start, and then Play. Play keeps the clock _fltUpdateTime, feeds it to
 * TrackManager and ScoreManager, and decides the eye-contact mode switch. After the song it sends
 * the score, shows the clear effect and can run a Flashback replay with frame captures, before the
 * result screen and the return to the menu scene. Pause, failure and skip dialogs share
 * _blnOnPause as a guard, and any load or data failure goes through _OpenErrorDialog to the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Scene controller held as a Singleton. The inspector fields are wired in the scene, and many
/// steps null-check them and skip the related visuals when one is absent. Other scripts reach the
/// clock, the judge windows, the mode and the button handlers through the single instance.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    #region inspector
    /// <summary>
    /// 入力管理インスタンス
    /// </summary>
	public InputManager m_mngInput = null;
    /// <summary>
    /// ポーズボタン
    /// </summary>
    public CustomButton m_customPause = null;
    /// <summary>
    /// ローディング
    /// </summary>
    public GameObject m_gobjLoading = null;
    /// <summary>
    /// カメラ
    /// </summary>
    public Camera m_gobjMainCamera = null;
    /// <summary>
    /// カメラワーク用のアニメ
    /// </summary>
    public Animation m_animCameraWork = null;
    /// <summary>
    /// 入力対象
    /// </summary>
    public GameObject m_gobjInputButton = null;
    /// <summary>
    /// ゲーム画面の管理
    /// </summary>
    public GameObject m_gobjRootIngame = null;
    /// <summary>
    /// フラッシュバックの管理
    /// </summary>
    public GameObject m_gobjRootFlashback = null;
    /// <summary>
    /// フラッシュバック時のシャッター回数
    /// </summary>
    public LabelExtension _lblShutterNum = null;
    /// <summary>
    /// モデルローダー
    /// </summary>
    public ModelLoader _modelLoader = null;
    /// <summary>
    /// 演出モジュール
    /// </summary>
    public ModeChanger _modeChanger = null;
    /// <summary>
    /// ゲーム開始時カウントダウン
    /// </summary>
    public GameObject m_gobjCountDown = null;
    /// <summary>
    /// クリア時のエフェクト
    /// </summary>
    public GameObject m_gobjClearEffect = null;
    /// <summary>
    /// アイコンタクトモード時用オブジェクト
    /// </summary>
    public GameObject m_gobjEyeContact = null;
    /// <summary>
    /// アイコンタクトモード時用オブジェクト
    /// </summary>
    public ParticleSystem m_parEyeContact = null;
    /// <summary>
    /// ステージ
    /// </summary>
    public GameObject m_gobjStage = null;
    /// <summary>
    /// モデリングオフ用の看板
    /// </summary>
    public UITexture m_texModelingOff = null;
    /// <summary>
    /// 曲のタイトル表示
    /// </summary>
    public GameObject m_gobjMusicTitle = null;
    #endregion

    #region enum
    /// <summary>
    /// 初期化状態
    /// </summary>
    enum InitState
    {
        /// <summary>
        /// Most load steps come as a Load and a LoadWait pair. The Load case starts the request and
        /// moves to the Wait value at once, and _OnInitUpdate has no case for most Wait values, so
        /// only the resource callback moves the chain on. LoadModelWait is the one Wait value that
        /// is polled every frame.
        /// </summary>
        LoadJson,
        LoadJsonWait,
        LoadCameraWork,
        LoadCameraWorkWait,
        LoadSound,
        LoadSoundWait,
        LoadModel,
        LoadModelWait,
        LoadBGTex,
        LoadBGTexWait,
        LoadBarTex,
        LoadBarTexWait,
        LoadVoice,
        LoadVoiceWait,
        LoadStage,
        LoadStageWait,
        /// <summary>
        /// _OnInitUpdate returns true only on this value; every earlier step returns false.
        /// </summary>
        End,
    }

    /// <summary>
    /// 演奏モード
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// 通常
        /// </summary>
        Default,
        /// <summary>
        /// アイコンタクトモード
        /// </summary>
        EyeContact,
        /// <summary>
        /// 終了カウント
        /// </summary>
        End,
    }
    /// <summary>
    /// スタート時の状態
    /// </summary>
    enum StartState
    {
        /// <summary>
        /// MusicTitleViewWait and EffectWait are idle steps for _OnStartUpdate. The title and
        /// countdown coroutines set the next value when they finish, so these steps only wait.
        /// </summary>
        MusicTitleView,
        MusicTitleViewWait,
        Effect,
        EffectWait,
        MusicStart,
        End,
    }
    /// <summary>
    /// ゲームメインの状態
    /// </summary>
    enum State
    {
        /// <summary>
        /// _OnUpdate has no case for None, PlayWait, FlashbackResult, ResultWait or EndWait. They
        /// are waiting states that only callbacks, coroutines or dialog handlers leave. None holds
        /// until Start sets Init.
        /// </summary>
        None = 0,
        /// <summary>
        /// 初期化ステート
        /// </summary>
	    Init = 1,
        /// <summary>
        /// チュートリアルの処理
        /// </summary>
        Tutorial = 2,
        /// <summary>
        /// 開始時の演出
        /// </summary>
        Start = 3,
        /// <summary>
        /// プレイ中
        /// </summary>
        Play = 4,
        /// <summary>
        /// プレイ終了
        /// </summary>
        PlayWait = 5,
        /// <summary>
        /// フラッシュバック
        /// </summary>
        Flashback = 6,
        /// <summary>
        /// フラッシュバック終了
        /// </summary>
        FlashbackResult = 7,
        /// <summary>
        /// リザルト表示
        /// </summary>
        Result = 8,
        /// <summary>
        /// リザルト表示中
        /// </summary>
        ResultWait = 9,
        /// <summary>
        /// シーン移行
        /// </summary>
        End = 10,
        /// <summary>
        /// シーン移行待ち
        /// </summary>
        EndWait = 11,
    }
    #endregion

    /// <summary>
    /// 現在の状態
    /// </summary>
    private State _enumState = State.None;
    /// <summary>
    /// 初期化状態
    /// </summary>
    private InitState _enumInitState = InitState.LoadJson;
    /// <summary>
    /// スタート時の状態
    /// </summary>
    private StartState _enumStartState = StartState.MusicTitleView;
    /// <summary>
    /// スコアマネージャ
    /// </summary>
    private ScoreManager _mngScore = null;
    /// <summary>
    /// 音楽情報
    /// </summary>
    private MusicData _musicData = null;
    /// <summary>
    /// 音楽再生時間（接続タイムラグの防止のため）
    /// </summary>
    public float FltMusicTime
    {
        // Returns _fltUpdateTime, the smoothed clock kept by _OnPlayUpdate and the tutorial
        // update, not the raw audio position. Callers see the same time that is stamped on every
        // input passed to TrackManager.
        get
        {
            return _fltUpdateTime;
        }
    }

    /// <summary>
    /// ゲーム情報
    /// </summary>
    public TrackData[] TrackData
    {
        get
        {
            // The six scripted tutorial notes take precedence while _blnTutorialData is set. When
            // the tutorial hands over to real play, that flag is cleared and the loaded music
            // chart is returned. Returns null if neither is ready, for example before _LoadJson
            // has parsed the chart.
            if (_blnTutorialData && _tutorialTrackData != null)
            {
                return _tutorialTrackData;
            }
            if (_musicData != null && _musicData.track != null)
            {
                return _musicData.track;
            }
            return null;
        }
    }
	/// <summary>
	/// 判定：Excellent
	/// </summary>
	private float _fltExcellentTime = 0.07f;
	/// <summary>
	/// 判定：Great
	/// </summary>
	private float _fltGreatTime = 0.18f;
	/// <summary>
	/// 判定：Good
	/// </summary>
	private float _fltGoodTime = 0.25f;
    /// <summary>
    /// Excellentまでの時間
    /// </summary>
    public float FltExcellentTime
    {
        // Returned as is. The debug menu can tweak the backing fields between 0.001 and 0.5, and
        // its reset paths restore 0.07, 0.18 and 0.25.
        get
        {
            return _fltExcellentTime;
        }
    }
    /// <summary>
    /// Greatまでの時間
    /// </summary>
    public float FltGreatTime
    {
        get
        {
            return _fltGreatTime;
        }
    }
    /// <summary>
    /// Goodまでの時間
    /// </summary>
    public float FltGoodTime
    {
        get
        {
            return _fltGoodTime;
        }
    }
    /// <summary>
    /// アイコンタクトモードに入っているか（アイコンタクトモード時はゲージが減らない為）
    /// </summary>
    public bool BlnEyeContactEntry { get; set; }
    /// <summary>
    /// 現在の演奏モード
    /// </summary>
    private Mode _enumMusicMode = Mode.Default;
    /// <summary>
    /// 現在の演奏モード
    /// </summary>
    public Mode EnumMusicMode
    {
        // Read by other scripts to tell whether note handling is in default, eye-contact or
        // post-eye-contact mode; only _OnPlayUpdate, Retry and the debug paths change it.
        get
        {
            return _enumMusicMode;
        }
    }
    /// <summary>
    /// アイコンタクトモードに入るかのチェック
    /// </summary>
    private bool _blnCheckEyeContactMode = false;

    /// <summary>
    /// ポーズ状態か
    /// </summary>
    private bool _blnOnPause = false;

    /// <summary>
    /// 楽曲再生中のサウンド再生時間
    /// </summary>
    private float _fltUpdateTime = 0f;
    /// <summary>
    /// 前フレームで読んだサウンド再生時間
    /// </summary>
    private float _fltMusicTimeOld = 0f;
    /// <summary>
    /// 楽曲再生中の再生時間用インターバル
    /// </summary>
    private int _intInterval = 0;

    /// <summary>
    /// フラッシュバックでの撮影回数
    /// </summary>
    private int _intShutterCount = 0;
    /// <summary>
    /// フラッシュバックでの最大撮影数
    /// </summary>
    private int _intShutterMax = 1;
    /// <summary>
    /// フラッシュバックでの撮影中か
    /// </summary>
    private bool _blnOnShutter = false;
    /// <summary>
    /// スキップボタンを押したか
    /// </summary>
    private bool _blnFlashbackSkip = false;

    /// <summary>
    /// ロールオーバーダンス中か
    /// </summary>
    private bool _blnRollover = false;
    /// <summary>
    /// アイコンタクト時のロールオーバーリスト
    /// </summary>
    private List<float> _lstRollover = new List<float>();
    /// <summary>
    /// アイコンタクトモード時背景
    /// </summary>
    public GameObject _gobjEyeContactBG = null;
    /// <summary>
    /// リザルト画面のオブジェクト
    /// </summary>
    private GameObject _gobjRootResult = null;
    /// <summary>
    /// アイコンタクト用ロード
    /// </summary>
    private IEnumerator _coroutine_EyeContact = null;
    /// <summary>
    /// 現在のカメラ用アニメーション
    /// </summary>
    private string _strCameraWorkName = string.Empty;
    /// <summary>
    /// 通常時のカメラ用アニメーション
    /// </summary>
    private string _strCameraWorkName_Default = string.Empty;
    /// <summary>
    /// アイコンタクト時のカメラ用アニメーション
    /// </summary>
    private string _strCameraWorkName_EyeContact = string.Empty;

    /// <summary>
    /// 演奏に失敗したか
    /// </summary>
    private bool _blnPlayingFailed = false;

    #region Resource
    /// <summary>
    /// 曲情報のリソース
    /// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resMusicData = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// 音楽のリソース
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resMusicBGM = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// ステージのリソース
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resStageData = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// カメラワークのリソース
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resCameraData = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// アイコンタクトモード時背景リソース
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resDomeData = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// アイコンタクトモード時バーリソース
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resBarTexData = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// リザルトBGM
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resResultBGMData = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// 通常モード時カメラ位置
    /// </summary>
    private Vector3 _vecCameraDefault = new Vector3(0f, -0.01f, 0f);
    /// <summary>
    /// アイコンタクトモード時カメラ位置
    /// </summary>
    private Vector3 _vecCameraEyeContact = new Vector3(0f, 0.02f, 0f);
    /// <summary>
    /// アイコンタクトモード時カメラ位置（ロールオーバー）
    /// </summary>
    private Vector3 _vecEyeContactRollover = new Vector3(0f, 0.5f, 2.5f);
    #endregion

    /// <summary>
    /// モデリングするか
    /// </summary>
    private bool _blnEnableModeling = true;
    /// <summary>
    /// 曲の再生開始時間
    /// </summary>
    private float _fltOffsetTime = 1f;

    /// <summary>
    /// ボイスリスト
    /// </summary>
    private Dictionary<int, TResourceAutoPtr<AssetBundleResourceObject>> _voiceList = new Dictionary<int, TResourceAutoPtr<AssetBundleResourceObject>>();

    /// <summary>
    /// リザルトの報酬に黄金アイテムボックスがあったか
    /// </summary>
    private bool _blnEnableItemBox = false;

    #region Tutorial
    /// <summary>
    /// チュートリアルか
    /// </summary>
    private bool _blnTutorial = false;
    /// <summary>
    /// チュートリアル用データを使うか
    /// </summary>
    private bool _blnTutorialData = false;
    /// <summary>
    /// チュートリアル演奏中か
    /// </summary>
    private bool _blnTutorialTraining = false;
    /// <summary>
    /// チュートリアルの演奏終了時間
    /// </summary>
    private float _fltTutorialPlayEnd = 0f;
    /// <summary>
    /// チュートリアル
    /// </summary>
    private TutorialDialog _customTutorial = null;
    /// <summary>
    /// トレーニング用トラックデータ
    /// </summary>
    private TrackData[] _tutorialTrackData = null;
    /// <summary>
    /// トレーニング時のカメラ座標
    /// </summary>
    private Vector3 _vecTutorialCameraPos = Vector3.zero;
    /// <summary>
    /// トレーニング時のカメラ回転
    /// </summary>
    private Vector3 _vecTutorialEulerAngles = Vector3.zero;
    #endregion

    #region IconContact
    /// <summary>
    /// 左に移動するトランスフォーム
    /// </summary>
    private List<Transform> _lstTexUpper = new List<Transform>();
    /// <summary>
    /// バー終了値
    /// </summary>
    private float _fltBarEnd = 0f;
    /// <summary>
    /// 横幅
    /// </summary>
    private float _fltBarWidth = 0f;
    /// <summary>
    /// バーのリセット座標
    /// </summary>
    private Vector3 _vecBarResetPos = Vector3.zero;
    #endregion

	/// <summary>
	/// Runs once before the first Update. Decides tutorial mode from the user flag and reads the
	/// modeling setting. Shows the loading screen with tips and character animations, and enters
	/// Init only when user data is present. Otherwise it opens the error dialog, or in debug builds
	/// enters Init from the connection callback.
	/// </summary>
	private void Start()
	{
		// The debug node is created only when the debug menu is built in. OnDebugGUI_Ingame then
		// draws into it.
		if (BuildInfo.IsEnableDebugMenu) InitDebug();
		// 不要なアセットの削除
		Resources.UnloadUnusedAssets();

        // Cleared so a fresh scene starts in default mode. _OnPlayUpdate sets it only if the
        // tension gauge is full at the eye-contact check.
        BlnEyeContactEntry = false;

        Application.targetFrameRate = GameParam.TARGET_FRAME_RATE;

        // The two flags play different roles. _blnTutorial stays for the whole scene and picks the
        // tutorial paths, such as no pause button and the tutorial result screen. _blnTutorialData
        // is cleared when the tutorial starts real play, which switches TrackData to the chart and
        // enables scoring in SetTrackResult.
        if (DataManager.GetUserFlagData().IsTutorialEnd == false)
        {
            _blnTutorial = true;
            _blnTutorialData = true;
        }
        else
        {
            _blnTutorial = false;
            _blnTutorialData = false;
        }

        bool isExist = false;
        int intValue = PlayerPrefsWrapper.WrapPPrefs.GetInt<PlayerPrefsWrapper.EnumSetting>(PlayerPrefsWrapper.EnumSetting.MODELING, out isExist);
        _blnEnableModeling = isExist == false || (isExist == true && intValue == 0);

        if (m_gobjLoading != null)
        {
            // Tips are added under the RootTips child only if it exists, and SetTipsStart runs on
            // the new tips label. The loading object is shown either way.
            Transform tran = m_gobjLoading.transform.FindChild("RootTips");
            if (tran != null)
            {
                TipsLabel tips = LoginUtility.CreateTips(tran);
				if (tips != null)
				{
					tips.SetTipsStart();
				}
            }
            m_gobjLoading.SetActive(true);
            // _startSpriteAnimation searches inside m_gobjLoading, so it runs only within this
            // null check. _VisibleMusicTitle or the tutorial LoadEnd step stops it.
            _startSpriteAnimation();
        }

        // The same check as _LoadJson. In debug builds a 201 connection is run instead. Its
        // callback calls TutorialFlgUpdate(false), picks a fixed music id, level and unit, and
        // only then enters Init. Otherwise the error dialog ends the scene.
        if (DataManager.GetUserMusicStatusData() == null || DataManager.GetUserMusicStatusData().PlayingMusic == null || DataManager.GetUserStatusData() == null)
        {
            DebugLog.Error("DataManager.GetUserMusicStatusData が null です。");

            if (BuildInfo.IsEnableDebugFunction)
            {
                DebugLog.Error("が、デバッグで201を呼び出します。");
                Connect201ReceiveUserInfos.StartConnection(() =>
                {
                    TutorialUtility.TutorialFlgUpdate(false);
                    const int musicId = 0;
                    const short level = 2;
                    const int cid = 1;
                    DataManager.GetUserMusicStatusData().PlayingMusic = DataManager.GetUserMusicStatusData().GetMusicData(musicId, level);
                    DataManager.GetCharacterEquipmentData().SelectUnitId = cid;
                    _enumState = State.Init;
                });
            }
            else
            {
                _OpenErrorDialog("UserDataがありません。");
            }
            // Returns before Init is set, so Update stays idle until the connection callback or
            // the error dialog moves the state.
            return;
        }

        _enumState = State.Init;
	}

	/// <summary>
	/// All per-frame logic goes through _OnUpdate, which acts on _enumState.
	/// </summary>
	private void Update()
	{
		_OnUpdate();
	}

    /// <summary>
    /// アプリケーションのポーズ中か再開
    /// </summary>
    /// <param name="paused"></param>
    void OnApplicationPause(bool paused)
    {
        // プレイ中以外は一時停止をするようにしない
        if (_enumState != State.Play && _enumState != State.Flashback)
        {
            // Outside Play and Flashback there is no running clock to freeze, so the event is
            // ignored.
            return;
        }

        // In the tutorial the app pause toggles playback directly, with no dialog. On pause, the
        // sound time is saved into _fltUpdateTime and music, the bar scroll coroutine, the model,
        // the camera and the particles stop. On resume, the sound time is restored from that value
        // and each of them restarts at it.
        if (_blnTutorial == true)
        {
            _blnOnPause = paused;
            if (paused == true)
            {
                // ストップ
                _fltUpdateTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
                Singleton<SoundManager>.instance.MusicPause_Ingame();
                if (_coroutine_EyeContact != null)
                {
                    StopCoroutine(_coroutine_EyeContact);
                }
                if (_modelLoader != null)
                {
                    _modelLoader.StopAnim();
                }
                _StopAnimCamera();
                if (m_parEyeContact != null)
                {
                    m_parEyeContact.Pause();
                }
            }
            else
            {
                // 再生
                Singleton<SoundManager>.instance.FltMusicTime_Ingame = _fltUpdateTime;
                Singleton<SoundManager>.instance.MusicPlay_Ingame();
                if (_coroutine_EyeContact != null)
                {
                    StartCoroutine(_coroutine_EyeContact);
                }
                if (_modelLoader != null)
                {
                    _modelLoader.PlayAnim(_fltUpdateTime);
                }
                _PlayAnimCamera();
                if (m_parEyeContact != null)
                {
                    m_parEyeContact.Play();
                }
            }
            return;
        }

        // Outside the tutorial this branch runs for both values of paused. It stops playback and
        // then hands control to a dialog: the skip confirmation in Flashback or the pause dialog
        // otherwise. Each dialog decides how play resumes.
        if (Singleton<SoundManager>.instance != null)
        {
            Singleton<SoundManager>.instance.MusicPause_Ingame();
            if (_modelLoader != null)
            {
                _modelLoader.StopAnim();
            }
            _StopAnimCamera();
            if (m_parEyeContact != null)
            {
                m_parEyeContact.Pause();
            }
        }
        if (_enumState == State.Flashback)
        {
            // フラッシュバックスキップ
            OnFlashbackSkip();
        }
        else
        {
            // ポーズ画面にして処理止める
            OnPauseButton();
        }
    }

    /// <summary>
    /// Releases what the scene holds: the debug node, the in-game sound state, the model loader,
    /// every resource pointer and each voice resource, then runs the base singleton teardown.
    /// </summary>
    public override void OnDestroy()
    {
        CommonLib.SafeDispose(ref _customDebugNode);

        if (Singleton<SoundManager>.instance != null)
        {
            Singleton<SoundManager>.instance.DestroyIngame();
        }

        // モデルを破棄
        CommonLib.SafeDispose(ref _modelLoader);

        CommonLib.SafeDispose(ref _resMusicData);
        CommonLib.SafeDispose(ref _resMusicBGM);
        CommonLib.SafeDispose(ref _resStageData);
        CommonLib.SafeDispose(ref _resCameraData);
        CommonLib.SafeDispose(ref _resDomeData);
        CommonLib.SafeDispose(ref _resBarTexData);
        CommonLib.SafeDispose(ref _resResultBGMData);

        // Voice entries are made in _RequestVoice and _RequestTrackVoice, each with its own
        // resource pointer, so each one is disposed on its own.
        foreach (TResourceAutoPtr<AssetBundleResourceObject> resource in _voiceList.Values)
        {
            if (resource != null)
            {
                resource.Dispose();
            }
        }

        base.OnDestroy();
    }

    #region GameMain
    /// <summary>
    /// ポーズ処理
    /// </summary>
    public void OnPauseButton()
    {
        // _blnOnPause is the guard shared with _PlayingFailed and OnFlashbackSkip, so repeated
        // presses do not stack a second dialog.
        if (_blnOnPause == true)
        {
            return;
        }

        _blnOnPause = true;
        // The bar scroll coroutine is stopped first. The Default close path starts the same
        // IEnumerator again, so the scroll resumes from where it stopped instead of from the
        // start.
        if (_coroutine_EyeContact != null)
        {
            StopCoroutine(_coroutine_EyeContact);
        }
        PauseDialog dlg = DialogUtil.OpenDialog<PauseDialog>("Prefabs/Dialog/PauseDialog", false);
        if (dlg != null)
        {
            Singleton<SoundManager>.instance.MusicPause_Ingame();
            if (_modelLoader != null)
            {
                _modelLoader.StopAnim();
            }
            _StopAnimCamera();
            if (m_parEyeContact != null)
            {
                m_parEyeContact.Pause();
            }

            // The close callback receives the PauseDialog.CloseType as an object. A null type does
            // nothing but clear the pause flag.
            dlg.m_actCloseDialog = (DialogBase d, object type) =>
            {
                if (type != null)
                {
                    switch ((PauseDialog.CloseType)type)
                    {
                        // Resume goes through _StartMusic(MusicStart). On the next Start update
                        // _MusicStart plays the sound from its paused position and resyncs the
                        // clock, model and camera to it.
                        case PauseDialog.CloseType.Default:
                            if (_coroutine_EyeContact != null)
                            {
                                StartCoroutine(_coroutine_EyeContact);
                            }
                            if (m_parEyeContact != null)
                            {
                                m_parEyeContact.Play();
                            }
                            _StartMusic(StartState.MusicStart);
                            break;
                        // Retry rewinds everything to time zero: sound, clock, frame counter,
                        // rollover replay list, treasure box and score. Level 1 gets the tutorial
                        // tension gauge again. The eye-contact flags and mode are reset too.
                        case PauseDialog.CloseType.Retry:
                            Singleton<SoundManager>.instance.MusicStop_Ingame();
                            Singleton<SoundManager>.instance.FltMusicTime_Ingame = 0f;
                            _fltUpdateTime = 0f;
                            _intInterval = 0;
                            _blnRollover = false;
                            _lstRollover.Clear();
                            if (Singleton<TrackManager>.instance != null && Singleton<TrackManager>.instance.m_customTreasureBox != null)
                            {
                                Singleton<TrackManager>.instance.m_customTreasureBox.Reset();
                            }
                            _mngScore.Clear();
                            if (_mngScore.IntDifficulty == 1)
                            {
                                _mngScore.SetTutorialTensionGauge();
                            }
                            BlnEyeContactEntry = false;
                            _blnCheckEyeContactMode = false;
                            _enumMusicMode = Mode.Default;
                            // ChangeMode in Default mode restores the normal camera position,
                            // stage, lanes 0 to 4 and the default camera clip.
                            ChangeMode();
                            // ChangeMode in Default mode sets the tracks to the eye-contact start
                            // time, so this later call is what rewinds them to 0.
                            Singleton<TrackManager>.instance.SetTrackData(0f);
                            _StopAnimCamera();
                            // The default camera clip is sampled at time 0, so the camera sits in
                            // its starting pose during the new countdown.
                            foreach (AnimationState state in m_animCameraWork)
                            {
                                if (state.name.Equals(_strCameraWorkName_Default))
                                {
                                    m_animCameraWork.gameObject.SampleAnimation(state.clip, 0f);
                                }
                            }
                            // StartState.Effect skips the title display and runs the countdown
                            // again before the music starts.
                            _StartMusic(StartState.Effect);
                            break;
                        // End leaves for the menu through OnResultEnd without showing a result.
                        case PauseDialog.CloseType.End:
                            OnResultEnd();
                            break;
                    }
                }
                // Cleared after every close type. _MusicStart also clears it when music restarts.
                _blnOnPause = false;
            };
        }
    }

    /// <summary>
    /// ノーツの判定結果
    /// </summary>
    /// <param name="type"></param>
    /// <param name="obj"></param>
    public void SetTrackResult(TrackResultType type, TrackObject obj)
    {
        // Any result other than the default value plays a voice for a note whose Voice flag was
        // set. That flag is set only when the note's voice asset loaded in _RequestTrackVoice.
        if (type != default(TrackResultType) && obj.TrackData.Voice == true)
        {
            _PlayVoice(obj.TrackData.Id);
        }

        if (_enumMusicMode == Mode.EyeContact && type == default(TrackResultType) && _blnRollover == false)
        {
            // With int bounds Random.Range excludes the upper bound, so intRate is 0 to 8. A
            // rollover therefore starts with a 1-in-9 chance on each default-valued result in
            // eye-contact mode while no rollover runs.
            int intRate = UnityEngine.Random.Range(0, 9);
            if (intRate == 0 && _modelLoader != null)
            {
                _blnRollover = true;
                // The song time is stored in _lstRollover so that _OnFlashbackUpdate replays the
                // same rollover at the same point during Flashback.
                _lstRollover.Add(_fltUpdateTime);
                _StopAnimCamera();
                if (m_animCameraWork != null)
                {
                    m_animCameraWork.transform.localPosition = _vecEyeContactRollover;
                    m_animCameraWork.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
                }
                // The camera was moved to a fixed rollover pose and stopped. When the rollover
                // ends, the model and camera are restarted at the current clock.
                _modelLoader.PlayRollover(() =>
                {
                    _blnRollover = false;
                    _modelLoader.PlayAnim(_fltUpdateTime);
                    _PlayAnimCamera();
                });
            }
        }

        // Tutorial training notes never score. Only the real-play part, after _blnTutorialData is
        // cleared, reaches SetScore.
        if (_blnTutorialData == true)
        {
            return;
        }

        SetScore(type, obj);
    }

    /// <summary>
    /// スコア反映
    /// </summary>
    /// <param name="type"></param>
    /// <param name="obj"></param>
    public void SetScore(TrackResultType type, TrackObject obj)
    {
        // The result goes to ScoreManager with the eye-contact and tutorial flags. A tension gauge
        // at or below zero opens the failed dialog through _PlayingFailed, which ignores repeat
        // calls while a dialog is up. The combo milestone voice is checked after every scored
        // result.
        if (_mngScore != null)
        {
            _mngScore.SetResult(type, obj, _enumMusicMode == Mode.EyeContact, _blnTutorial);
            if (_mngScore.FltTensionGauge <= 0f)
            {
                _PlayingFailed();
            }
            _ComboVoice();
        }
    }

    /// <summary>
    /// 入力の通知
    /// </summary>
    private void onTouchListener(InputType type, int fingerId, GameObject hitObject, DirectionType direction)
    {
        // Input is forwarded only in Play and Tutorial. The listener itself is added once in
        // _LoadJson.
        if (_enumState != State.Play && _enumState != State.Tutorial)
        {
            return;
        }
        if (Singleton<TrackManager>.instance == null)
        {
            return;
        }

        // Lane buttons are named by number. A hit whose name does not parse as an integer, or no
        // hit at all, gives position -1. Example: a hit on the object named 3 gives 3, and a hit
        // on Start gives -1.
        int position = -1;
        if (hitObject != null && int.TryParse(hitObject.name, out position) == false)
        {
            position = -1;
        }

        // Every press, release and flick is stamped with _fltUpdateTime, the same clock given to
        // OnMusicUpdate, so note timing and input timing share one time base.
        switch (type)
        {
            case InputType.Press:
                Singleton<TrackManager>.instance.OnTrackPress(_fltUpdateTime, fingerId, position);
                break;
            case InputType.Release:
                Singleton<TrackManager>.instance.OnTrackRelease(_fltUpdateTime, fingerId, position);
                break;
            case InputType.Flick:
                Singleton<TrackManager>.instance.OnTrackFlick(_fltUpdateTime, fingerId, position, direction);
                break;
        }
    }

    #region Voice
    /// <summary>
    /// Plays the clip stored under index in _voiceList. The index is either a voice group value
    /// (combo, eye contact, full combo) or a note Id from _RequestTrackVoice, and both live in the
    /// one dictionary. A missing entry, an unloaded pointer or a non-AudioClip asset makes it a
    /// silent no-op. only=true routes to PlayVoiceOnlyOne.
    /// </summary>
    private void _PlayVoice(int index, bool only = false)
    {
        if (_voiceList.ContainsKey(index) == false)
        {
            return;
        }
        if (_voiceList[index].Ptr == null)
        {
            return;
        }
        AssetBundleResourceObject obj = _voiceList[index].Ptr;
        if (obj == null || obj.GetAssetBundle() == null)
        {
            return;
        }
        AudioClip clip = obj.GetAssetBundle().mainAsset as AudioClip;
        if (clip == null)
        {
            return;
        }
        if (only == true)
        {
            Singleton<SoundManager>.instance.PlayVoiceOnlyOne(clip);
        }
        else
        {
            Singleton<SoundManager>.instance.PlayVoice(clip);
        }
    }
    /// <summary>
    /// Fires only when the combo count equals a milestone exactly, so each voice plays on the hit
    /// that reaches it. A combo of 150 plays nothing, and reaching 100 plays the 100 voice once.
    /// </summary>
    private void _ComboVoice()
    {
        if (_mngScore == null)
        {
            return;
        }
        switch (_mngScore.IntCombCount)
        {
            case 50:
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveCombo50);
                break;
            case 100:
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveCombo100);
                break;
            case 200:
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveCombo200);
                break;
            case 300:
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveCombo300);
                break;
            case 400:
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveCombo400);
                break;
            case 500:
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveCombo500);
                break;
        }
    }
    #endregion

    /// <summary>
    /// メインの更新処理
    /// </summary>
    private void _OnUpdate()
    {
        switch (_enumState)
        {
            case State.Init:
                // Once loading ends, the tutorial builds its notes and dialog and then waits for
                // dialog events. Normal play goes straight to the title display through the start
                // sequence.
                if (_OnInitUpdate() == true)
                {
                    if (_blnTutorial == true)
                    {
                        _InitTutorial();
                        _enumState = State.Tutorial;
                    }
                    else
                    {
                        _StartMusic(StartState.MusicTitleView);
                    }
                }
                break;

            case State.Tutorial:
                _OnTutorialUpdate();
                break;

            case State.Start:
                // _MusicStart sets StartState.End inside its own call, so this returns true on the
                // following frame and Play begins one frame after the music starts.
                if (_OnStartUpdate() == true)
                {
                    _enumState = State.Play;
                }
                break;

            case State.Play:
                _OnPlayUpdate();
                break;

            case State.Flashback:
                _OnFlashbackUpdate();
                break;

            case State.Result:
                _OnGameResult();
                break;

            case State.End:
                // EndWait is set first so the fade and the scene load are requested only once. The
                // menu scene loads when the black fade-out completes.
                _enumState = State.EndWait;
                Singleton<SoundManager>.instance.FadeOut(1f, null, false);
                Singleton<MenuSceneFadeManager>.instance.FadeOutAllBlack(() =>
                {
                    Application.LoadLevel("MenuScene");
                });
                break;
        }
    }

    /// <summary>
    /// 初期化の更新処理
    /// </summary>
    /// <returns></returns>
    private bool _OnInitUpdate()
    {
        // Each call runs at most one step. Load cases start async work and move to their Wait
        // value, and a Wait value with no case returns false until a callback moves the chain on.
        switch (_enumInitState)
        {
            case InitState.LoadJson:
                _LoadJson();
                break;

            case InitState.LoadCameraWork:
                _LoadCameraWork();
                break;

            case InitState.LoadSound:
                _LoadSound();
                break;

            case InitState.LoadModel:
                _LoadModel();
                break;

            case InitState.LoadModelWait:
                _LoadModelWait();
                break;

            case InitState.LoadBGTex:
                _LoadBGTex();
                break;

            case InitState.LoadBarTex:
                _LoadBarTex();
                break;

            case InitState.LoadVoice:
                _LoadVoice();
                break;

            case InitState.LoadStage:
                _LoadStage();
                break;

            case InitState.End:
                return true;
        }
        return false;
    }

    /// <summary>
    /// 曲情報を読み込む
    /// </summary>
    private void _LoadJson()
    {
        // Checked again here because Init can also be reached from the debug connection path in
        // Start.
        if (DataManager.GetUserMusicStatusData() == null || DataManager.GetUserMusicStatusData().PlayingMusic == null || DataManager.GetUserStatusData() == null)
        {
            DebugLog.Error("DataManager.GetUserMusicStatusData が null です。");
            _OpenErrorDialog("UserDataがありません。");
            return;
        }

        // Moving to the Wait value before the request keeps later frames from requesting the JSON
        // a second time.
        _enumInitState = InitState.LoadJsonWait;

        // The ScoreManager is created once. Difficulty comes from the challenge level, and level 1
        // gets the tutorial tension gauge, the same rule Retry uses.
        if (_mngScore == null)
        {
            _mngScore = new ScoreManager();
        }
        UserMusicStatusData userMusicData = DataManager.GetUserMusicStatusData().PlayingMusic;
        _mngScore.IntDifficulty = userMusicData.ChallengeLevel;
        if (_mngScore.IntDifficulty == 1)
        {
            _mngScore.SetTutorialTensionGauge();
        }

        if (m_mngInput != null)
        {
            // The touch listener is added here once per scene. The handler ignores input until
            // Play or Tutorial.
            m_mngInput.m_listenerInput += onTouchListener;
        }

        // Values from before play are captured now and later passed to ResultMenu: rank exp, max
        // stamina and the weekly mission NoClass. _intShutterMax sets how many Flashback captures
        // are allowed.
        _fltBeforeExp = DataManager.GetUserStatusData().GetRankExp();
        _intBeforeStamina = DataManager.GetUserParameterData().MaxStamina;
        _intShutterMax = DataManager.GetUserStatusData().MaxTakePhoto;
        _intBeforeWMissionLevel = DataManager.GetUserWeekryMissionData().NoClass;

        // A NoCache request. The pointer is reset inside the callback once the text is parsed,
        // because only the parsed MusicData is kept after that.
        _resMusicData.Reset(Singleton<ResourceManager>.instance.CreateResourceObjectNoCache<AssetBundleResourceObject>(userMusicData.MasterMusic.MusicJsonAsset, (o) =>
        {
            AssetBundleResourceObject json = o as AssetBundleResourceObject;
            if (json != null && json.IsConstructed() == true)
            {
                TextAsset text = json.GetAssetBundle().mainAsset as TextAsset;
                if (text != null)
                {
                    _musicData = LitJson.JsonMapper.ToObject<MusicData>(text.text);
                    // The end time is moved 0.1 earlier. _CheckPlayEnd ends play once the clock
                    // reaches this value.
                    _musicData.FltMusicEndFrame -= 0.1f;
                    // Only a successful _InitTrackData moves on to the camera load; any failure
                    // opens the error dialog and ends the scene.
                    if (_InitTrackData() == true)
                    {
                        _enumInitState = InitState.LoadCameraWork;
                    }
                    else
                    {
                        DebugLog.Error("MusicDataが正常に取得できませんでした。");
                        _OpenErrorDialog("MusicDataが正常に取得できませんでした。");
                    }
                }
                else
                {
                    DebugLog.Error("MusicDataのJsonがTextAsset変換に失敗");
                    _OpenErrorDialog("データの読み込みに失敗しました。");
                }
                _resMusicData.Reset();
            }
            else
            {
                DebugLog.Error("Jsonファイルの内容の読み取りに失敗");
                _resMusicData.Reset();
                _OpenErrorDialog("データの読み込みに失敗しました。");
            }
        }));
    }

    /// <summary>
    /// 曲用データと判定処理の初期化
    /// </summary>
    /// <returns></returns>
    private bool _InitTrackData()
    {
        // Validates the chart and copies max score and combo into ScoreManager. Shifts the
        // eye-contact window by the user timing setting and sets up each note against the lane
        // layout. Then rolls the random item ball and the per-note voices.
        if (_musicData == null)
        {
            DebugLog.Error("MusicDataが正常に取得できませんでした。");
            return false;
        }
        if (_musicData.track.Length <= 0)
        {
            DebugLog.Error("Track情報が有りません。");
            return false;
        }
        if (m_gobjInputButton == null)
        {
            DebugLog.Error("入力対象のGameObjectが取得できませんでした。");
            return false;
        }
        DebugLog.Default("max_score=" + _musicData.max_score + " max_combo=" + _musicData.max_combo);
        _mngScore.IntMaxScore = _musicData.max_score;
        _mngScore.IntCombFull = _musicData.max_combo;

        // The lead-in offset given to every note. The eye-contact check, the tutorial training
        // clock and the continue-after-failure rewind also subtract it.
        _fltOffsetTime = (float)_musicData.music_frame_offset;

        bool isExist = false;
        // Only the eye-contact window is shifted by the device timing; the notes are not. Example:
        // a timing value of 0.05 moves a window of 60.0 to 80.0 to 59.95 to 79.95.
        int offset = PlayerPrefsWrapper.WrapPPrefs.GetInt<PlayerPrefsWrapper.EnumSetting>(PlayerPrefsWrapper.EnumSetting.TIMING, out isExist);
        if (isExist == true)
        {
            float timing = DeviceTimingParam.GetTiming(offset);
            _musicData.FltEyeContactStart -= timing;
            _musicData.FltEyeContactEnd -= timing;
        }

        // Missing children fall back to Vector3.zero. Seven lane nodes, 0 to 6, are read;
        // ChangeMode shows 0 to 4 in default mode and 5 to 6 in eye-contact mode.
        Transform tranStart = m_gobjInputButton.transform.FindChild("Start");
        Vector3 start = tranStart != null ? tranStart.localPosition : Vector3.zero;
        Vector3[] vecNode = new Vector3[7];
        Transform tran = null;
        for (int i = 0; i < 7; i++)
        {
            tran = m_gobjInputButton.transform.FindChild(i.ToString());
            vecNode[i] = tran != null ? tran.localPosition : Vector3.zero;
        }

        for (int i = 0; i < _musicData.track.Length; i++)
        {
            // Each note gets the offset, the start point and the lane positions. One failing note
            // fails the whole load.
            if (_musicData.track[i].Initialization(_fltOffsetTime, start, ref vecNode) == false)
            {
                DebugLog.Error("不正なデータ\nTime=" + _musicData.track[i].PressFrame);
                return false;
            }
        }

        // item_rate is a percent: Range(0, 100) gives 0 to 99, so a rate of 30 succeeds for 30 of
        // the 100 values. item_position holds 1-based note numbers, hence the -1. One entry is
        // picked at random to carry the item ball.
        if (_musicData.item_position != null && _musicData.item_position.Length > 0)
        {
            int intRate = UnityEngine.Random.Range(0, 100);
            if (intRate < _musicData.item_rate)
            {
                int intPosition = UnityEngine.Random.Range(0, _musicData.item_position.Length);
                _musicData.track[_musicData.item_position[intPosition] - 1].ItemBall = true;
                _blnEnableItemBox = true;
            }
        }

        if (_musicData.voice_position != null && _musicData.voice_position.Length > 0)
        {
            foreach (MusicVoice data in _musicData.voice_position)
            {
                // Each voice position rolls on its own against its rate. The voice is keyed by the
                // note's Id, while the data.id - 1 array index is the note whose Voice flag is set
                // once the asset loads.
                int intRate = UnityEngine.Random.Range(0, 100);
                if (intRate < data.rate)
                {
                    _RequestTrackVoice(data.voice_group, _musicData.track[data.id - 1].Id, data.id - 1);
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Here index is the note Id used as the dictionary key, and id is the array position in
    /// _musicData.track. An IdVoice of 0 or less skips the request.
    /// </summary>
    private void _RequestTrackVoice(int voice_group, int index, int id)
    {
        MasterVoiceData data = new MasterVoiceData((short)voice_group);
        if (data.IdVoice <= 0)
        {
            return;
        }

        // The entry is stored before the request starts so _UpdateLoadVoiceWait can see it. A
        // later roll that uses the same Id replaces the entry.
        _voiceList[index] = new TResourceAutoPtr<AssetBundleResourceObject>();
        _voiceList[index].Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(data.GetDataName, (o) =>
        {
            if (o.IsFailed() == false && o.IsConstructed() == true)
            {
                // The Voice flag is set only on success, so SetTrackResult never asks for a voice
                // that did not load.
                _musicData.track[id].Voice = true;
                DebugLog.Default("Voice Load End. id=" + id + " name=" + data.GetDataName);
            }
            else
            {
                DebugLog.Error("ボイスデータ読み込み失敗 name=" + data.GetDataName);
            }
        }));
    }

    /// <summary>
    /// カメラワークを読み込む
    /// </summary>
    private void _LoadCameraWork()
    {
        // The camera clips are added to this Animation, so without it the scene cannot continue
        // and the error dialog opens.
        if (m_animCameraWork == null)
        {
            DebugLog.Error("カメラワーク用のアニメーションオブジェクトがありません。");
            _OpenErrorDialog("読み込みに失敗しました。");
            return;
        }

        _enumInitState = InitState.LoadCameraWorkWait;
        _resCameraData.Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(DataManager.GetUserMusicStatusData().PlayingMusic.MasterMusic.CameraAssetBundle, (o) =>
        {
            AssetBundleResourceObject cameraData = o as AssetBundleResourceObject;
            if (cameraData != null && cameraData.IsConstructed() == true)
            {
                // Every AnimationClip in the bundle is sorted by name. A name ending in 01 is the
                // eye-contact clip. Any other clip becomes the default clip when modeling is on
                // outside the tutorial; in the tutorial it is only sampled to store a fixed pose.
                // With modeling off outside the tutorial only the eye-contact clip is added, so
                // the default name stays empty and _PlayAnimCamera does nothing in default mode.
                foreach (UnityEngine.Object obj in cameraData.GetAssetBundle().LoadAll())
                {
                    if (obj.GetType() != typeof(AnimationClip))
                    {
                        continue;
                    }

                    if (obj.name.EndsWith("01"))
                    {
                        _strCameraWorkName_EyeContact = obj.name;
                        m_animCameraWork.AddClip((AnimationClip)(object)obj, obj.name);
                    }
                    else if (_blnEnableModeling == true && _blnTutorial == false)
                    {
                        _strCameraWorkName_Default = obj.name;
                        m_animCameraWork.AddClip((AnimationClip)(object)obj, obj.name);

                        AnimationClip ac = obj as AnimationClip;
                        if (ac != null)
                        {
                            // Sampling at 0 puts the camera at the clip's first frame before play,
                            // so the title and countdown show the opening pose.
                            m_animCameraWork.gameObject.SampleAnimation(ac, 0f);
                        }
                    }
                    else if (_blnTutorial == true)
                    {
                        AnimationClip ac = obj as AnimationClip;
                        if (ac != null)
                        {
                            m_animCameraWork.gameObject.SampleAnimation(ac, 0f);
                            // This pose is restored in _OnPlayUpdate when eye-contact mode ends in
                            // the tutorial, which has no default clip to play.
                            _vecTutorialCameraPos = m_animCameraWork.transform.localPosition;
                            _vecTutorialEulerAngles = m_animCameraWork.transform.localEulerAngles; ;
                        }
                    }
                }
                // Play starts with the default clip. ChangeMode and FlashbackMode switch
                // _strCameraWorkName between the two names.
                _strCameraWorkName = _strCameraWorkName_Default;
                _enumInitState = InitState.LoadSound;
            }
            else
            {
                DebugLog.Error("カメラワークの読み取りに失敗");
                _resCameraData.Reset();
                _OpenErrorDialog("カメラワークの読み込みに失敗しました。");
            }
        }));
    }

    /// <summary>
    /// 音楽ファイル読み込み
    /// </summary>
    private void _LoadSound()
    {
        _enumInitState = InitState.LoadSoundWait;
        UserMusicStatusData userMusicData = DataManager.GetUserMusicStatusData().PlayingMusic;

        _resMusicBGM.Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(userMusicData.MasterMusic.MusicBgmAsset, (o) =>
        {
            AssetBundleResourceObject music = o as AssetBundleResourceObject;
            if (music != null && music.IsConstructed() == true)
            {
                AudioClip clip = music.GetAssetBundle().mainAsset as AudioClip;
                if (clip != null)
                {
                    if (Singleton<SoundManager>.instance != null)
                    {
                        // SoundManager is given the clip for in-game playback. The bundle pointer
                        // stays held in _resMusicBGM until OnDestroy.
                        Singleton<SoundManager>.instance.InitIngame_SetClip(clip);
                    }
                    _enumInitState = InitState.LoadModel;
                }
                else
                {
                    DebugLog.Error("音楽ファイルの内容の読み取りに失敗");
                    _OpenErrorDialog("音楽の読み込みに失敗しました。");
                }
            }
            else
            {
                DebugLog.Error("音楽ファイルの内容の読み取りに失敗");
                _resMusicBGM.Reset();
                _OpenErrorDialog("音楽の読み込みに失敗しました。");
            }
        }));
    }

    /// <summary>
    /// モデル読み込み
    /// </summary>
    private void _LoadModel()
    {
        // モデル読み込み処理
        if (_modelLoader == null)
        {
            _modelLoader = new ModelLoader();
            // The selected unit and the modeling flag are passed in. Construction finishes
            // asynchronously and is polled in _LoadModelWait.
            _modelLoader.Create(_musicData, DataManager.GetUserStatusData().SelectCid, _blnEnableModeling);
        }
        _enumInitState = InitState.LoadModelWait;
    }

    /// <summary>
    /// モデル読み込み完了待ち
    /// </summary>
    private void _LoadModelWait()
    {
        // A failed or missing loader ends the scene through the error dialog; an unfinished one is
        // checked again next frame.
        if (_modelLoader == null || _modelLoader.IsFailed() == true)
        {
            DebugLog.Error("モデルの構築に失敗");
            _OpenErrorDialog("モデルが正常に作成できませんでした。");
            return;
        }
        if (_modelLoader.IsConstructed() == false)
        {
            return;
        }

        // Once the model reports it is built, EarlyDelete runs and unused assets are unloaded
        // before the next load step.
        _modelLoader.EarlyDelete();

        Resources.UnloadUnusedAssets();

        _enumInitState = InitState.LoadBGTex;
    }

    /// <summary>
    /// 背景画像を読み込む
    /// </summary>
    private void _LoadBGTex()
    {
        _enumInitState = InitState.LoadBGTexWait;
        // A fixed asset name for the eye-contact dome, the same for every song.
        string domeAsset = "10/00/e_01";

        _resDomeData.Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(domeAsset, (o) =>
        {
            AssetBundleResourceObject dome = o as AssetBundleResourceObject;
            if (dome != null && dome.IsConstructed() == true)
            {
                _gobjEyeContactBG = UnityEngine.Object.Instantiate(dome.GetGameObject(), Vector3.zero, Quaternion.identity) as GameObject;
                _gobjEyeContactBG.transform.localPosition = Vector3.zero;
                _gobjEyeContactBG.transform.localScale = Vector3.one;
                // Each child's material gets the Unlit/Texture shader. The dome stays hidden until
                // ChangeMode or FlashbackMode shows it.
                foreach (Transform child in _gobjEyeContactBG.transform)
                {
                    if (child.renderer.material != null)
                    {
                        child.renderer.material.shader = Shader.Find("Unlit/Texture");
                    }
                }
                _gobjEyeContactBG.SetActive(false);
                _enumInitState = InitState.LoadBarTex;
            }
            else
            {
                DebugLog.Error("アイコンタクトモード時ドームの読み取りに失敗");
                _resDomeData.Reset();
                _OpenErrorDialog("アイコンタクトモード時ドームの読み込みに失敗しました。");
            }
        }));
    }
    /// <summary>
    /// バー画像を読み込む
    /// </summary>
    private void _LoadBarTex()
    {
        _enumInitState = InitState.LoadBarTexWait;
        _resBarTexData.Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(DataManager.GetUserMusicStatusData().PlayingMusic.MasterMusic.MusicBarAssetBundle, (o) =>
        {
            AssetBundleResourceObject data = o as AssetBundleResourceObject;
            if (data != null && data.IsConstructed() == true)
            {
                Texture2D tex = data.GetAssetBundle().mainAsset as Texture2D;
                if (tex != null)
                {
                    // Tiles the bar texture across a 1280-unit strip that starts at x = -640, with
                    // one spare tile so the strip stays filled while the tiles scroll left.
                    // Example: a 300-wide texture gives Ceil(4.27) = 5, so six tiles at -640,
                    // -340, -40, 260, 560 and 860.
                    float intCount = Mathf.Ceil(1280f / tex.width);
                    for (int i = 0; i < intCount + 1f; i++)
                    {
                        GameObject gobj = new GameObject("TexUpper_" + i);
                        gobj.transform.parent = m_gobjEyeContact.transform.FindChild("SprUpper");
                        gobj.layer = m_gobjEyeContact.transform.FindChild("SprUpper").gameObject.layer;
                        UITexture texture = gobj.AddComponent<UITexture>();
                        texture.mainTexture = tex;
                        texture.width = tex.width;
                        texture.height = tex.height;
                        texture.pivot = UIWidget.Pivot.Left;
                        texture.depth = 1;
                        gobj.transform.localPosition = new Vector3(tex.width * i - 640f, -17f, 0f);
                        gobj.transform.localScale = Vector3.one;
                        _lstTexUpper.Add(gobj.transform);
                    }
                    // A tile that moves left of _fltBarEnd, one width past -640, is moved to
                    // _vecBarResetPos, the x where the last tile began. With the 300 example the
                    // end is -940 and the reset x is 6 * 300 - 640 - 300 = 860, so the tile
                    // rejoins the right end.
                    _fltBarWidth = tex.width;
                    _fltBarEnd = -640f - _fltBarWidth;
                    float tmp = (intCount + 1f) * _fltBarWidth;
                    _vecBarResetPos.x = tmp - 640f - _fltBarWidth;
                    _vecBarResetPos.y = -17f;
                }
                // A bundle whose main asset is not a Texture2D skips tiling but still moves on, so
                // the bar then has no tiles.
                _enumInitState = InitState.LoadVoice;
            }
            else
            {
                DebugLog.Error("アイコンタクトモードバーの読み取りに失敗");
                _resBarTexData.Reset();
                _OpenErrorDialog("アイコンタクトモードバーの読み込みに失敗しました。");
            }
        }));
    }

    /// <summary>
    /// ボイスを読み込む
    /// </summary>
    private void _LoadVoice()
    {
        _enumInitState = InitState.LoadVoiceWait;
        int cid = DataManager.GetUserStatusData().SelectCid;
        // A cid of 0 falls back to 1, so the combo and full-combo voices still resolve.
        if (cid == 0)
        {
            cid = 1;
            DebugLog.Default("押しメン設定がされていないので、強制的に「1」のボイスに設定。");
        }
        _RequestVoice(ContentData.EnumVoiceGroup.LiveCombo50, cid);
        _RequestVoice(ContentData.EnumVoiceGroup.LiveCombo100, cid);
        _RequestVoice(ContentData.EnumVoiceGroup.LiveCombo200, cid);
        _RequestVoice(ContentData.EnumVoiceGroup.LiveCombo300, cid);
        _RequestVoice(ContentData.EnumVoiceGroup.LiveCombo400, cid);
        _RequestVoice(ContentData.EnumVoiceGroup.LiveCombo500, cid);
        // The eye-contact voice uses the character from GetLargeCharaIndex on the loaded model
        // instead of the selected cid, so voices have to load after the model.
        _RequestVoice(ContentData.EnumVoiceGroup.LiveEyecontact, _modelLoader.GetLargeCharaIndex());
        _RequestVoice(ContentData.EnumVoiceGroup.LiveFullCombo, cid);

        // The coroutine moves the chain to LoadStage; this step only starts the requests.
        StartCoroutine(_UpdateLoadVoiceWait());
    }
    /// <summary>
    /// The same pattern as _RequestTrackVoice, keyed by the voice group value so _PlayVoice and
    /// _ComboVoice can find the clip by group. A failure only logs, so a missing voice just stays
    /// silent.
    /// </summary>
    private void _RequestVoice(ContentData.EnumVoiceGroup voice_group, int cid)
    {
        MasterVoiceData data = new MasterVoiceData(voice_group, cid);
        if (data.IdVoice <= 0)
        {
            return;
        }

        _voiceList[(int)voice_group] = new TResourceAutoPtr<AssetBundleResourceObject>();
        _voiceList[(int)voice_group].Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(data.GetDataName, (o) =>
        {
            if (o.IsFailed() == false && o.IsConstructed() == true)
            {
                // なし
            }
            else
            {
                DebugLog.Error("ボイスデータ読み込み失敗 name=" + data.GetDataName);
            }
        }));
    }
    /// <summary>
    /// Walks the voice entries once and yields one frame at each entry still loading, then moves to
    /// LoadStage. Entries that failed or have no pointer add no wait.
    /// </summary>
    private IEnumerator _UpdateLoadVoiceWait()
    {
        foreach (TResourceAutoPtr<AssetBundleResourceObject> voice in _voiceList.Values)
        {
            if (voice.Ptr != null && voice.Ptr.IsFailed() == false && voice.Ptr.IsConstructed() == false)
            {
                yield return null;
            }
        }
        _enumInitState = InitState.LoadStage;
    }

    /// <summary>
    /// ステージ情報読み込み
    /// </summary>
    private void _LoadStage()
    {
        _enumInitState = InitState.LoadStageWait;
        if (m_gobjMainCamera != null)
        {
            // Bloom on the main camera, if present, is switched on before play.
            FastBloom bloom = m_gobjMainCamera.GetComponent<FastBloom>();
            if (bloom != null)
            {
                bloom.enabled = true;
            }
        }

        // The screen lock begins here. The tutorial LoadEnd fade callback, the end of the
        // countdown and OnResult end it.
        ScreenLock.Begin(gameObject);
        if (_blnEnableModeling == true)
        {
            _resStageData.Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>(DataManager.GetUserMusicStatusData().PlayingMusic.MasterMusic.StageAssetBundle, (o) =>
            {
                AssetBundleResourceObject stageData = o as AssetBundleResourceObject;
                if (stageData != null && stageData.IsConstructed() == true)
                {
                    GameObject obj = UnityEngine.Object.Instantiate(stageData.GetGameObject(), Vector3.zero, Quaternion.identity) as GameObject;
                    obj.transform.parent = m_gobjStage.transform;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    // The child named stage gets the Custom/Luminous shader. The stage is parented
                    // under m_gobjStage so _ChangeStage can show or hide it as a whole.
                    MeshRenderer stage = obj.transform.FindChild("stage").GetComponent<MeshRenderer>();
                    if (stage != null)
                    {
                        stage.material.shader = Shader.Find("Custom/Luminous");
                    }
                    _enumInitState = InitState.End;
                }
                else
                {
                    DebugLog.Error("ステージの読み取りに失敗");
                    _resStageData.Reset();
                    _OpenErrorDialog("ステージの読み込みに失敗しました。");
                }
            }));
        }
        else
        {
            // With modeling off no stage loads and Init ends at once. _ChangeStage shows
            // m_texModelingOff instead.
            _enumInitState = InitState.End;
        }

        // Track data is set to time 0 as soon as the request is made, before the stage callback
        // runs.
        Singleton<TrackManager>.instance.SetTrackData(0f);
    }

    /// <summary>
    /// ステージの表示を切り替える
    /// </summary>
    /// <param name="visible"></param>
    private void _ChangeStage(bool visible)
    {
        if (_blnEnableModeling == true)
        {
            if (m_gobjStage != null)
            {
                m_gobjStage.SetActive(visible);
            }
        }
        else
        {
            if (m_texModelingOff != null)
            {
                m_texModelingOff.gameObject.SetActive(visible);
            }
        }
    }

    #region Tutorial
    private void _OnTutorialUpdate()
    {
        _UpdateTutorial();
    }
    /// <summary>
    /// Disables pause, sets the tutorial gauge and hides the model. Builds six scripted notes and
    /// sets them up like the real chart, then creates the dialog whose state callback drives the
    /// rest of the tutorial.
    /// </summary>
    private void _InitTutorial()
    {
        if (m_customPause)
        {
            m_customPause.SetEnable(false);
        }

        if (_mngScore != null)
        {
            _mngScore.SetTutorialTensionGauge();
        }

        if (m_gobjInputButton == null)
        {
            DebugLog.Error("入力対象のGameObjectが取得できませんでした。");
            return;
        }

        if (_modelLoader != null)
        {
            _modelLoader.SetVisible(false, 0f);
        }

        _ChangeStage(true);

        Transform tranStart = m_gobjInputButton.transform.FindChild("Start");
        Vector3 start = tranStart != null ? tranStart.localPosition : Vector3.zero;
        Vector3[] vecNode = new Vector3[7];
        Transform tran = null;
        for (int i = 0; i < 7; i++)
        {
            tran = m_gobjInputButton.transform.FindChild(i.ToString());
            vecNode[i] = tran != null ? tran.localPosition : Vector3.zero;
        }

        {
            // Six notes at times 10 to 50 with types 1, 5, 5, 2, 4 and 3. Notes 2 and 3 share time
            // 20 on positions 0 and 4, notes 4 to 6 have a fixFrame later than pressFrame, and
            // notes 5 and 6 also carry a direction.
            _tutorialTrackData = new TrackData[6];

            // チュートリアルでの音楽再生時間にあわせたもの
            _tutorialTrackData[0] = new TrackData();
            _tutorialTrackData[0].id = 1;
            _tutorialTrackData[0].type = 1;
            _tutorialTrackData[0].pressFrame = 10;
            _tutorialTrackData[0].fixFrame = 10;
            _tutorialTrackData[0].position = 0;

            _tutorialTrackData[1] = new TrackData();
            _tutorialTrackData[1].id = 2;
            _tutorialTrackData[1].type = 5;
            _tutorialTrackData[1].pressFrame = 20;
            _tutorialTrackData[1].fixFrame = 20;
            _tutorialTrackData[1].position = 0;

            _tutorialTrackData[2] = new TrackData();
            _tutorialTrackData[2].id = 3;
            _tutorialTrackData[2].type = 5;
            _tutorialTrackData[2].pressFrame = 20;
            _tutorialTrackData[2].fixFrame = 20;
            _tutorialTrackData[2].position = 4;

            _tutorialTrackData[3] = new TrackData();
            _tutorialTrackData[3].id = 4;
            _tutorialTrackData[3].type = 2;
            _tutorialTrackData[3].pressFrame = 30;
            _tutorialTrackData[3].fixFrame = 31;
            _tutorialTrackData[3].position = 0;

            _tutorialTrackData[4] = new TrackData();
            _tutorialTrackData[4].id = 5;
            _tutorialTrackData[4].type = 4;
            _tutorialTrackData[4].pressFrame = 40;
            _tutorialTrackData[4].fixFrame = 40.2f;
            _tutorialTrackData[4].direction = 2;
            _tutorialTrackData[4].position = 0;

            _tutorialTrackData[5] = new TrackData();
            _tutorialTrackData[5].id = 6;
            _tutorialTrackData[5].type = 3;
            _tutorialTrackData[5].pressFrame = 50;
            _tutorialTrackData[5].fixFrame = 50.4f;
            _tutorialTrackData[5].direction = 0;
            _tutorialTrackData[5].position = 0;
        }

        for (int i = 0; i < _tutorialTrackData.Length; i++)
        {
            // The same Initialization as the music chart, using _fltOffsetTime read from that
            // chart. A failure leaves the tutorial without its dialog.
            if (_tutorialTrackData[i].Initialization(_fltOffsetTime, start, ref vecNode) == false)
            {
                DebugLog.Error("不正なデータ\nTime=" + _tutorialTrackData[i].PressFrame);
                return;
            }
        }

        // The dialog is parented under the input manager's parent when there is one.
        _customTutorial = TutorialDialog.CreateTutorialDialog(m_mngInput != null ? m_mngInput.transform.parent : null);
        if (_customTutorial != null)
        {
            _customTutorial.InitIngame((TutorialDialog.State state, float time) =>
            {
                switch (state)
                {
                    // LoadEnd hides the loading screen and fades in. Its callback releases the
                    // screen lock and moves the dialog to its next step.
                    case TutorialDialog.State.LoadEnd:
                        _stopSpriteAnimation();
                        if (m_gobjLoading != null)
                        {
                            m_gobjLoading.SetActive(false);
                        }
                        Singleton<MenuSceneFadeManager>.instance.FadeInAllBlack(() =>
                        {
                            ScreenLock.End(gameObject);
                            _customTutorial.OnTutorialMoveNext();
                        }, false);
                        break;

                    case TutorialDialog.State.Training:
                        // Training starts the clock half a second before time minus the offset and
                        // runs until time + 1.5, when _UpdateTutorial moves the dialog on.
                        // Example: time 20 with offset 1 starts the clock at 18.5 and stops at
                        // 21.5.
                        Singleton<TrackManager>.instance.SetTrackData(time - _fltOffsetTime - 0.5f);
                        _fltUpdateTime = time - _fltOffsetTime - 0.5f;
                        _fltTutorialPlayEnd = time + 1.5f;
                        _blnTutorialTraining = true;
                        break;

                    case TutorialDialog.State.Play:
                        // Play switches TrackData to the real chart, which also enables scoring,
                        // and then runs the normal title and countdown path.
                        _blnTutorialData = false;
                        Singleton<TrackManager>.instance.SetTrackData(0);
                        _StartMusic(StartState.MusicTitleView);
                        break;

                    case TutorialDialog.State.Result:
                        // Result goes to OnResult, which fades out and sets State.Result.
                        OnResult();
                        break;

                    case TutorialDialog.State.End:
                        // End clears the playing music and lets _OnUpdate fade out to the menu
                        // scene.
                        DataManager.GetUserMusicStatusData().PlayingMusic = null;
                        _enumState = State.End;
                        break;
                }
            });
        }
    }
    private void _UpdateTutorial()
    {
        // During training no music plays. The clock moves on by frame time and is fed to
        // TrackManager the same way as during play.
        if (_blnTutorialTraining == true)
        {
            _fltUpdateTime += Time.deltaTime;
            if (Singleton<TrackManager>.instance != null)
            {
                Singleton<TrackManager>.instance.OnMusicUpdate(_fltUpdateTime);
            }
            if (_fltTutorialPlayEnd <= _fltUpdateTime)
            {
                if (_customTutorial != null)
                {
                    _customTutorial.OnTutorialMoveNext();
                }
                _blnTutorialTraining = false;
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// スタート時
    /// </summary>
    /// <param name="state"></param>
    private void _StartMusic(StartState state = StartState.Effect)
    {
        // Setting the start step before State.Start lets callers enter the start sequence at the
        // title, at the countdown, or at the music start itself.
        _enumStartState = state;
        _enumState = State.Start;
    }

    #region StartState
    /// <summary>
    /// スタート演出
    /// </summary>
    /// <returns></returns>
    private bool _OnStartUpdate()
    {
        switch (_enumStartState)
        {
            case StartState.MusicTitleView:
                _VisibleMusicTitle();
                break;

            case StartState.Effect:
                _StartEffect();
                break;

            case StartState.EffectWait:
                _UpdateStartEffect();
                break;

            case StartState.MusicStart:
                _MusicStart();
                break;

            case StartState.End:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the model and stage with the animation stopped and the sound at time 0, turns off
    /// in-game music looping, and hides the loading screen. The title coroutine starts only after
    /// the fade-in from black.
    /// </summary>
    private void _VisibleMusicTitle()
    {
        ScreenLock.Begin(gameObject);
        _enumStartState = StartState.MusicTitleViewWait;
        if (_modelLoader != null)
        {
            _modelLoader.SetVisible(true, 0f);
            _modelLoader.StopAnim();
        }
        _ChangeStage(true);
        Singleton<SoundManager>.instance.FltMusicTime_Ingame = 0f;
        Singleton<SoundManager>.instance.BlnMusicLoop_Ingame = false;
        _stopSpriteAnimation();
        if (m_gobjLoading != null)
        {
            m_gobjLoading.SetActive(false);
        }
        
        Singleton<MenuSceneFadeManager>.instance.FadeInAllBlack(() =>
        {
            ScreenLock.Begin(gameObject);
            StartCoroutine(_UpdateMusicTitle());
        }, false);
    }

    /// <summary>
    /// Fades the title, the credits line and their background in, holds them 1 s, and fades them
    /// out at the same per-frame rate. Then it starts the countdown. A missing object skips
    /// straight to the countdown.
    /// </summary>
    private IEnumerator _UpdateMusicTitle()
    {
        if (m_gobjMusicTitle == null)
        {
            _StartMusic(StartState.Effect);
            yield break;
        }

        m_gobjMusicTitle.SetActive(true);

        UISprite spr = DialogUtil.GetSelectComponent<UISprite>(m_gobjMusicTitle, "SprTitleBG");
        LabelExtension lblTitle = DialogUtil.GetSelectComponent<LabelExtension>(m_gobjMusicTitle, "LblMusicTitle");
        LabelExtension lblSong = DialogUtil.GetSelectComponent<LabelExtension>(m_gobjMusicTitle, "LblSongwriting");

        if (spr == null || lblTitle == null || lblSong == null)
        {
            _StartMusic(StartState.Effect);
            yield break;
        }

        UserMusicStatusData userData = DataManager.GetUserMusicStatusData().PlayingMusic;
        lblTitle.text = userData.MasterMusic.Title;
        lblSong.text = string.Format("作詞：{0}\u3000\u3000作曲：{1}\u3000\u3000編曲：{2}", userData.MasterMusic.LyricWriter, userData.MasterMusic.Composer, userData.MasterMusic.Arrangement);

        float time = 0.5f;
        // alpha rises by this per-frame step until it passes 1, is clamped to 1, then falls by the
        // same step until it drops below 0.
        float rate = GameParam.GetRate(1f, time);

        float alpha = 0f;
        while (true)
        {
            alpha += rate;
            if (alpha > 1f)
            {
                alpha = 1f;
                spr.alpha = alpha;
                lblTitle.alpha = alpha;
                lblSong.alpha = alpha;
                break;
            }
            spr.alpha = alpha;
            lblTitle.alpha = alpha;
            lblSong.alpha = alpha;
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        while (true)
        {
            alpha -= rate;
            if (alpha < 0f)
            {
                alpha = 0f;
                spr.alpha = alpha;
                lblTitle.alpha = alpha;
                lblSong.alpha = alpha;
                break;
            }
            spr.alpha = alpha;
            lblTitle.alpha = alpha;
            lblSong.alpha = alpha;
            yield return null;
        }

        m_gobjMusicTitle.SetActive(false);

        // Calls _StartEffect directly, not through _StartMusic. The step is still
        // MusicTitleViewWait here, and _StartEffect moves it to EffectWait.
        _StartEffect();
    }

    /// <summary>
    /// Resets the sound to 0 at full volume, with the clock at 0 and the model stopped, then starts
    /// the countdown coroutine that later sets MusicStart.
    /// </summary>
    private void _StartEffect()
    {
        Singleton<SoundManager>.instance.FltMusicTime_Ingame = 0f;
        Singleton<SoundManager>.instance.FltMusicVolume_Ingame = 1f;
        _fltUpdateTime = 0f;
        if (_modelLoader != null)
        {
            _modelLoader.StopAnim();
        }
        _enumStartState = StartState.EffectWait;
        StartCoroutine(_UpdateCountDown());
    }
    /// <summary>
    /// Countdown tuning. The ring starts at scale 5 and shrinks by a rate built from 5 over 0.4 s.
    /// It is hidden once below 0.2, and GO grows at a rate built from 5 over 0.15 s.
    /// </summary>
    private const float _COUNT_DOWN_TIME = 0.4f;
    private const float _GO_TIME = 0.15f;
    private const float _FIRST_SCALE = 5f;
    private const float _RESET_SCALE = 0.2f;
    /// <summary>
    /// Plays 3, 2, 1 and GO in order, each waiting for its own sub-coroutine. Any missing object
    /// logs and jumps straight to MusicStart.
    /// </summary>
    private IEnumerator _UpdateCountDown()
    {
        if (m_gobjCountDown == null)
        {
            DebugLog.Error("カウントダウンオブジェクトがない");
            _enumStartState = StartState.MusicStart;
            yield break;
        }

        Transform animTran = m_gobjCountDown.transform.FindChild("AnimRoot");
        if (animTran == null)
        {
            DebugLog.Error("Transformがない");
            _enumStartState = StartState.MusicStart;
            yield break;
        }

        m_gobjCountDown.SetActive(true);

        Transform ringTran = m_gobjCountDown.transform.FindChild("SprCountdownRing");
        if (ringTran == null)
        {
            DebugLog.Error("[SprCountdownRing]がない");
            m_gobjCountDown.SetActive(false);
            _enumStartState = StartState.MusicStart;
            yield break;
        }

        UISprite sprite = DialogUtil.GetSelectComponent<UISprite>(animTran.gameObject, "Sprite");
        if (sprite == null)
        {
            DebugLog.Error("スプライトがない");
            m_gobjCountDown.SetActive(false);
            _enumStartState = StartState.MusicStart;
            yield break;
        }

        ScreenLock.Begin(gameObject);

        // Vector3 is a struct, so each call gets its own copy and every number starts its ring at
        // scale 5.
        float scaleMax = _FIRST_SCALE;

        float rate = GameParam.GetRate(scaleMax, _COUNT_DOWN_TIME);
        Vector3 scale = Vector3.one * scaleMax;
        sprite.transform.localScale = Vector3.one;

        // The digits use a 187 by 213 sprite and GO uses 438 by 220.
        sprite.width = 187;
        sprite.height = 213;
        sprite.spriteName = "countdown_3";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale, false));
        sprite.spriteName = "countdown_2";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale, false));
        sprite.spriteName = "countdown_1";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale, false));
        sprite.width = 438;
        sprite.height = 220;
        sprite.spriteName = "countdown_go";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale, true));

        m_gobjCountDown.SetActive(false);

        ScreenLock.End(gameObject);

        // Time and volume are reset right before MusicStart, so play begins at 0.
        Singleton<SoundManager>.instance.FltMusicTime_Ingame = 0f;
        Singleton<SoundManager>.instance.FltMusicVolume_Ingame = 1f;
        _enumStartState = StartState.MusicStart;
    }
    /// <summary>
    /// Each number restarts RotationAnim, waits 0.5 s, then shows the ring shrinking each frame.
    /// For a digit the ring hides below 0.2 and the method waits for RotationAnim to end. For GO
    /// the ring shrinks alongside, and once RotationAnim stops the sprite grows in x and y until x
    /// passes 5.
    /// </summary>
    private IEnumerator _UpdateCountDownNumberSprite(UISprite sprite, Transform animTran, Transform ringTran, float rate, Vector3 scale, bool go = false)
    {
        if (sprite == null || animTran == null || ringTran == null)
        {
            yield break;
        }

        animTran.animation["RotationAnim"].time = 0f;
        animTran.animation.Play("RotationAnim");
        yield return new WaitForSeconds(0.5f);
        ringTran.gameObject.SetActive(true);

        if (go == true)
        {
            Vector3 vec = Vector3.one;
            bool scaleEnd = false;
            float goRate = GameParam.GetRate(_FIRST_SCALE, _GO_TIME);
            while (true)
            {
                if (scaleEnd == false)
                {
                    scale.x -= rate;
                    scale.y -= rate;
                    scale.z -= rate;
                    if (scale.x < _RESET_SCALE)
                    {
                        scaleEnd = true;
                        ringTran.gameObject.SetActive(false);
                    }
                    else
                    {
                        ringTran.localScale = scale;
                    }
                }
                // While RotationAnim plays only the ring moves; the GO zoom begins after the
                // animation stops.
                if (animTran.animation.IsPlaying("RotationAnim") == true)
                {
                    yield return null;
                    continue;
                }
                if (vec.x > _FIRST_SCALE)
                {
                    break;
                }
                vec.x += goRate;
                vec.y += goRate;
                sprite.transform.localScale = vec;

                yield return null;
            }
        }
        else
        {
            while (true)
            {
                scale.x -= rate;
                scale.y -= rate;
                scale.z -= rate;
                if (scale.x < _RESET_SCALE)
                {
                    break;
                }
                ringTran.localScale = scale;

                yield return null;
            }
            ringTran.gameObject.SetActive(false);

            while (animTran.animation.IsPlaying("RotationAnim") == true)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Called every frame during EffectWait and does nothing; the countdown coroutine moves the
    /// state on.
    /// </summary>
    private void _UpdateStartEffect()
    {
    }

    /// <summary>
    /// Plays the music from its current position: 0 after the countdown, or the paused point on
    /// resume or continue. Resyncs the clock, model and camera to it, resets the frame counter and
    /// clears the pause flag.
    /// </summary>
    private void _MusicStart()
    {
        Singleton<SoundManager>.instance.MusicPlay_Ingame();
        _fltUpdateTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
        _intInterval = 0;
        _blnOnPause = false;
        if (_modelLoader != null)
        {
            _modelLoader.PlayAnim(_fltUpdateTime);
        }
        _PlayAnimCamera();
        _enumStartState = StartState.End;
    }
    #endregion

    #region MainState
    /// <summary>
    /// プレイ中の更新処理
    /// </summary>
    private void _OnPlayUpdate()
    {
        if (Singleton<SoundManager>.instance == null)
        {
            return;
        }

        // 曲再生時間の更新
		if (Singleton<SoundManager>.instance.BlnMusicPlaying_Ingame == true)
		{
			// When LiveTimingIsMusic is false, the clock is seeded from the sound once at start
			// and then moves on by frame time alone. _intInterval only counts frames in this
			// branch and no resync happens.
			if (DeviceTimingParam.LiveTimingIsMusic() == false)
			{
                if (_musicStart == false)
                {
                    _fltUpdateTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
                    _musicStart = true;
                }
                else
                {
                    _fltUpdateTime += Time.deltaTime;
                }

                realTime += Time.deltaTime;

                _intInterval++;
                if (_intInterval >= Application.targetFrameRate)
                {
                    _intInterval = 0;
                }
			}
			else
			{
				// The audio-driven branch follows the sound position and fills the frames where it
				// does not change.
				float musicTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
				// Audio time often repeats across frames. Adding frame time when it is unchanged
				// from the last frame's reading keeps the clock moving.
				if (_fltMusicTimeOld == musicTime)
				{
					_fltUpdateTime += Time.deltaTime;
				}
				else
				{
					_fltUpdateTime = musicTime;
				}
				_fltMusicTimeOld = musicTime;

                realTime += Time.deltaTime;

				_intInterval++;
				// Once per targetFrameRate frames the clock snaps back to the audio if they differ
				// by more than a frame. Example at 60 fps: after 60 frames, a clock of 10.05
				// against audio of 10.00 with deltaTime 0.016 differs by 0.05, so the clock
				// becomes 10.00.
				if (_intInterval >= Application.targetFrameRate)
				{
					if (Mathf.Abs(musicTime - _fltUpdateTime) > Time.deltaTime)
					{
						_fltUpdateTime = musicTime;
					}
					_intInterval = 0;
				}
				// Near the start, with audio under one frame, the clock follows the audio
				// directly, which also covers a rewind to 0.
				if (musicTime < Time.deltaTime)
				{
					_fltUpdateTime = musicTime;
				}

                // Time.timeScale follows the music pitch, so the frame-time additions match
                // sped-up or slowed playback.
                if (Singleton<SoundManager>.instance.FltMusicPitch_Ingame != Time.timeScale)
                {
                    Time.timeScale = Singleton<SoundManager>.instance.FltMusicPitch_Ingame;
                }
			}
		}
        else
        {
			// _musicStart is cleared below so the frame-time branch seeds again from the sound on
			// the next playing frame.
			_intInterval = 0;
			//暫定的に、再生していない時はシーク値をそのまま引っ張ってくるようにする。
			_fltUpdateTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
            _musicStart = false;
        }

        // Everything below runs only while music plays, so a paused game neither changes mode nor
        // ends play.
        if (Singleton<SoundManager>.instance.BlnMusicPlaying_Ingame == false)
        {
            return;
        }

        // アイコンタクトモード用の演出チェック
        if (_blnCheckEyeContactMode == false)
        {
            // The eye-contact decision is made once per run, 1 s before FltEyeContactStart minus
            // the offset. A full tension gauge at that moment sets BlnEyeContactEntry, otherwise
            // the song stays in default mode. Example: start 60 with offset 1 checks at 58. Retry
            // and the debug reset clear the check.
            if (_enumMusicMode == Mode.Default)
            {
                if (_musicData != null && _fltUpdateTime >= _musicData.FltEyeContactStart - _fltOffsetTime - 1f)
                {
					// ゲージが足りていたらアイコンタクトモード
					if (_mngScore.BlnTensionGaugeMax == true)
					{
						BlnEyeContactEntry = true;
					}
					_blnCheckEyeContactMode = true;
                }
            }
        }

        if (BlnEyeContactEntry == true)
        {
            #region アイコンタクトモードへ移行
            switch (_enumMusicMode)
            {
                case Mode.Default:
                {
                        // Entry is committed 0.5 s before the window. Example: a start of 60
                        // switches at 59.5. The eye-contact voice plays, the camera stops, the
                        // fade target is the model focus point, and ChangeMode is passed to
                        // StartFade as its callback.
                        float start = _musicData.FltEyeContactStart - 0.5f;
                        if (_fltUpdateTime >= start)
                        {
                            _enumMusicMode = Mode.EyeContact;
                            // アイコンタクトモードに移行する
                            if (_modeChanger != null)
                            {
                                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveEyecontact);
                                _StopAnimCamera();
                                _modeChanger.SetTarget(_modelLoader.GetFocusPos());
                                _modeChanger.StartFade(_musicData.FltEyeContactStart, 0.5f, ChangeMode);
                            }
                        }
                    }
                    break;
                case Mode.EyeContact:
                    {
                        // アイコンタクトモード終了時
                        if (_fltUpdateTime >= _musicData.FltEyeContactEnd)
                        {
                            // Mode.End is final and never leads back to EyeContact. ChangeMode
                            // handles End like Default but sets the tracks from the window end.
                            _enumMusicMode = Mode.End;
                            if (_modeChanger != null)
                            {
                                _StopAnimCamera();
                                // In the tutorial the saved pose from the sampled clip is
                                // restored, because there is no default camera clip to play.
                                if (_blnTutorial == true && m_animCameraWork != null)
                                {
                                    m_animCameraWork.transform.localPosition = _vecTutorialCameraPos;
                                    m_animCameraWork.transform.localEulerAngles = _vecTutorialEulerAngles;
                                }

                                _modeChanger.StartFade(0f, 0f, ChangeMode);
                            }
                        }
                    }
                    break;
            }
            #endregion
        }
        // After the mode handling, ModeChanger gets the clock. In eye-contact mode the gauge
        // drains linearly from 1 at the window start to 0 at its end (example: window 60 to 80
        // with clock 65 gives 0.75). TrackManager then updates the notes and the end check runs.
        if (_modeChanger != null)
        {
            _modeChanger.OnMusicUpdate(_fltUpdateTime);
        }

        // アイコンタクトモード中のゲージ更新処理
        if (_mngScore != null && _enumMusicMode == Mode.EyeContact)
        {
			// [0～1]
        	_mngScore.SetEyeContactGauge(1f - (_fltUpdateTime - _musicData.FltEyeContactStart) / (_musicData.FltEyeContactEnd - _musicData.FltEyeContactStart));
        }

        // 演奏中のノートの更新処理
        if (Singleton<TrackManager>.instance != null)
        {
           	Singleton<TrackManager>.instance.OnMusicUpdate(_fltUpdateTime);
        }

        _CheckPlayEnd();
    }

    /// <summary>
    /// Set on the first playing frame of the frame-time branch so the clock is seeded from the
    /// sound once, and cleared whenever the music is not playing.
    /// </summary>
    private bool _musicStart = false;
    private float realTime = 0;

    /// <summary>
    /// スコア計算終了
    /// </summary>
    private void _CheckPlayEnd()
    {
        // Skipped while the gauge is empty, since _PlayingFailed handles that case, and while any
        // dialog holds the pause flag.
        if (_mngScore != null && _mngScore.FltTensionGauge <= 0f)
        {
            return;
        }

        if (Singleton<SoundManager>.instance == null || _blnOnPause == true)
        {
            return;
        }

        // Play ends when the music stops on its own or the clock reaches FltMusicEndFrame, already
        // 0.1 earlier than the chart value.
        if (Singleton<SoundManager>.instance.BlnMusicPlaying_Ingame == true && _musicData.FltMusicEndFrame > _fltUpdateTime)
        {
            return;
        }

        Singleton<SoundManager>.instance.MusicStop_Ingame();
        Singleton<SoundManager>.instance.FltMusicTime_Ingame = 0f;
        if (_modelLoader != null)
        {
            _modelLoader.StopAnim();
        }
        _StopAnimCamera();
        // The tutorial goes back to its dialog flow; normal play waits in PlayWait while the clear
        // coroutine runs.
        if (_blnTutorial == true)
        {
            OnTutorialResultEnd();
        }
        else
        {
            _enumState = State.PlayWait;
        }

        // Without eye-contact entry the Flashback button on the clear screen is disabled and
        // greyed.
        if (BlnEyeContactEntry == false && m_gobjClearEffect != null)
        {
            CustomButton btn = DialogUtil.GetSelectComponent<CustomButton>(m_gobjClearEffect, "SprFlashback");
            if (btn != null)
            {
                btn.SetEnable(false);
                DialogUtil.SetColorSprite(btn.transform, Color.gray);
            }
        }

        StartCoroutine(_UpdateClearEffect());
    }
    /// <summary>
    /// プレイ終了演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator _UpdateClearEffect()
    {
        // A full combo means the highest combo reached the chart's max_combo.
        bool isConnectEnd = false;
        bool fullcombo = _mngScore != null ? _mngScore.IntCombCountMax >= _mngScore.IntCombFull : false;
        if (_blnTutorial == false)
        {
            #region Live_execAfter
            // Normal play only. Sends score 305 with the four result counts, max combo, rank
            // (Failed when _blnPlayingFailed is set), total score and the full-combo flag, along
            // with the support friend data and item flag. It then waits for the connection and for
            // any voice to finish before the clear effect.
            UserMusicStatusData userData = DataManager.GetUserMusicStatusData() != null ? DataManager.GetUserMusicStatusData().PlayingMusic : null;
            if (userData == null || userData.Support == null || DataManager.GetUserStatusData() == null || _mngScore == null)
            {
                _OpenErrorDialog("通信ができませんでした。\n通信環境の良いところで再度お試し下さい。");
                yield break;
            }
            if (_blnPlayingFailed == false && fullcombo == true)
            {
                _PlayVoice((int)ContentData.EnumVoiceGroup.LiveFullCombo, true);
            }
            Connect305UpdateScoreInfo.StartConnection(userData.Mid, userData.ChallengeLevel, DataManager.GetUserStatusData().SelectCid, (short)_mngScore.IntScoreResult[0], (short)_mngScore.IntScoreResult[1], (short)_mngScore.IntScoreResult[2], (short)_mngScore.IntScoreResult[3], (short)_mngScore.IntCombCountMax, _blnPlayingFailed == false ? (short)_mngScore.GetRank() : (short)LiveRank.Failed, _mngScore.IntTotalScore, fullcombo ? (short)1 : (short)0, userData.Support.UidFriend, userData.Support.IsFriend() ? (short)1 : (short)0, Singleton<TrackManager>.instance.BlnIsGetItem ? (short)1 : (short)0, () =>
            {
                ContentData.EnumUserFlag eventId = ContentData.GetFlagTypeForMusic(userData.Mid);
                int flag = DataManager.GetUserFlagData().GetNewValueForMusic(eventId, userData.ChallengeLevel);
                // The 318 flag update is sent only for a play that did not fail and has a new flag
                // value. Both branches end by sending the costume KPI event when there is a live
                // costume.
                if (_blnPlayingFailed == false && flag > 0)
                {
                    Connect318UpdateUserFlag.StartConnection((int)eventId, flag, () =>
                    {
                        isConnectEnd = true;
                        MasterCostumeData clothes = DataManager.GetUserItemData().GetLiveCostume();
                        if (clothes != null)
                        {
                            AppConstant.SendKpiEvent(AppConstant.GetItemEventID(clothes));
                        }
                    }, false);
                }
                else
                {
                    isConnectEnd = true;
                    MasterCostumeData clothes = DataManager.GetUserItemData().GetLiveCostume();
                    if (clothes != null)
                    {
                        AppConstant.SendKpiEvent(AppConstant.GetItemEventID(clothes));
                    }
                }
            }, false);
            while (isConnectEnd == false)
            {
                yield return null;
            }

            while (Singleton<SoundManager>.instance.BlnVoicePlaying == true)
            {
                yield return null;
            }
            #endregion
        }

        ScreenLock.Begin(gameObject);

        // Each missing piece of the clear effect skips straight to OnResult, so the scene always
        // reaches a result.
        if (m_gobjClearEffect == null)
        {
            OnResult();
            yield break;
        }
        Singleton<SoundManager>.instance.PlaySEOnlyOne(Resources.Load("SE/game_clear") as AudioClip);
        m_gobjClearEffect.SetActive(true);

        Transform clearTran = m_gobjClearEffect.transform.FindChild("ClearAnim");
        if (clearTran == null)
        {
            OnResult();
            yield break;
        }

        Transform sprTran = clearTran.FindChild("Sprite");
        if (sprTran == null)
        {
            OnResult();
            yield break;
        }

        UISprite sprite = sprTran.GetComponent<UISprite>();
        if (sprite == null)
        {
            OnResult();
            yield break;
        }

        // The default sprite is swapped for the full-combo text after a successful full combo.
        if (_blnPlayingFailed == false && fullcombo == true)
        {
            sprite.width = 1023;
            sprite.height = 186;
			sprite.spriteName = "txt_fullcombo";
		}

        clearTran.gameObject.SetActive(true);
        clearTran.gameObject.animation["RotationAnim"].time = 0f;
        clearTran.gameObject.animation.Play("RotationAnim");

        // On the normal path this coroutine does not call OnResult; the state stays PlayWait with
        // the clear screen showing.
        yield return new WaitForSeconds(1f);

        Transform obj = m_gobjClearEffect.transform.FindChild("SprKiraKira");
        if (obj != null)
        {
            obj.gameObject.SetActive(true);
            StartCoroutine(_UpdateKiraKira(obj.GetComponent<UISprite>()));
        }
    }

    /// <summary>
    /// Pulses alpha up to 1 and back down to 0.5 at the same per-frame step and never exits on its
    /// own.
    /// </summary>
    private IEnumerator _UpdateKiraKira(UISprite sprite)
    {
        if (sprite == null)
        {
            yield break;
        }
        float rate = GameParam.GetRate(1f, 1f);
        float alpha = 0f;
        bool change = true;
        while (true)
        {
            if (change == false)
            {
                alpha -= rate;
                if (alpha < 0.5f)
                {
                    alpha = 0.5f;
                    change = true;
                }
            }
            else
            {
                alpha += rate;
                if (alpha > 1f)
                {
                    alpha = 1f;
                    change = false;
                }
            }
            sprite.alpha = alpha;
            yield return null;
        }
    }

    /// <summary>
    /// もう一回
    /// </summary>
	private void _PlayingFailed()
	{
        // Shares _blnOnPause with the pause dialog, so only one of them is open at a time.
        if (_blnOnPause == true)
        {
            return;
        }

        _blnOnPause = true;

		Singleton<SoundManager>.instance.MusicPause_Ingame();
		if (_modelLoader != null)
		{
			_modelLoader.StopAnim();
		}
		_StopAnimCamera();

		FailedDialog dialog = DialogUtil.OpenDialog<FailedDialog>("Prefabs/Dialog/FailedDialog", false);

		if (dialog != null) 
		{
			bool isResult = false;
            // Left gives up: it marks the result path and closes. Right continues by spending one
            // crystal through connection 354 when the user holds at least one. Without one it
            // opens the crystal purchase dialog and keeps this dialog open.
            dialog.m_actButtonClick = (DialogBase d, GameObject o, DialogButtonPosition p) =>
            {
                switch (p)
                {
                    case DialogButtonPosition.Left:
                        {
                            isResult = true;
                            d.CloseDialog();
                        }
                        break;
                    case DialogButtonPosition.Right:
                        {
                            if (DataManager.GetUserStatusData().PossessionCrystalSum >= 1)
                            {
                                // クリスタルが一つ以上もっているなら
                                Connect354UpdateUseCristal.StartConnection(1, 0,
                                 () =>
                                 {
                                     // The dialog closes only if the 354 error check passes.
                                     if (ConnectErrorCheckUtility.Check354Error() == false)
                                     {
                                         return;
                                     }

                                     d.CloseDialog();
                                 }, false);
                            }
                            else
                            {
                                // クリスタルを一つも持っていなければ
                                d.GetCustomButton(p).SetSeType(CustomButton.SEType.None);
                                DialogUtil.OpenDialogCrystalBuy(dialog.SetLabel);
                            }
                        }
                        break;
                }
            };

			// On close, giving up marks the play as failed, sends score 305 with rank Failed and
			// item flag 0, then goes to the result. Continuing refills the gauge, rewinds the
			// sound by _fltOffsetTime, rebuilds the notes from there and restarts the music
			// directly. Example: failing at 45.0 with offset 1 resumes at 44.0.
			dialog.m_actCloseDialog = (DialogBase dlg, object val) =>
			{
				if (isResult == true)
				{
					_blnPlayingFailed = true;
                    UserMusicStatusData userData = DataManager.GetUserMusicStatusData() != null ? DataManager.GetUserMusicStatusData().PlayingMusic : null;
                    if (userData == null || userData.Support == null || DataManager.GetUserStatusData() == null || _mngScore == null)
					{
						_OpenErrorDialog("通信ができませんでした。\n通信環境の良いところで再度お試し下さい。");
					}
					else
					{
						ScreenLock.Begin(gameObject);
						Connect305UpdateScoreInfo.StartConnection(userData.Mid, userData.ChallengeLevel, DataManager.GetUserStatusData().SelectCid, (short)_mngScore.IntScoreResult[0], (short)_mngScore.IntScoreResult[1], (short)_mngScore.IntScoreResult[2], (short)_mngScore.IntScoreResult[3], (short)_mngScore.IntCombCountMax, (short)LiveRank.Failed, _mngScore.IntTotalScore, _mngScore.IntCombCountMax >= _mngScore.IntCombFull ? (short)1 : (short)0, userData.Support.UidFriend, userData.Support.IsFriend() ? (short)1 : (short)0, 0, () =>
						{
							ScreenLock.End(gameObject);
							OnResult();
						}, false);
					}
				}
				else
				{
					if (_mngScore != null)
					{
						_mngScore.ResetTensionGauge();
					}
					Singleton<SoundManager>.instance.FltMusicTime_Ingame -= _fltOffsetTime;
					_fltUpdateTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
					Singleton<TrackManager>.instance.SetTrackData(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
					_intInterval = 0;
					_StartMusic(StartState.MusicStart);
				}
			};
		}
	}
    #endregion

    #region FlashbackState
    /// <summary>
    /// フラッシュバック時の更新処理
    /// </summary>
    private void _OnFlashbackUpdate()
    {
        // While a skip or capture dialog holds the pause flag, playing music is paused again and
        // nothing else runs.
        if (_blnOnPause == true)
        {
            if (Singleton<SoundManager>.instance.BlnMusicPlaying == true)
            {
                Singleton<SoundManager>.instance.MusicPause_Ingame();
                if (_modelLoader != null)
                {
                    _modelLoader.StopAnim();
                }
                _StopAnimCamera();
            }
            return;
        }
        // Flashback follows the raw sound time, not _fltUpdateTime.
        float musicTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;

        if (_lstRollover.Count > 0)
        {
            // Each rollover stored during play replays once the song passes its time, and
            // RemoveAll drops it so it fires only once. The camera jumps to the fixed rollover
            // pose and restarts its clip when the rollover ends.
            _lstRollover.RemoveAll((float t) =>
            {
                if (t < musicTime)
                {
                    if (_modelLoader != null)
                    {
                        _blnRollover = true;
                        _StopAnimCamera();
                        if (m_animCameraWork != null)
                        {
                            m_animCameraWork.transform.localPosition = _vecEyeContactRollover;
                            m_animCameraWork.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
                        }
                        _modelLoader.PlayRollover(() =>
                        {
                            _modelLoader.PlayAnim(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
                            _blnRollover = false;
                            _PlayAnimCamera();
                        });
                    }
                    return true;
                }
                return false;
            });
        }

        // おそらく再生中のアニメ、もしくは画像がループしてしまい、アニメが止まっていたら
        if (_modelLoader != null && _blnRollover == false && _modelLoader.IsPlayingAnim(musicTime) == false)
        {
            _modelLoader.PlayAnim(musicTime);
            DebugLog.Default("アニメ再スタート：" + musicTime);
        }

        // 終了
        if (musicTime >= _musicData.FltEyeContactEnd || _blnFlashbackSkip == true)
        {
            // Ends at the window end or after a confirmed skip. The music fades over 3 s, then
            // everything stops, and the picture picker opens when at least one shot was taken;
            // otherwise it goes to the result.
            Singleton<SoundManager>.instance.FadeOut_Ingame(3f, () =>
            {
                Singleton<SoundManager>.instance.MusicStop_Ingame();
                if (_modelLoader != null)
                {
                    _modelLoader.StopAnim();
                }
                _StopAnimCamera();
                if (m_parEyeContact != null)
                {
                    m_parEyeContact.Pause();
                }
                // キャプチャ画面の選択画面を出す
                if (_intShutterCount > 0)
                {
                    PictureSelectDialog dialog = DialogUtil.OpenDialog<PictureSelectDialog>("Prefabs/Dialog/PictureSelectDialog", false);
                    if (dialog != null)
                    {
                        dialog.SetPicture(Singleton<FrameCaptureManager>.instance.ListTumbnail, _intShutterCount);
                        dialog.m_actCloseDialog = (DialogBase dlg, object type) =>
                        {
                            OnResult();
                        };
                    }
                }
                else
                {
                    OnResult();
                }
            });
            // FlashbackResult has no case in _OnUpdate, so this block runs once and the fade
            // callback leads on.
            _enumState = State.FlashbackResult;
        }
    }
    #endregion

    #region ResultState
    /// <summary>
    /// Runs for one frame. Disposes the model, hides the in-game and flashback roots, and fades in
    /// the result BGM. Builds the result prefab (tutorial or normal) once under the in-game root's
    /// parent, fills it from ScoreManager, and moves to ResultWait.
    /// </summary>
    private void _OnGameResult()
    {
        // モデルを破棄
        CommonLib.SafeDispose(ref _modelLoader);

        if (m_gobjRootIngame != null)
        {
            m_gobjRootIngame.SetActive(false);
        }
        if (m_gobjRootFlashback != null)
        {
            m_gobjRootFlashback.SetActive(false);
        }

        // リザルトのBGM
        _resResultBGMData.Reset(Singleton<ResourceManager>.instance.CreateResourceObject<AssetBundleResourceObject>("11/00/03/ac_001", (o) =>
        {
            AssetBundleResourceObject music = o as AssetBundleResourceObject;
            if (music != null && music.IsConstructed() == true)
            {
                AudioClip clip = music.GetAssetBundle().mainAsset as AudioClip;
                Singleton<SoundManager>.instance.SetClipBGM(null, false);
                Singleton<SoundManager>.instance.ChangeToFade(clip);
            }
        }));

        // リザルト画面表示
        if (_blnTutorial == true)
        {
            if (_gobjRootResult == null)
            {
                _gobjRootResult = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/InGame/RootTutorialResult")) as GameObject;
                _gobjRootResult.transform.parent = m_gobjRootIngame != null ? m_gobjRootIngame.transform.parent : null;
                _gobjRootResult.transform.localScale = Vector3.one;
                _gobjRootResult.transform.localPosition = Vector3.zero;
            }

            if (_gobjRootResult != null)
            {
                _gobjRootResult.SetActive(true);
                TutorialResultMenu resultMenu = _gobjRootResult.GetComponent<TutorialResultMenu>();
                if (resultMenu != null)
                {
                    // IntScoreResult is passed in reverse, from index 3 down to 0, in both result
                    // menus.
                    resultMenu.SetData(_blnPlayingFailed, _blnEnableItemBox, Singleton<TrackManager>.instance.BlnIsGetItem, _mngScore.IntTotalScore, _mngScore.IntCombCountMax, _mngScore.IntScoreResult[3], _mngScore.IntScoreResult[2], _mngScore.IntScoreResult[1], _mngScore.IntScoreResult[0], _mngScore.IntCombCountMax >= _mngScore.IntCombFull, _mngScore.GetRank());
                }
            }
        }
        else
        {
            #region KPIイベント
            UserMusicStatusData userData = DataManager.GetUserMusicStatusData() != null ? DataManager.GetUserMusicStatusData().PlayingMusic : null;
            if (userData != null)
            {
                // Normal play also sends a KPI event for the music and level.
                AppConstant.SendKpiEvent(AppConstant.GetMusicEventID(userData.Mid, userData.ChallengeLevel));
            }
            else
            {
                DebugLog.Error("UserDataが無い為、KPIイベント送信ができませんでした。");
            }
            #endregion

            if (_gobjRootResult == null)
            {
                _gobjRootResult = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/InGame/RootResult")) as GameObject;
                _gobjRootResult.transform.parent = m_gobjRootIngame != null ? m_gobjRootIngame.transform.parent : null;
                _gobjRootResult.transform.localScale = Vector3.one;
                _gobjRootResult.transform.localPosition = Vector3.zero;
            }

            if (_gobjRootResult != null)
            {
                _gobjRootResult.SetActive(true);
                ResultMenu resultMenu = _gobjRootResult.GetComponent<ResultMenu>();
                if (resultMenu != null)
                {
                    resultMenu.SetData(_blnPlayingFailed, _blnEnableItemBox, Singleton<TrackManager>.instance.BlnIsGetItem, _mngScore.IntTotalScore, _mngScore.IntCombCountMax, _mngScore.IntScoreResult[3], _mngScore.IntScoreResult[2], _mngScore.IntScoreResult[1], _mngScore.IntScoreResult[0]
                        , _fltBeforeExp, _intBeforeStamina, _mngScore.IntCombCountMax >= _mngScore.IntCombFull, _mngScore.GetRank(), _intShutterMax, _intBeforeWMissionLevel);
                }
            }
        }

        _enumState = State.ResultWait;
    }

    /// <summary>
    /// Snapshots taken in _LoadJson before play and passed to ResultMenu along with the final
    /// score.
    /// </summary>
    private float _fltBeforeExp = 0f;
    private int _intBeforeStamina = 0;
    private int _intBeforeWMissionLevel = 0;

    #endregion

	#region スプライトアニメーション
	/// <summary>
	/// キャラをスプライトアニメーションさせる処理
	/// </summary>
	private void _startSpriteAnimation()
	{
        // Shuffles the six animation ids with a Fisher–Yates pass, so each loading character gets
        // a random one. Because 2 and 4 appear twice, any slot is twice as likely to get them as 1
        // or 3.
        int[] arrAnim = new int[] { 1, 2, 2, 3, 4, 4 };

        System.Random rng = new System.Random();

        int n = arrAnim.Length;

        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            int value = arrAnim[k];
            arrAnim[k] = arrAnim[n];
            arrAnim[n] = value;
        }

		// Characters 1 to MAIN_CHARACTOR_NUM use arrAnim[i - 1]. The sprite prefix is the
		// two-digit number, for example 3 gives 03_.
		for (int i = 1; i < ContentData.MAIN_CHARACTOR_NUM + 1; ++i)
		{
			CustomSpriteAnimation customSpriteAnimation = DialogUtil.GetSelectComponent<CustomSpriteAnimation>(m_gobjLoading, "SprCharactorAnim" + i);
			if (customSpriteAnimation != null)
			{
				customSpriteAnimation.StartAnimation(arrAnim[i - 1], 4, i.ToString("00") + "_");
			}
		}
	}

	/// <summary>
	/// キャラをスプライトアニメーションを停める処理
	/// </summary>
	private void _stopSpriteAnimation()
	{
		// Stops the same character sprites that _startSpriteAnimation started, found by the same
		// names.
		for (int i = 1; i < ContentData.MAIN_CHARACTOR_NUM + 1; ++i)
		{
			CustomSpriteAnimation customSpriteAnimation = DialogUtil.GetSelectComponent<CustomSpriteAnimation>(m_gobjLoading, "SprCharactorAnim" + i);
			if (customSpriteAnimation != null)
			{
				customSpriteAnimation.StopAnimation();
			}
		}
	}
	#endregion

    /// <summary>
    /// リザルトへ
    /// </summary>
    public void OnResult()
    {
        // Ends the screen lock and fades to black. State.Result is set in the fade callback, so
        // _OnGameResult builds the result screen behind the black screen.
        ScreenLock.End(gameObject);
        Singleton<MenuSceneFadeManager>.Instance.FadeOutAllBlack(() =>
        {
            _enumState = State.Result;
        });
    }
    /// <summary>
    /// リザルト終了処理
    /// </summary>
    public void OnResultEnd()
    {
        // Frees the model early, and _OnUpdate then fades out and loads the menu scene.
        CommonLib.SafeDispose(ref _modelLoader);
        _enumState = State.End;
    }
    /// <summary>
    /// チュートリアルの演奏終了処理
    /// </summary>
    public void OnTutorialResultEnd()
    {
        // Goes back to the Tutorial state, disposes the model and moves the dialog to its next
        // step.
        CommonLib.SafeDispose(ref _modelLoader);
        _enumState = State.Tutorial;
        if (_customTutorial != null)
        {
            _customTutorial.OnTutorialMoveNext();
        }
    }

    #region フラッシュバック中の処理
    /// <summary>
    /// フラッシュバック開始処理
    /// </summary>
    public void FlashbackMode()
    {
        // Only offered after eye-contact mode was entered during play. Switches to the eye-contact
        // view, then replays the song from 1 s before the window at volume 0.11 with a 2 s fade-in
        // and the eye-contact camera clip, and enters Flashback.
        if (BlnEyeContactEntry == false)
        {
            return;
        }

        ScreenLock.End(gameObject);

        if (m_gobjMainCamera != null)
        {
            m_gobjMainCamera.transform.localPosition = _vecCameraEyeContact;
        }
        _ChangeStage(false);
        if (m_gobjRootIngame != null)
        {
            m_gobjRootIngame.SetActive(false);
        }
        if (m_gobjRootFlashback != null)
        {
            m_gobjRootFlashback.SetActive(true);
        }
        if (_gobjEyeContactBG != null)
        {
            _gobjEyeContactBG.SetActive(true);
        }
        if (m_parEyeContact != null)
        {
            m_parEyeContact.gameObject.SetActive(true);
        }

        if (_lblShutterNum != null)
        {
            _lblShutterNum.text = _intShutterMax.ToString();
        }

        // Example: a window start of 60 replays from 59. The model is switched with ChangeMode at
        // that same time.
        Singleton<SoundManager>.instance.FltMusicTime_Ingame = _musicData.FltEyeContactStart - 1f;
        _fltUpdateTime = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
        Singleton<SoundManager>.instance.FltMusicVolume_Ingame = 0.11f;
        Singleton<SoundManager>.instance.MusicPlay_Ingame();

        if (_modelLoader != null)
        {
            _modelLoader.ChangeMode(true, _fltUpdateTime);
        }

        _strCameraWorkName = _strCameraWorkName_EyeContact;
        _PlayAnimCamera();

        Singleton<SoundManager>.instance.FadeIn_Ingame(2.0f);

        _enumState = State.Flashback;
    }

    /// <summary>
    /// フラッシュバックスキップ用ボタン
    /// </summary>
    public void OnFlashbackSkip()
    {
        // Pauses everything and asks for confirmation. Right sets _blnFlashbackSkip, which
        // _OnFlashbackUpdate acts on once the close handler clears _blnOnPause. Any other close
        // resumes music, model, camera and particles from the sound time.
        if (_blnOnPause == true)
        {
            return;
        }

        _blnOnPause = true;

        if (_enumState != State.Flashback || _blnFlashbackSkip == true)
        {
            return;
        }

        Singleton<SoundManager>.instance.MusicPause_Ingame();
        if (_modelLoader != null)
        {
            _modelLoader.StopAnim();
        }
        _StopAnimCamera();
        if (m_parEyeContact != null)
        {
            m_parEyeContact.Pause();
        }

        _blnFlashbackSkip = false;
        DialogUtil.OpenDefaultDialogDoubleButton(
            "SkipConfDialog", 
            "スキップ", 
            "フラッシュバックをスキップしますか？", 
            300, 
            string.Empty, 
            string.Empty, 
            (DialogBase d, GameObject o, DialogButtonPosition p) =>
                {
                    if (p == DialogButtonPosition.Right)
                    {
                        _blnFlashbackSkip = true;
                    }
                    d.CloseDialog();
                },
                 (DialogBase dlg, object val) =>
                {
                    if (_blnFlashbackSkip == false)
                    {
                        Singleton<SoundManager>.instance.MusicPlay_Ingame();
                        if (_modelLoader != null)
                        {
                            _modelLoader.PlayAnim(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
                        }
                        _PlayAnimCamera();
                        if (m_parEyeContact != null)
                        {
                            m_parEyeContact.Play();
                        }
                    }
                    _blnOnPause = false;
                });
    }

    /// <summary>
    /// シャッターボタン
    /// </summary>
    public void OnShutter()
    {
        // A capture is allowed only in Flashback, below _intShutterMax, with no capture already
        // running and a FrameCaptureManager present.
        if (_enumState != State.Flashback)
        {
            return;
        }

        if (_intShutterCount >= _intShutterMax)
        {
            return;
        }
        if (_blnOnShutter == true)
        {
            return;
        }

        if (Singleton<FrameCaptureManager>.instance == null)
        {
            DebugLog.Error("FrameCaptureManagerが作成されていません。");
            return;
        }

        // Music, model, camera and particles pause and the flashback UI root hides before Shutter
        // is called; the callback shows the root again.
        Singleton<SoundManager>.instance.MusicPause_Ingame();
        if (_modelLoader != null)
        {
            _modelLoader.StopAnim();
        }
        _StopAnimCamera();
        if (m_parEyeContact != null)
        {
            m_parEyeContact.Pause();
        }

        if (m_gobjRootFlashback != null)
        {
            m_gobjRootFlashback.SetActive(false);
        }

        _blnOnShutter = true;
        // Shutter gets the current count as the slot, and its callback gets true when the capture
        // failed. On success the count rises and the label shows the shots left; with a max of 3,
        // one shot shows 2. Music, model or rollover, camera and particles resume in the StartFade
        // completion callback.
        Singleton<FrameCaptureManager>.instance.Shutter(_intShutterCount, (bool b) =>
        {
            if (b == true)
            {
                DebugLog.Error("画面キャプチャ失敗");
                DialogUtil.OpenDefaultDialogError("エラー", "キャプチャに失敗しました。", () =>
                {
                    if (m_gobjRootFlashback != null)
                    {
                        m_gobjRootFlashback.SetActive(true);
                    }

                    Singleton<SoundManager>.instance.MusicPlay_Ingame();
                    if (_modelLoader != null)
                    {
                        if (_blnRollover == true)
                        {
                            _modelLoader.RePlayRollover();
                        }
                        else
                        {
                            _modelLoader.PlayAnim(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
                            _PlayAnimCamera();
                        }
                    }
                    if (m_parEyeContact != null)
                    {
                        m_parEyeContact.Play();
                    }
                    _blnOnShutter = false;
                });
            }
            else
            {
                _intShutterCount++;
                if (_lblShutterNum != null)
                {
                    _lblShutterNum.text = (_intShutterMax - _intShutterCount).ToString();
                }
            }
            if (m_gobjRootFlashback != null)
            {
                m_gobjRootFlashback.SetActive(true);
            }

            Singleton<SoundManager>.instance.PlaySEOnlyOne(Resources.Load<AudioClip>("SE/shutter"));

            _modeChanger.StartFade(0f, 0f, null, () =>
            {
                Singleton<SoundManager>.instance.MusicPlay_Ingame();
                if (_modelLoader != null)
                {
                    if (_blnRollover == true)
                    {
                        _modelLoader.RePlayRollover();
                    }
                    else
                    {
                        _modelLoader.PlayAnim(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
                        _PlayAnimCamera();
                    }
                }
                if (m_parEyeContact != null)
                {
                    m_parEyeContact.Play();
                }

                _blnOnShutter = false;
            });
        });
    }
    #endregion

    #region アイコンタクトモード中の処理
    /// <summary>
    /// アイコンタクトモードの演出開始。
    /// </summary>
    public void ChangeMode()
    {
        // Applies the visuals and data for the current mode. Default and End restore the camera
        // position, stage, default clip and lanes 0 to 4, and set tracks from the window start
        // (Default) or end (End). EyeContact shows the eye-contact objects, starts the bar scroll,
        // plays the eye-contact clip and enables lanes 5 and 6.
        switch (_enumMusicMode)
        {
            case Mode.Default:
            case Mode.End:
                {
                    if (m_gobjMainCamera != null)
                    {
                        m_gobjMainCamera.transform.localPosition = _vecCameraDefault;
                    }
                    _ChangeStage(true);
                    if (m_gobjEyeContact != null)
                    {
                        m_gobjEyeContact.SetActive(false);
                        // The coroutine is stopped only when m_gobjEyeContact exists, matching the
                        // one place it is started.
                        if (_coroutine_EyeContact != null)
                        {
                            StopCoroutine(_coroutine_EyeContact);
                        }
                    }
                    if (_gobjEyeContactBG != null)
                    {
                        _gobjEyeContactBG.SetActive(false);
                    }
                    if (m_parEyeContact != null)
                    {
                        m_parEyeContact.gameObject.SetActive(false);
                    }

                    if (_modelLoader != null)
                    {
                        _modelLoader.ChangeMode(false, _fltUpdateTime);
                    }

                    _strCameraWorkName = _strCameraWorkName_Default;
                    _PlayAnimCamera();
                    Singleton<TrackManager>.instance.SetTrackData(_enumMusicMode == Mode.Default ? _musicData.FltEyeContactStart : _musicData.FltEyeContactEnd);

                    if (m_gobjInputButton != null)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            Transform tran = m_gobjInputButton.transform.FindChild(i.ToString());
                            if (tran != null)
                            {
                                if (i < 5)
                                {
                                    tran.gameObject.SetActive(true);
                                }
                                else
                                {
                                    tran.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
                break;
            case Mode.EyeContact:
                {
                    if (m_gobjMainCamera != null)
                    {
                        m_gobjMainCamera.transform.localPosition = _vecCameraEyeContact;
                    }
                    _ChangeStage(false);
                    if (m_gobjEyeContact != null)
                    {
                        m_gobjEyeContact.SetActive(true);
                        // A new IEnumerator is stored so the pause handlers can stop this same one
                        // and later resume it.
                        _coroutine_EyeContact = _UpdateEyeContactMode();
                        StartCoroutine(_coroutine_EyeContact);
                    }
                    if (_gobjEyeContactBG != null)
                    {
                        _gobjEyeContactBG.SetActive(true);
                    }
                    if (m_parEyeContact != null)
                    {
                        m_parEyeContact.gameObject.SetActive(true);
                    }

                    if (_modelLoader != null)
                    {
                        _modelLoader.ChangeMode(true, _fltUpdateTime);
                    }

                    _strCameraWorkName = _strCameraWorkName_EyeContact;
                    _PlayAnimCamera();
                    Singleton<TrackManager>.instance.SetTrackData(_musicData.FltEyeContactStart);

                    if (m_gobjInputButton != null)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            Transform tran = m_gobjInputButton.transform.FindChild(i.ToString());
                            if (tran != null)
                            {
                                if (i < 5)
                                {
                                    tran.gameObject.SetActive(false);
                                }
                                else
                                {
                                    tran.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }
                break;
        }

        // ScoreManager is told the mode after every change.
        if (_mngScore != null)
        {
            _mngScore.ChangeMode(_enumMusicMode == Mode.EyeContact);
        }

        // If a dialog holds the pause flag when the fade finishes, the music, model, camera and
        // particles just restarted are paused again.
        if (_blnOnPause)
        {
            Singleton<SoundManager>.instance.MusicPause_Ingame();
            if (_modelLoader != null)
            {
                _modelLoader.StopAnim();
            }
            _StopAnimCamera();
            if (m_parEyeContact != null)
            {
                m_parEyeContact.Pause();
            }
        }
    }

    /// <summary>
    /// Moves the bar tiles left by a per-frame step built from the tile width and wraps each one
    /// past _fltBarEnd to _vecBarResetPos. Also scrolls the under texture's UV x, wrapping it to 0
    /// below -100. It loops until ChangeMode or a pause handler stops it.
    /// </summary>
    private IEnumerator _UpdateEyeContactMode()
    {
        if (_enumMusicMode != Mode.EyeContact)
        {
            yield break;
        }
        UITexture underTex = DialogUtil.GetSelectComponent<UITexture>(m_gobjEyeContact, "SprUnder/TexUnder");
        if (underTex == null)
        {
            yield break;
        }

        float upperRate = GameParam.GetRate(_fltBarWidth, 2f);
        Vector3 vecMove = new Vector3(-upperRate, 0f, 0f);

        float underRate = GameParam.GetRate(1f, 2f);
        Rect underRect = underTex.uvRect;

        while (true)
        {
            underRect.x -= underRate;
            if (underRect.x < -100)
            {
                underRect.x = 0f;
            }
            underTex.uvRect = underRect;

            foreach (Transform t in _lstTexUpper)
            {
                t.localPosition = t.localPosition + vecMove;
                if (t.localPosition.x < _fltBarEnd)
                {
                    t.localPosition = _vecBarResetPos;
                }
            }
            yield return null;
        }
    }
    #endregion

    #region カメラ・モーション
    /// <summary>
    /// カメラアニメーションを設定する
    /// </summary>
    private void _PlayAnimCamera()
    {
        // Starts the current clip at the sound time, so the camera stays aligned with the music
        // after any pause, seek or mode switch. An empty name does nothing.
        if (m_animCameraWork != null && string.IsNullOrEmpty(_strCameraWorkName) == false)
        {
            m_animCameraWork[_strCameraWorkName].time = Singleton<SoundManager>.instance.FltMusicTime_Ingame;
            m_animCameraWork.Play(_strCameraWorkName);
        }
    }
    /// <summary>
    /// カメラアニメーションを一時停止する
    /// </summary>
    private void _StopAnimCamera()
    {
        if (m_animCameraWork != null)
        {
            m_animCameraWork.Stop();
        }
    }
    #endregion

    private void _OpenErrorDialog(string msg)
    {
        // Parks the state at ResultWait, which halts every per-frame step. Reports the live error
        // through connection 381 when music data is known, then shows the message; closing it goes
        // to OnResultEnd and the menu.
        _enumState = State.ResultWait;
        UserMusicStatusData userData = DataManager.GetUserMusicStatusData() != null ? DataManager.GetUserMusicStatusData().PlayingMusic : null;
        if (userData != null)
        {
            Connect381UpdateLiveError.StartConnection(userData.Mid, userData.ChallengeLevel, () =>
            {
                DialogUtil.OpenDefaultDialogError("エラー", msg, () =>
                {
                    OnResultEnd();
                });
            });
        }
        else
        {
            DialogUtil.OpenDefaultDialogError("エラー", msg, () =>
            {
                OnResultEnd();
            });
        }
    }

    #region デバッグ用
    /// <summary>
    /// オートプレイ
    /// </summary>
    public bool BlnDebugAutoPlay
    {
        // Always false unless debug functions are built in, whatever the toggle holds.
        get
        {
            if (BuildInfo.IsEnableDebugFunction == false)
            {
                return false;
            }
            return _blnAutoPlay;
        }
    }
	/// <summary>
	/// オートプレイ
	/// </summary>
	private bool _blnAutoPlay = false;
    /// <summary>
    /// 判定数表示の切替
    /// </summary>
    private bool _blnOnoff = false;
    /// <summary>
    /// 判定数表示のラベル
    /// </summary>
    public readonly string[] _strDebugResultLabels = new string[] { "BAD", "GOOD", "GREAT", "Excellent" };

    #region DEBUG
    #region RootNode: インゲーム
    /// <summary>
    /// Created in InitDebug and disposed in OnDestroy.
    /// </summary>
    DebugGUINode _customDebugNode = null;
    #endregion

    /// <summary>
    /// デバッグ初期化
    /// </summary>
	private void InitDebug()
    {
        #region RootNode: インゲーム
        _customDebugNode = DebugGUINode.CreateChild("インゲーム");

        DebugGUINode.SetReceiver(_customDebugNode, OnDebugGUI_Ingame);
        #endregion
    }

    #region OnDebugGUIコールバック
    /// <summary>
    /// デバッグ更新
    /// </summary>
    /// <param name="node"></param>
    private void OnDebugGUI_Ingame(DebugGUINode node)
    {
        // Rebuilt on every debug GUI pass: auto play toggle, time label, seek tool, volume, pitch,
        // judge windows, commands and the count display toggle.
        string labelName = "オートプレイ";
        node.CreateTweaker(labelName, ref _blnAutoPlay);

        labelName = "現在フレーム\n" + string.Format("{0}/{1}", Singleton<SoundManager>.instance.FltMusicTime_Ingame, _musicData.FltMusicEndFrame);
        node.CreateLabel(labelName);
        // Seeking is offered only before PlayWait. Entering it pauses playback. Leaving it resets
        // the judge windows and mode, clears rollovers, rebuilds the tracks from the chosen time,
        // resets pitch and restarts the music.
        if (_enumState < State.PlayWait)
        {
            labelName = "再生フレーム調整";
            node.CreateNodeProxy(labelName, 0, (DebugGUINode n, string l, int t) =>
                                           {
                                               Singleton<SoundManager>.instance.MusicPause_Ingame();
                                               if (_modelLoader != null)
                                               {
                                                   _modelLoader.StopAnim();
                                               }
                                               _StopAnimCamera();

                                               DebugGUINode.SetBackKeyCallBack(n, (DebugGUINode b) =>
                                                               {
                                                                   _fltExcellentTime = 0.070f;
                                                                   _fltGreatTime = 0.180f;
                                                                   _fltGoodTime = 0.250f;

                                                                   _enumMusicMode = Mode.Default;
                                                                   ChangeMode();
                                                                   _blnRollover = false;
                                                                   _lstRollover.Clear();
                                                                   Singleton<TrackManager>.instance.SetTrackData(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
                                                                   Singleton<SoundManager>.instance.FltMusicPitch_Ingame = 1f;
                                                                   _StartMusic(StartState.MusicStart);
                                                               });
                                           }

                , (DebugGUINode d) =>
                {
                    float deb = (float)Singleton<SoundManager>.instance.FltMusicTime_Ingame;
                    labelName = "フレーム\n" + string.Format("{0}/{1}", deb, _musicData.FltMusicEndFrame);
                    d.CreateLabel(labelName);
                    // The slider writes straight to the sound time, from 0 to FltMusicEndFrame in
                    // steps of 0.001.
                    if (d.CreateTweaker("調整値", ref deb, 0.0f, _musicData.FltMusicEndFrame, 0.001f))
                    {
                        Singleton<SoundManager>.instance.FltMusicTime_Ingame = deb;
                    }
                }
            );
        }

        float vol = Singleton<SoundManager>.instance.FltMusicVolume_Ingame;
        if (node.CreateTweaker("ボリューム", ref vol, 0, 1, 0.1f))
        {
            Singleton<SoundManager>.instance.FltMusicVolume_Ingame = vol;
        }

        float pitch = Singleton<SoundManager>.instance.FltMusicPitch_Ingame;
        if (node.CreateTweaker("ピッチ", ref pitch, 0, 2, 0.1f))
        {
            Singleton<SoundManager>.instance.FltMusicPitch_Ingame = pitch;
        }

		node.CreateTweaker<float>("Excellent Time", ref _fltExcellentTime, 0.001f, 0.5f,  0.001f);
		node.CreateTweaker<float>("Great Time",     ref _fltGreatTime,     0.001f, 0.5f,  0.001f);
		node.CreateTweaker<float>("Good Time",      ref _fltGoodTime,      0.001f, 0.5f,  0.001f);

        node.CreateCommandLabel(Singleton<SoundManager>.instance.BlnMusicPlaying_Ingame ? ("音楽停止") : ("音楽再生"), 100, OnCommand_Music);
        node.CreateCommandLabel("音楽一時停止", 110, OnCommand_Music);
        node.CreateCommandLabel("リセット", 120, OnCommand_Music);
        node.CreateTweaker("表示切替", ref _blnOnoff);
        node.CreateCommandLabel("Homeに戻る", 999, OnCommand_Music);
    }
    
    private void OnCommand_Music(DebugGUINode node, string label, int commandId)
    {
        if(Singleton<SoundManager>.instance == null)
        {
            return;
        }

        // 100 stops and rewinds to 0 when playing, or otherwise clears the score and restarts
        // through the countdown. 110 pauses. 120 resets the judge windows, eye-contact state and
        // pitch and rebuilds the tracks from the sound time. 999 loads the menu directly.
        switch(commandId)
        {
            case 100:
                if(Singleton<SoundManager>.instance.BlnMusicPlaying_Ingame == true)
                {
                    Singleton<SoundManager>.instance.MusicStop_Ingame();
                    Singleton<SoundManager>.instance.FltMusicTime_Ingame = 0f;
                    if (_modelLoader != null)
                    {
                        _modelLoader.StopAnim();
                    }
                    _StopAnimCamera();
                }
                else
                {
                    _mngScore.Clear();
                    _StartMusic();
                }
                break;
            case 110:
                Singleton<SoundManager>.instance.MusicPause_Ingame();
                if (_modelLoader != null)
                {
                    _modelLoader.StopAnim();
                }
                _StopAnimCamera();
                break;
            case 120:
				_fltExcellentTime = 0.070f;
				_fltGreatTime = 0.180f;
				_fltGoodTime = 0.250f;

                BlnEyeContactEntry = false;
                _blnCheckEyeContactMode = false;
                _enumMusicMode = Mode.Default;
                ChangeMode();
                Singleton<TrackManager>.instance.SetTrackData(Singleton<SoundManager>.instance.FltMusicTime_Ingame);
                Singleton<SoundManager>.instance.FltMusicPitch_Ingame = 1f;
                break;
            case 999:
                Application.LoadLevel("MenuScene");
                break;
        }
    }
    void OnGUI()
    {
        // Draws only with the debug menu built in and the display toggle on. Each result count is
        // labelled by the name at the same index, 16 px apart from y = 50, followed by
        // TrackManager's own debug output.
        if (BuildInfo.IsEnableDebugMenu == false)
        {
            return;
        }

        if (_blnOnoff)
        {
            if (_mngScore != null)
            {
                float beforeLblY = 50f;
                for (int j = 0; j < _mngScore.IntScoreResult.Length; j++)
                {
                    GUI.Label(new Rect(Screen.width * 0.5f, beforeLblY, 100f, 20), _strDebugResultLabels[j] + "/" + _mngScore.IntScoreResult[j]);
                    beforeLblY += 16;
                }
            }
            if (Singleton<TrackManager>.instance != null)
            {
                Singleton<TrackManager>.instance.OnDebugGUI();
            }
        }
    }
#endregion
#endregion
#endregion
    private void SetButton(GameObject obj, bool onoff)
    {
        if (obj == null)
        {
            return;
        }
        UIButton btn = obj.GetComponent<UIButton>();

        if (btn != null)
        {
            if (onoff)
            {
                btn.defaultColor = new Color(1f, 1f, 1f);
            }
            else
            {
                btn.defaultColor = new Color(0.5f, 0.5f, 0.5f);
            }
        }
    }
}
