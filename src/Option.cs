/*
 * Builds and drives the option screen: a main page with the user's icon and a scrolling menu, plus
 * profile, friend-list and friend-detail pages kept as child objects of this one. Start caches the
 * page roots, shows the main page and fills the menu, then registers doBack as the scene's back
 * handler. changePage is the one place that sets which page roots are active and records the
 * current page in _customNowPage, which doBack reads to decide where Back goes. Menu taps are
 * routed by the row index, which must match the MENU_TYPE order, into page changes, dialogs,
 * server calls or external web pages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Option : MonoBehaviour {
    private const string ROOT_NAME_MAIN = "RootMain";
    private const string ROOT_NAME_FRIEND = "RootFriend/RootFriendList";
    private const string ROOT_NAME_FRIDETAIL = "RootFriend/RootFriendDetail";

    private const string PREFAB_OPTIONMENU     = "Prefabs/Option/OptionMenu";

    private const string PREFAB_SERIALCODE     = "Prefabs/Option/SerialCodeDialog";
    private const string PREFAB_INVITECODE     = "Prefabs/Option/InviteCodeDialog";
    private const string PREFAB_SETTING        = "Prefabs/Option/SettingDialog";
    private const string PREFAB_TUTORIAL_DIALOG = "Prefabs/Menu/MenuTutorialDialog";
    private const string PREFAB_RESTORE        = "Prefabs/Title/RestoreCompDialog";

    private const int PAGE_ID = 6;

    #region enum
    private enum MENU_TYPE {
        PROFILE,
        FRIEND,
        SETTING,
        TAKEOVERCODE,
        SERIALCODE,
        INVITE,
        HOWTO,
        HELP,
        RULE,
        PRIVACY,
        PAYMENT,
        ASCT,
    }

    private enum PAGE_TYPE {
        MAIN = 1,
        FRIENDLIST,
        FRIENDDETAIL,
        PROFILE,
        SETTING,
    }

    #endregion

    #region param
    /// <summary>
    /// Page shown now; changePage writes it and doBack switches on it.
    /// </summary>
    private PAGE_TYPE _customNowPage;
    private string[] MENU_LIST = { 
        "マイプロフィール", "フレンドリスト", "各種設定", "引き継ぎコード発行", "シリアルコード", "招待コード",
        "あそび方", "FAQ", "利用規約" , "プライバシーポリシー", "資金決済法", "特定商取引法に基づく表記" };

    private GameObject _gobjMain;
    private GameObject _gobjFriend;
    private GameObject _gobjProfile;
    private GameObject _gobjFriDetail;

    /// <summary>
    /// Holds the loaded icon texture; each Reset replaces the previous resource and OnDestroy
    /// disposes the last one.
    /// </summary>
    private TResourceAutoPtr<LocalResourceObject> _resTex = new TResourceAutoPtr<LocalResourceObject>();
    #endregion

    #region Init
    // Use this for initialization
    void Start () {

        // All four page roots must be found before dispMain, because changePage sets the active
        // state of every one of them.
        _gobjMain = transform.FindChild(ROOT_NAME_MAIN).gameObject;
        _gobjFriend = transform.FindChild(ROOT_NAME_FRIEND).gameObject;
        _gobjProfile = ProfileUtility.SetProfile(this.transform);
        _gobjFriDetail = transform.FindChild(ROOT_NAME_FRIDETAIL).gameObject;
        
        dispMain();
        setMenu();

        // Back is handled here, so doBack's switch is what the header's back action runs.
        MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(doBack));
    }
	
	// Update is called once per frame
	void Update () {
    }

    /// <summary>
    /// Switches to the main page and (re)loads the large icon; doBack calls it again each time the
    /// user returns to the main page, so the icon is reloaded on every return.
    /// </summary>
    private void dispMain() {

        changePage(PAGE_TYPE.MAIN);

        //アイコン情報
        var sprFrame = _gobjMain.transform.FindChild("SprLargeFrame").GetComponent<UISprite>();
        // The frame colour follows the user's selected character.
        sprFrame.color = DataManager.GetUserStatusData().MasterCharactor.GetColor();
        var texIcon = _gobjMain.transform.FindChild("TexIcon").GetComponent<UITexture>();
        var gobjDefaultIcon = _gobjMain.transform.FindChild("SprDefaultIcon").gameObject;

        _resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<LocalResourceObject>(
        DataManager.GetUserStatusData().GetLargeIconImage(),
        (ResourceObject o) => {
            //エラー発生に備えてデフォルト画像を出しておく
            texIcon.gameObject.SetActive(false);
            // Until the texture arrives, or if loading fails, the character's default sprite stays
            // visible in its place.
            gobjDefaultIcon.SetActive(true);
            gobjDefaultIcon.transform.GetComponent<UISprite>().spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultImage;

            if (o.IsFailed()) {
                _resTex.Reset(); //解放も同時に行われる

                return;
            }

            LocalResourceObject rs = o as LocalResourceObject;
            if (rs == null) {
                _resTex.Reset(); //解放も同時に行われる

                return;
            }
            // Only a successful load with the expected resource type reaches this point and swaps
            // the default sprite for the loaded texture.
            texIcon.gameObject.SetActive(true);
            gobjDefaultIcon.SetActive(false);
            texIcon.mainTexture = rs.GetTexture2D();

            bool isExist;
            // The upload below runs only when the IMAGE key exists in PlayerPrefs and holds 1; a
            // missing key or any other value skips it.
            int upload = PlayerPrefsWrapper.WrapPPrefs.GetInt<PlayerPrefsWrapper.EnumImageUpload>(PlayerPrefsWrapper.EnumImageUpload.IMAGE, out isExist);
            if (isExist && upload == 1) {
                ScreenShotScript.Upload(null, rs.GetWWW().bytes, null);
            }
        }));
    }

    private void dispProfile() {
        changePage(PAGE_TYPE.PROFILE);
    }

    public void DispFriend() {
        changePage(PAGE_TYPE.FRIENDLIST);
    }

    public void DispFriendDetail() {
        changePage(PAGE_TYPE.FRIENDDETAIL);
    }

    /// <summary>
    /// Maps the current page to its parent: main leaves the scene, profile and friend list return
    /// to main, friend detail returns to the friend list.
    /// </summary>
    private void doBack() {
        switch (_customNowPage) {
            case PAGE_TYPE.MAIN:
                MenuStatusSetting.CustomGetSceneChanger.ChangeScene0();
                break;
            case PAGE_TYPE.PROFILE:
                // dispMain runs first so that changePage leaves both the profile root and the main
                // root active while the transition below plays between them.
                dispMain();
                StartCoroutine(DisplayChanger.ObjectChange(_gobjProfile, _gobjMain, false, false, null, 0f, false, true));
                break;
            case PAGE_TYPE.FRIENDLIST:
                dispMain();
                StartCoroutine(DisplayChanger.ObjectChange(_gobjFriend, _gobjMain, false, false, null, 0f, false, true));
                break;
            case PAGE_TYPE.FRIENDDETAIL:
                // Same pattern: both detail and list roots are active during the transition.
                DispFriend();       //一覧再表示
                StartCoroutine(DisplayChanger.ObjectChange(_gobjFriDetail, _gobjFriend, false, false, null, 0f, false, true));
                break;
        }
    }

    #region Menu
    private void setMenu() {

        var grid = _gobjMain.transform.FindChild("SrvOption/GrdOption");

        // Run as a coroutine so the fade-in can wait one frame after the rows are placed.
        StartCoroutine(addMenu(grid));
    }

    /// <summary>
    /// Adds one row per MENU_LIST entry except SERIALCODE and INVITE, so 10 of the 12 titles
    /// appear, then lays out the grid and scroll view before the fade-in starts.
    /// </summary>
    private IEnumerator addMenu(Transform grid) {

        for (int idx = 0; idx < MENU_LIST.Length; idx++) {
            //課金コード系は非表示
            if (idx == (int)MENU_TYPE.SERIALCODE || idx == (int)MENU_TYPE.INVITE) {
                continue;
            }
            addMenuObject(grid, idx);
        }

        grid.GetComponent<UIGrid>().Reposition();
        var srvScroll = grid.parent.GetComponent<UIScrollView>();
        srvScroll.ResetPosition();

        // Waits a frame so the repositioned grid is in place before the fade-in begins.
        yield return null;

        //フェードイン処理
        Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
        DisplayChanger.SetChangeStart();
    }

    /// <summary>
    /// The row keeps its MENU_LIST index, not its position in the grid; with rows skipped the two
    /// differ, and menuClick needs the index.
    /// </summary>
    private void addMenuObject(Transform grid, int idx) {
        var gobj = ((GameObject)Instantiate(Resources.Load(PREFAB_OPTIONMENU)));
        gobj.transform.parent = grid;
        gobj.transform.localScale = Vector3.one;
        gobj.transform.localPosition = Vector3.zero;
        var menu = gobj.transform.GetComponent<OptionMenu>(); 

        // The lambda captures this call's idx parameter and menu, so each row reports its own
        // index when tapped.
        EventDelegate evtMenu = new EventDelegate( () => {
            menuClick(idx, menu);
        });

        menu.SetData(MENU_LIST[idx], evtMenu);
    }

    // メニュータップしたとき
    private void menuClick(int idx, OptionMenu customChapter) {
        // idx is the MENU_LIST index, so casting it to MENU_TYPE only works while the two stay in
        // the same order.
        switch ((MENU_TYPE)idx) {

            //プロフィール
            case MENU_TYPE.PROFILE:
                dispProfile();
                // The third and seventh arguments are true for these forward transitions and false
                // in doBack's return transitions.
                StartCoroutine(DisplayChanger.ObjectChange(_gobjMain, _gobjProfile, true, false, null, 0f, true, true));
                DisplayChanger.SetChangeStart();
                break;

            //フレンド
            case MENU_TYPE.FRIEND:
                DispFriend();
                StartCoroutine(DisplayChanger.ObjectChange(_gobjMain, _gobjFriend, true, false, null, 0f, true, true));
                // The friend list is initialised only after the catalog request completes; the
                // component sits on the parent of the list root and receives this Option.
                Connect210ReceiveFriendCatalog.StartConnection(
                    () => {
                        _gobjFriend.transform.parent.GetComponent<FriendList>().SetFriendInit(this);
                    }
                );
                break;

            //各種設定
            case MENU_TYPE.SETTING:
                openSettingDialog();
                break;

            //データ引継ぎコード
            case MENU_TYPE.TAKEOVERCODE:
                // The restore dialog opens only after the code-issue request completes.
                Connect403SignifyIssueKeepCode.StartConnection(
                    () => {
                        DialogUtil.OpenDialog<RestoreCompDialog>(PREFAB_RESTORE);
                    }
                    );
                break;

            //シリアルコード入力
            case MENU_TYPE.SERIALCODE:
                openSerialCodeDialog();
                   break;

            //招待コード
            case MENU_TYPE.INVITE:
                openInviteCodeDialog();
                break;

            //あそび方
            case MENU_TYPE.HOWTO:
                MenuTutorialDialog dialog = DialogUtil.OpenDialog<MenuTutorialDialog>(PREFAB_TUTORIAL_DIALOG);
                dialog.SetParameter(PlayerPrefsWrapper.EnumTutorial.METHOD);
                break;

            //ヘルプ
            case MENU_TYPE.HELP:
                Application.OpenURL(AppConstant.URL_HELP);
                // The external-link rows also set the tapped row's button to the Decided sound
                // type.
                customChapter.setSe(CustomButton.SEType.Decided);
                break;

            //利用規約
            case MENU_TYPE.RULE:
                Application.OpenURL(AppConstant.URL_AGREEMENTS);
                customChapter.setSe(CustomButton.SEType.Decided);
                break;

            //プライバシーポリシー
            case MENU_TYPE.PRIVACY:
                Application.OpenURL(AppConstant.URL_PRIVACY);
                customChapter.setSe(CustomButton.SEType.Decided);
                break;

            //資金決済法に関する表記
            case MENU_TYPE.PAYMENT:
                Application.OpenURL(AppConstant.URL_SHIKIN_KESSAI);
                customChapter.setSe(CustomButton.SEType.Decided);
                break;

            //特定商取引法に基づく表記
            case MENU_TYPE.ASCT:
                Application.OpenURL(AppConstant.URL_TOKUSHOHOU);
                customChapter.setSe(CustomButton.SEType.Decided);
                break;          
        }
    }

    // Twitterボタンが押されたとき
    public void ClickTwitter() {
        TwitterConnector.TweetUserInfo();
    }

    // ツイートボタンが押されたとき
    private void tweet() {
        TwitterConnector.TweetScore();
    }

    // Facebookボタンが押されたとき
    public void ClickFacebook() {
        SocialConnector.PostMessage(SocialConnector.ServiceType.Facebook);
    }

    private void openSettingDialog() {
        DialogUtil.OpenDialog<SettingDialog>(PREFAB_SETTING);
    }

    private void openSerialCodeDialog() {
        DialogUtil.OpenDialog<SerialCodeDialog>(PREFAB_SERIALCODE);
    }

    private void openInviteCodeDialog() {
        DialogUtil.OpenDialog<InviteCodeDialog>(PREFAB_INVITECODE);
    }
    #endregion

    #region common
    /// <summary>
    /// Activates the root of the page being left and the root of the new page, and deactivates the
    /// others. Example: from MAIN to PROFILE, main and profile are both active and the friend roots
    /// are off. Then it records the new page and updates the header with PAGE_ID and the page
    /// number.
    /// </summary>
    private void changePage(PAGE_TYPE type) {
        _gobjMain.SetActive(_customNowPage == PAGE_TYPE.MAIN || type == PAGE_TYPE.MAIN);
        _gobjFriend.SetActive(_customNowPage == PAGE_TYPE.FRIENDLIST || type == PAGE_TYPE.FRIENDLIST);
        _gobjProfile.SetActive(_customNowPage == PAGE_TYPE.PROFILE || type == PAGE_TYPE.PROFILE);
        _gobjFriDetail.SetActive(_customNowPage == PAGE_TYPE.FRIENDDETAIL || type == PAGE_TYPE.FRIENDDETAIL);

        _customNowPage = type;
        MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID, (int)type);
    }
    void OnDestroy() {
        // Releases the icon resource still held when the screen is destroyed.
        CommonLib.SafeDispose(ref _resTex);
    }
    #endregion
    #endregion
}
