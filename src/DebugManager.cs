/*
 * Runs the in-game debug overlay as a persistent singleton component. Start builds the debug menu
 * tree and registers OnGUIDebug as the root node's item builder. Update counts frames per second,
 * reads storage figures and locks touch input while the menu is open. OnGUI draws the toggle
 * button, the FPS readout and the menu when the build enables a debug menu. Flags such as the
 * option-show flag and the storage-fill request are set from the GUI callbacks and acted on by
 * Update on a later frame.
 */
using UnityEngine;
using System.Collections;

public class DebugManager : Singleton<DebugManager> {

	// Static Method --------------------------------------------------
	public static void SetDebugOptionShow(bool value){
		// Each static accessor checks Instance first, so calls made before the singleton exists
		// are ignored or answer false.
		if(Instance == null){ return; }
		Instance._blnDebugOptionShowOnOff = value;
	}
	
	public static bool GetDebugOptionShow(){
		if(Instance == null){ return false; }
		return Instance._blnDebugOptionShowOnOff;
	}

	// Use this for initialization
	void Start () {
		_customDebugMenu = new DebugMenu( "root" );
		// The root node's items come from OnGUIDebug, which receives the node whenever that page
		// is built.
		DebugGUINode.SetReceiver(	_customDebugMenu.GetRootNode(), OnGUIDebug );

		// Keeping the object across scene loads keeps the menu, the screen-lock flag and any
		// running storage fill alive. AllocMem is added only when it is not already attached, so
		// no duplicate appears.
		GameObject.DontDestroyOnLoad(gameObject);
		var allocMem = gameObject.GetComponent<AllocMem>();
		if(allocMem == null)
		{
			allocMem = gameObject.AddComponent<AllocMem>();
		}
	}

	public override void OnDestroy()
	{
		// Releases the menu through the ref-taking helper before the base singleton teardown runs.
		CommonLib.SafeDispose( ref _customDebugMenu );

		base.OnDestroy();
	}

	// Update is called once per frame
	void Update () {

		//fps計算
		_nowFpsCount++;
		// Frames are counted per whole second. When a one-second window ends, its count becomes
		// the displayed value and the window start moves on by exactly one second. If a stall left
		// the start more than a second behind, it jumps to the current time: start 1 at time 3.5
		// gives 2 <= 3.5, so the start becomes 3.5 instead of producing catch-up windows with
		// near-zero counts.
		if(_nowFpsTime + 1f <= Time.realtimeSinceStartup)
		{
			_nowFpsTime ++;
			_showFpsAve = _nowFpsCount;
			_nowFpsCount = 0;
			if(_nowFpsTime + 1 <= Time.realtimeSinceStartup)
			{
				_nowFpsTime = Time.realtimeSinceStartup;
			}
			
			// Storage size is queried at most once a second and only while the menu is open.
			if(_customDebugMenu!=null && _customDebugMenu.IsOpened() == true)
			{
				//デバッグメニューが表示されている場合はストレージ状態を計算する
				_strageFree = (int)FileIOUtility.GetInternalMemoryAvailableSize();
				_strageMax = (int)FileIOUtility.GetInternalMemorySize();
			}
		}
		
		//デバッグメニュー表示中はタッチを抑制
		if(_customDebugMenu!=null && _customDebugMenu.IsOpened())
		{
			
			// _blnOnLockScreen makes Begin and End run once per open and close transition, so they
			// stay paired instead of being called every frame.
			if (!_blnOnLockScreen)
			{
				_blnOnLockScreen = true;
				ScreenLockAll.Begin(gameObject);
			}
		}
		else
		{
			//表示中以外はロックを解除
			if (_blnOnLockScreen)
			{
				_blnOnLockScreen = false;
				ScreenLockAll.End(gameObject);
			}
		}

		// The tweaker in OnGUIDebug sets this flag. Clearing it before starting the coroutine
		// means each toggle starts exactly one fill run.
		if (_debugStrageMax)
		{
			_debugStrageMax = false;
			MonoUtility.MonoStartCoroutine(DebugStrageMaxStart());
		}
	}

	private string strageWriteMessage = "ストレージ埋め";

	/// <summary>
	/// Writes the same buffer to numbered files under persistentDataPath one at a time, yielding
	/// each frame until the write reports finish or error. Progress is shown through the tweaker
	/// label. On a write error it shows a dialog whose button loads the title scene, resets
	/// MonoUtility and ends; otherwise it resets after 10000 files.
	/// </summary>
	private IEnumerator DebugStrageMaxStart()
	{
		int count = 0;
		byte[] bytes = new byte[104857600];//1024*1024*100 = 100MB
		while (count < 10000)
		{
			// Names are zero-padded to five digits, so count 7 gives 00007 followed by the content
			// file extension.
			string strLocalURL = Application.persistentDataPath + "/DummyData/" + (count.ToString("00000") + ContentData.FILENAME_EXTENSION);
			HttpDataGetUtility.DebugWriteByte(bytes, strLocalURL);
			strageWriteMessage = "ファイル" + count.ToString("00000") + "書込中";

			while (!HttpDataGetUtility._BlnCopyFinish && !HttpDataGetUtility._BlnError)
			{
				strageWriteMessage = "ファイル" + count.ToString("00000") + "書込中" + HttpDataGetUtility.WritePar + "%";
				yield return null;
			}
			if (HttpDataGetUtility._BlnWriteError)
			{
				Debug.LogError("DownloadFile WriteError filePath=" + strLocalURL);
				DialogUtil.OpenDefaultDialogError("エラー", "ファイルがいっぱいになりました。\n", () => { Application.LoadLevel("TitleScene"); });
				MonoUtility.Reset();
				yield break;
			}
			count++;
		}
		MonoUtility.Reset();
	}

	void OnGUI()
	{
		if ( BuildInfo.IsEnableDebugMenu )
		{
			// デバッグログオプション
			if (_blnDebugOptionShowOnOff)
			{
				// The first value is the instantaneous rate from this frame's delta; the second is
				// the whole-second count from Update.
				GUI.Button(new Rect(Screen.width*0.5f-50,0,100,30), (1f / Time.deltaTime).ToString("0.0") + " fps : " + _showFpsAve.ToString());
			}

			// カスタムデバッグメニュー表示トグルボタン
			Rect buttonRect = new Rect( 5f, 5f, 110f, 64f );
			if( GUI.Button( buttonRect, "DebugMenu" ) )
			{
				// Opening the menu also turns on the FPS readout. Closing leaves the readout as it
				// is; only the bulk-hide command in OnGUIDebug turns it off.
				if( GetDebugMenuStatic().IsOpened() == false )
				{
					// ついでにデバッグログオプションを表示する
					GetDebugMenuStatic().Open();
					SetDebugOptionShow(true);
				}
				else
				{
					GetDebugMenuStatic().Close();
				}
			}

			if ( _blnDebugLogOnOff )
			{
				GUIDebug.OnGUI();
			}

			_customDebugMenu.OnGUI();
		}
	}
	
	public DebugMenu GetDebugMenu()
	{
		return _customDebugMenu;
	}

	/// <summary>
	/// Builds the root page's items. Tweakers write straight into the referenced fields, so Update
	/// and the static effect type see edits on the next frame.
	/// </summary>
	public void OnGUIDebug( DebugGUINode node )
	{
		// This command closes the menu and hides the FPS readout together.
		if( node.CreateCommandLabel( "デバッグ非表示(一括)", 0 ) )
		{
			DebugLog.Default( "disable debug" );

			GetDebugMenuStatic().Close();
			SetDebugOptionShow( false );
		}

		node.CreateEnumTweaker( "エフェクト", ref eType );
		node.CreateTweaker("強制初回DLList更新", ref Title._blnDebugDlList);
		node.CreateTweaker(strageWriteMessage, ref _debugStrageMax);
		// Used space is shown as max minus free, using the values Update last read while the menu
		// was open; both stay 0 until then.
		node.CreateLabel(
			"Strage " + (_strageMax - _strageFree) + "/" + _strageMax + "mb"
			);
		node.CreateLabel( string.Empty );

		node.CreateLabel( string.Empty );
		node.CreateTweaker( "デバッグログ", ref _blnDebugLogOnOff );
	}

	// -----------------------------------------------------
	// Static Get
	// -----------------------------------------------------
	public static DebugMenu GetDebugMenuStatic()
	{
		if ( Instance == null )
		{
			return null;
		}
		return Instance._customDebugMenu;
	}

	public static DebugGUINode GetDebugMenuRootNode()
	{
		// Both Instance and the menu are checked, so callers get null before Start has created the
		// menu.
		if ( Instance == null ){ return null; }
		if ( Instance._customDebugMenu == null ){ return null; }
		return Instance._customDebugMenu.GetRootNode();
	}

	public enum effectType
	{
		Default,
		UpGrade,
		None,
	}

	/// <summary>
	/// Static so other code can read the chosen effect without an instance; it is edited from the
	/// enum tweaker.
	/// </summary>
	public  static effectType eType = effectType.Default;

	// Private ------------------------------------------
	private DebugMenu			_customDebugMenu					= null;
	private bool				_blnDebugLogOnOff					= false;
	private bool				_blnDebugOptionShowOnOff			= false;
	private bool				_blnOnLockScreen					= false;
	private int					_strageFree							= 0;
	private int					_strageMax							= 0;
	private int					_nowFpsCount						= 0;
	private float				_nowFpsTime							= 0;
	private int					_showFpsAve							= 0;
	private bool				_debugStrageMax						= false;
}
