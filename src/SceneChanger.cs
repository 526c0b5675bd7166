/*
 * Drives the menu screen by keeping one page prefab at a time under the menu root. Start loads an
 * atlas and runs a coroutine that fades in, requests every menu BGM bundle and waits until each
 * request has reported back; startMain then wires the menu buttons and opens the first page.
 * ChangeScene may switch BGM and loads the page prefab from Resources. With or without a fade, it
 * hands the prefab to newPrefabLoad, which destroys the old page, resets the header and back
 * button, instantiates the new page and selects its menu button. OnDestroy releases the BGM and
 * atlas resources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneChanger : MonoBehaviour
{
	private const string SUFFIX_MENU_SELECT = "_Select";

	// 摘まみ画像の指定
	private const string IMAGE_NAME_MENUBUTTON = "MenuButton";

	// 摘まみ画像指定用オブジェクト名
	private const string OBJECT_NAME_MENUBUTTON = "SprMenu";

	// BGM
	private const string BGM_HOME					= "001";
	private const string BGM_LIVE					= "002";
	private const string BGM_GATYA					= "004";

	/// <summary>
	/// These values double as indices into SCENE_PREFAB_PATHS and as the digit in the ChangeSceneN
	/// method and SprMenuN button names, so the order must stay aligned; MYROOM loads the
	/// Collection prefab.
	/// </summary>
	public enum PAGE_KIND
	{
		HOME	= 0,
		STORY	= 1,
		LIVE	= 2,
		MYROOM	= 3,
		SHOP	= 4,
		OPTION	= 5,
	}

	private static readonly string[] SCENE_PREFAB_PATHS =
		new string[]
		{
			"ScenePrefabs/PrefabHome",
			"ScenePrefabs/PrefabStory",
			"ScenePrefabs/PrefabLive",
			"ScenePrefabs/PrefabCollection",
			"ScenePrefabs/PrefabShop",
			"ScenePrefabs/PrefabOption",
		};

	/// <summary>
	/// With a value of 1, every page load unloads unused assets; a value of 3 would unload on every
	/// third load.
	/// </summary>
	private const int UNLOAD_COUNT = 1;

	// 汎用アセットを破棄する回数
	private int _intChangeCount = 0;

	/// <summary>
	/// バナーから移動するか？
	/// </summary>
	private bool _blnMoveFromBanner = false;
	public bool BlnMoveFromBanner
	{
		set { _blnMoveFromBanner = value; }
		get { return _blnMoveFromBanner; }
	}

	// 読み込んだPrefabを保持しておくためのGameObject
	private GameObject _gobjLastGameObject;

	// BGMマスタリスト
	private Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>> _BGMList = new Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>>();

	// 読込完了
	private bool _blnSetBGM = false;

	// 摘まみのイメージ
	private TResourceAutoPtr<AssetBundleResourceObject> _resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

	///////////////////////////////
	// シーン変更

	/// <summary>
	/// ホーム画面へ
	/// </summary>
	public void ChangeScene0()
	{
		this.ChangeScene(PAGE_KIND.HOME);
	}

	/// <summary>
	/// ストーリー画面へ
	/// </summary>
	public void ChangeScene1()
	{
		this.ChangeScene(PAGE_KIND.STORY);
	}

	/// <summary>
	/// ライブ画面へ
	/// </summary>
	public void ChangeScene2()
	{
		this.ChangeScene(PAGE_KIND.LIVE);
	}

	/// <summary>
	/// アイドル一覧画面へ
	/// </summary>
	public void ChangeScene3()
	{
		this.ChangeScene(PAGE_KIND.MYROOM);
	}

	/// <summary>
	/// PRODUCE画面へ
	/// </summary>
	public void ChangeScene4()
	{
		this.ChangeScene(PAGE_KIND.SHOP);
	}

	/// <summary>
	/// 設定画面へ
	/// </summary>
	public void ChangeScene5()
	{
		this.ChangeScene(PAGE_KIND.OPTION);
	}

	/// <summary>
	/// シーンを切り替える
	/// </summary>
	/// <param name="sceneNo">新しく読み込むシーンの種類</param>
	public void ChangeScene(PAGE_KIND sceneNo, bool isAnim = true, bool isMusicChange = true, bool isDataKeep = false)
	{
		int scNo = (int)sceneNo;
		if (isMusicChange)
		{
			// LIVE pages leave the current BGM alone here, even though ExecBGM itself maps LIVE to
			// BGM_LIVE.
			if (scNo != (int)PAGE_KIND.LIVE)
			{
				ExecBGM(sceneNo);
			}
		}

		GameObject objScene = null;
		// An out-of-range value loads nothing and the current page stays, but the story and music
		// data below are still cleared.
		if ((0 <= scNo) && (scNo < SceneChanger.SCENE_PREFAB_PATHS.Length))
		{
			objScene = (GameObject)Resources.Load(SCENE_PREFAB_PATHS[scNo]);
		}
		if (objScene != null)
		{
			if (isAnim)
			{
				this.changePrefabFunc(objScene, scNo);
			}
			else
			{
				this.newPrefabLoad(objScene, scNo);
			}
		}

		// ストーリー中断フラグOFF
		if (isDataKeep == false)
		{
			// Unless the caller keeps data, any paused story is dropped on every page change, and
			// so is the playing music, except when going to LIVE.
			DataManager.GetUserStoryData().PlayingStory = null;
			// 音楽情報が消えないように
			if (sceneNo != SceneChanger.PAGE_KIND.LIVE)
			{
				DataManager.GetUserMusicStatusData().PlayingMusic = null;
			}
		}
	}

	// シーン切替
	private void changePrefabFunc(GameObject newScene, int sceneNo)
	{

		// The first page load has no previous page, so it appears without the fade.
		if (this._gobjLastGameObject != null)
		{
			// シーン切替のアニメーション処理
			Singleton<MenuSceneFadeManager>.Instance.FadePageChange(
				() => this.newPrefabLoad(newScene, sceneNo)
			);
		}
		else
		{
			this.newPrefabLoad(newScene, sceneNo);
		}
	}

	/// <summary>
	/// 新しいPrefabを読み込む（旧プレハブは削除）
	/// </summary>
	/// <param name="newScene"></param>
	private void newPrefabLoad(GameObject newScene, int sceneNo)
	{
		// 既に読み込んだPrefabが存在していたら削除する
		if (this._gobjLastGameObject != null)
		{
			GameObject.Destroy(this._gobjLastGameObject);
		}

		// UnloadUnusedAssetsは汎用アセットを読み込み直すので、
		// 毎シーン変更時に呼ぶよりは回数を減らした方が好ましいのでカウンタを導入し
		// 動的なリソースのアンロードは一定回数ごとに呼ぶようにする
		this._intChangeCount++;
		if (this._intChangeCount >= UNLOAD_COUNT)
		{
			Debug.Log("Unload");
			Resources.UnloadUnusedAssets();
			this._intChangeCount = 0;
		}

		// ヘッダーを隠す
		SetHeader();

		// 戻るボタンを隠す
		SetBack();

		// ステータスバー表示
		MenuStatusSetting.SetStatusValue();
		// シーン情報を表示
		MenuStatusSetting.SetVisible(true,true);

		GameObject objScene = (GameObject)GameObject.Instantiate(newScene, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
		// 位置調整
		objScene.transform.localPosition = Vector3.zero;
		// Rootの中へ
		objScene.transform.parent = MenuStatusSetting.TranGetRoot;
		objScene.transform.localScale = Vector3.one;
		// シーンPrefabを格納（次回ロード時削除判定用）
		this._gobjLastGameObject = objScene;

		// 摘まみ描画
		this.setMenuImage(sceneNo);
	}

	/// <summary>
	/// Leaves the menu for GameScene, after a one-second BGM fade when a SoundManager exists; the
	/// page reference is dropped just before loading.
	/// </summary>
	public void MoveScene()
	{
		if (Singleton<SoundManager>.Instance == null)
		{
			this._gobjLastGameObject = null;
			Application.LoadLevel("GameScene");
		}
		else
		{
			Singleton<SoundManager>.Instance.FadeOut(1.0f,
				()=> {
					this._gobjLastGameObject = null;
					Application.LoadLevel("GameScene");
				}
			);
		}
	}

	/// <summary>
	/// Startメソッド
	/// </summary>
	void Start()
	{
		// The atlas has an empty callback and is only held until OnDestroy releases it.
		this.readAtlas();
		this.StartCoroutine(this.startAfterSetBGM());
	}
	// BGM取得待ち（ここまで読み込んでないと、BGMが再生されない可能性あり）
	private IEnumerator startAfterSetBGM()
	{
		// フェードイン
		if (!DataManager.GetUserFlagData().IsTutorialEnd) {
			// The fade choice follows the same order of checks that startMain uses to pick the
			// first page.
			Singleton<MenuSceneFadeManager>.Instance.FadeInAllWhite(null);
		} else if (DataManager.GetUserStoryData().PlayingStory != null) {
			Singleton<MenuSceneFadeManager>.Instance.FadeInAllBlack(null);
		} else {
			Singleton<MenuSceneFadeManager>.Instance.FadeInSquare(null);

		}

		// 移動画面BGMセット
		this.setBGM();

		// BGM取得待ち
		while (this._blnSetBGM == false)
		{
			// Waits one frame at a time; if a BGM request never reports back, startMain is never
			// reached.
			yield return null;
		}

		this.startMain();
	}

	/// <summary>
	/// 通常OK時の処理
	/// </summary>
	private void startMain()
	{
		for (int ii=0;ii<SCENE_PREFAB_PATHS.Length;++ii) {
			// 摘まみボタン
			CustomButton custom = this.transform.FindChild(OBJECT_NAME_MENUBUTTON + ii).GetComponent<CustomButton>();
			// Buttons are found by the names SprMenu0 to SprMenu5 and bound by method name, so
			// each index needs a matching child object and ChangeSceneN method.
			custom.onClick.Add(new EventDelegate(this, "ChangeScene" + ii));
		}
		if (!DataManager.GetUserFlagData().IsTutorialEnd)
		{
			// Tutorial and story starts skip the fade and the BGM change, and pass isDataKeep true
			// so ChangeScene does not clear the paused story.
			this.ChangeScene(PAGE_KIND.STORY,false,false,true);
		}
		else if (DataManager.GetUserStoryData().PlayingStory != null)
		{
			// ストーリー中なら
			this.ChangeScene(PAGE_KIND.STORY,false,false,true);
		}
		else if (DataManager.GetUserMusicStatusData().PlayingMusic != null)
		{
			this.ChangeScene2();
		}
		else
		{
			this.ChangeScene0();
		}
	}

	// 摘まみアニメーション
	private void setMenuImage(int sceneNo)
	{
		for (int ii=0;ii<SCENE_PREFAB_PATHS.Length;++ii) {
			// Only the current page's button is selected. For sceneNo 2, button 2 is selected and
			// buttons 0, 1, 3, 4 and 5 are not.
			CustomButton custom = this.transform.FindChild(OBJECT_NAME_MENUBUTTON + ii).GetComponent<CustomButton>();
			// 選択後は再選択できないようにする
			if (ii == sceneNo) {
				custom.SetSelect(true);
			} else {
				custom.SetSelect(false);
			}
		}
	}


	/// <summary>
	/// ヘッダーを表示、非表示
	/// </summary>
	/// <param name="dispid">ヘッダー画像の番号 負のときは、非表示にする</param>
	public void SetHeader(int dispid=-1,int subid1=-1,int subid2=-1,int subid3=-1)
	{
		GameObject barobj = this.transform.FindChild("SprTitleBar").gameObject;
		UISprite titlesp = this.transform.FindChild("SprTitle").GetComponent<UISprite>();
		// Every page load calls this with defaults, which hides the bar, so a page must call it
		// again to show a title.
		if (dispid<0) {
			barobj.SetActive(false);
			titlesp.spriteName = string.Empty;
		} else {
			barobj.SetActive(true);
			titlesp.spriteName = GetTitleSprite(dispid,subid1,subid2,subid3);
		}
	}

	/// <summary>
	/// 画像名の登録
	/// </summary>
	public string GetTitleSprite(int dispid=-1,int subid1=-1,int subid2=-1,int subid3=-1)
	{
		// Negative sub ids are skipped without leaving a gap: (3, 1, -1, 2) gives "3_1_2" and (3)
		// gives "3".
		string title_string = dispid.ToString();
		if (subid1>-1) {
			title_string += "_" + subid1.ToString();
		}
		if (subid2>-1) {
			title_string += "_" + subid2.ToString();
		}
		if (subid3>-1) {
			title_string += "_" + subid3.ToString();
		}

		return title_string;
	}

	/// <summary>
	/// もどるボタンを表示、非表示
	/// </summary>
	/// <param name="back">戻るボタンを押した時のイベント 空のときは、非表示にする</param>
	public void SetBack(EventDelegate back=null)
	{
		GameObject backobj = this.transform.FindChild("SprBack").gameObject;
		CustomButton backbtn = backobj.transform.GetComponent<CustomButton>();
		// Clearing first keeps at most one back handler, so repeated calls do not stack actions.
		backbtn.onClick.Clear();
		if (back==null) {
			backobj.SetActive(false);
		} else {
			backobj.SetActive(true);
			backbtn.onClick.Add(back);
		}
	}

	// BGM読み込み
	private void setBGM()
	{
		ContentData.EnumVoiceGroup[] groupList = new ContentData.EnumVoiceGroup[] {ContentData.EnumVoiceGroup.MenuBGM};

		// 書き加える要素のリストを用意
		List<MasterVoiceData> lstVoicelist = MasterVoiceData.GetVoiceList(groupList);

		// チェック
		int intCount = 0;

		foreach(MasterVoiceData voice in lstVoicelist)
		{
			// A key already in the list counts at once, so duplicate VoiceData entries and earlier
			// loads still reach the total.
			if (this._BGMList.ContainsKey(voice.VoiceData) != false)
			{
				checkBGMCount(ref intCount, lstVoicelist.Count);
				continue;
			}

			this._BGMList[voice.VoiceData] = new TResourceAutoPtr<AssetBundleResourceObject>();
			// The callback counts completion whether or not the load failed; ExecBGM later skips
			// failed bundles.
			this._BGMList[voice.VoiceData].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(voice.GetDataName,
				(ResourceObject o) =>
				{
					// intCount is a captured local shared by every callback, so passing it by ref
					// increments one shared counter.
					this.checkBGMCount(ref intCount, lstVoicelist.Count);	// チェック
				}
			));
		}

		// An empty list would never trigger a callback, so the flag is set directly.
		if (lstVoicelist.Count == 0) {
			_blnSetBGM = true;
		}
	}

	// BGM読み込んだかチェック
	private void checkBGMCount(ref int cnt, int max)
	{
		cnt++;
		// With three voices, the flag is set on the third report; later calls only push the count
		// higher.
		if (cnt >= max)
		{
			_blnSetBGM = true;
		}
	}

	// BGM切り替え
	public void ExecBGM(PAGE_KIND kind)
	{
		string strVoice = string.Empty;
		// LIVE maps to BGM_LIVE, SHOP to BGM_GATYA and every other page to BGM_HOME; these strings
		// must equal the VoiceData keys that setBGM stores.
		if (kind == PAGE_KIND.LIVE)
		{
			strVoice = BGM_LIVE;
		}
		else if (kind == PAGE_KIND.SHOP)
		{
			strVoice = BGM_GATYA;
		}
		else
		{
			strVoice = BGM_HOME;
		}
		// Plays nothing when the key is absent, no resource is held or its load failed, so the
		// current BGM keeps playing.
		if ((this._BGMList.ContainsKey(strVoice) != false) && (this._BGMList[strVoice].Ptr != null) && (this._BGMList[strVoice].Ptr.IsFailed() == false))
		{
			AssetBundleResourceObject o = this._BGMList[strVoice].Ptr;
			if (o != null)
			{
				AudioClip clip = o.GetAssetBundle().mainAsset as AudioClip;
				// 再生
				Singleton<SoundManager>.Instance.ChangeToFade(clip, true);
			}
		}
	}

	// シーン非表示のセット
	public void SetMainObjectActive(bool onoff)
	{
		if (this._gobjLastGameObject != null)
		{
			this._gobjLastGameObject.SetActive(onoff);
		}
	}

	// アトラス読み込み
	private void readAtlas()
	{
		this._resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
			FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.MenuTutorial),
			(ResourceObject o) =>
			{
			}
		));
	}

	// BGM解放
	private void disposeBGM()
	{
		foreach(TResourceAutoPtr<AssetBundleResourceObject> res in this._BGMList.Values)
		{
			res.Dispose();
		}
	}

	/// <summary>
	/// 解放
	/// </summary>
	void OnDestroy()
	{
		this.disposeBGM();
		CommonLib.SafeDispose(ref this._resAtlas);
	}

}
