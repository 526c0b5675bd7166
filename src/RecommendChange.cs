/*
 * Dialog for choosing the recommended character by swiping or using the arrow buttons, cycling
 * through PROFILE_CHARACTOR_NUM characters. initialization picks the starting character and the
 * button layout, depending on whether the tutorial has ended. Each move clones the character
 * panel, animates from old to new, and destroys the old one once the transition ends. Confirming
 * either sends the choice to the server and closes from the reply, or, during the tutorial, runs
 * the caller's callback and closes at once.
 */
using UnityEngine;
using System;

public class RecommendChange : DialogBase {

    private const string PREFAB_SELECTION = "Prefabs/Collection/SelectionPoint";

    /// <summary>
    /// Set by OnDragStart and cleared by move, so one drag moves at most one character.
    /// </summary>
    private bool _blnOnDrag;
    /// <summary>
    /// Character shown now, kept in 1..PROFILE_CHARACTOR_NUM by move and setCharacter.
    /// </summary>
    private int _intCharaId;
    private Action _actCallBack;
    private SelectionPoint _customSelection;
    private TResourceAutoPtr<AssetBundleResourceObject> _resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

    public int IntCharaId {
        get {
            return _intCharaId;
        }
    }

    // ダイアログを開いたときの処理
    protected override void initialization() {
        _intDialogHeight = 630;
        _strTitle = string.Empty;
        _strMsg = string.Empty;

        // After the tutorial, the dialog starts at the current selection and has three buttons;
        // during the tutorial it starts at character 1 and has two.
        if (DataManager.GetUserFlagData().IsTutorialEnd) {
            _intCharaId = DataManager.GetUserStatusData().SelectCid;
            _enumButtonType = DialogButtonType.Triple;
            _strButton3 = BUTTON_VOICE;
            _strButton2 = BUTTON_CANCEL;
        } else {
            _intCharaId = 1;
            _enumButtonType = DialogButtonType.Double;
            _strButton2 = BUTTON_VOICE; 
        }

        // Runs after _intCharaId is set, because the selection indicator is initialised with it.
        setSelection();
    }

    // Use this for initialization
    protected override void onStart() {
        setCharacter();
        setButton();
    }

    // ボタンが押されたときの処理
    protected override void onButtonClick(GameObject obj, DialogButtonPosition pos) {
        switch (pos) {
            case DialogButtonPosition.Right:
                GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
                // After the tutorial the choice is saved through the request, and changeCallBack
                // closes the dialog when it completes; during the tutorial nothing is sent.
                if (DataManager.GetUserFlagData().IsTutorialEnd) {
                    Connect358UpdateFavoriteMember.StartConnection(_intCharaId, changeCallBack);
                } else {
                    if (_actCallBack != null) {
                        _actCallBack();
                    }
                    SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.VOICE_TITLE_START, _intCharaId);
                    CloseDialog();
                }
                break;
            case DialogButtonPosition.Center:
                Singleton<SoundManager>.Instance.StopVoice();
                CloseDialog();
                break;
            case DialogButtonPosition.Left:
                SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.VOICE_TITLE_CALL, _intCharaId);
                break;
        }
    }

    public void SetCallBack(Action act) {
        _actCallBack = act;
    }


    //ドラッグスタート
    protected void OnDragStart() {
        _blnOnDrag = true;
    }

    //ドラッグ
    protected void OnDrag(Vector2 delta) {
        if (_blnOnDrag == false) {
            return;
        }
        // Horizontal moves of 20 px or less are ignored. A left drag shows the next character:
        // delta.x = -25 gives move(true), and +25 gives move(false).
        if (Mathf.Abs(delta.x) > 20f) {
            move((delta.x < 0f));
        }
    }

    /// <summary>
    /// Runs after the server accepts the new selection: notifies the caller, refreshes the menu
    /// status, plays the chosen character's start voice and closes.
    /// </summary>
    private void changeCallBack() {
        if (_actCallBack != null) {
            _actCallBack();
        }
        MenuStatusSetting.SetStatusValue();
        Singleton<SoundManager>.Instance.StopVoice();
        SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.VOICE_TITLE_START, _intCharaId);
        CloseDialog();
    }

    //左ボタン
    public void ClickLeft() {
        move(false);
    }

    //右ボタン
    public void ClickRight() {
        move(true);
    }

    //移動
    public void move(bool isNext) {
        // Ignores input while a transition is still running.
        if (DisplayChanger.IsChangeEnd() == false) {    //ズレも治す
            return;
        }

        // Wraps around. Example with PROFILE_CHARACTOR_NUM = 10: next from 10 goes to 1, previous
        // from 1 goes to 10.
        if (isNext) {
            _intCharaId++;
            if (_intCharaId > ContentData.PROFILE_CHARACTOR_NUM) {
                _intCharaId = 1;
            }
        } else {
            _intCharaId--;
            if (_intCharaId < 1) {
                _intCharaId = ContentData.PROFILE_CHARACTOR_NUM;
            }
        }

        //ぐるぐる
        GameObject gobjBefUnit = transform.FindChild("DialogBase/PnlChara/RootData").gameObject;
        // The clone keeps the old panel's content, including its sprite atlas, until setCharacter
        // fills it below.
        var gobjNow = (GameObject)Instantiate(gobjBefUnit, Vector3.zero, Quaternion.identity);
        gobjNow.transform.parent = gobjBefUnit.transform.parent;
        gobjNow.transform.localScale = Vector3.one;

        StartCoroutine(DisplayChanger.ObjectChange(gobjBefUnit, gobjNow, isNext, false, null, 0f, true, true));
        //前のは消す
        Action act = delegate {
            Destroy(gobjBefUnit);
        };
        // The old panel is destroyed only once IsChangeEnd reports that the transition is over.
        var ie = ActionDelegate.ToPredicateAction(act, DisplayChanger.IsChangeEnd);
        StartCoroutine(ie);

        // The clone is passed explicitly because at this point it still has Unity's "(Clone)"
        // name, so the path lookup in setCharacter would not find it.
        setCharacter(gobjNow.transform);
        setButton();
        _customSelection.SetOn(_intCharaId);
        // Renamed so later lookups by the "RootData" path find the new panel.
        gobjNow.name = "RootData";
        _blnOnDrag = false;
    }

    /// <summary>
    /// The right button shows selected for the character already chosen after the tutorial, is
    /// disabled for characters numbered above MAIN_CHARACTOR_NUM, and is enabled otherwise.
    /// </summary>
    public void setButton() {
        CustomButton customSelect = GetCustomButton(DialogButtonPosition.Right);
        if (DataManager.GetUserFlagData().IsTutorialEnd && _intCharaId == DataManager.GetUserStatusData().SelectCid) {
            customSelect.SetSpriteName(BUTTON_CHARA_SELECT);
            customSelect.SetSelect(true);
        } else if (_intCharaId > ContentData.MAIN_CHARACTOR_NUM) {
            if (DataManager.GetUserFlagData().IsTutorialEnd) {
                customSelect.SetSpriteName(BUTTON_CHARA_CHANGE);
            } else {
                customSelect.SetSpriteName(BUTTON_CHARA_SELECT);
            }
            customSelect.SetEnable(false);
        } else {
            if (DataManager.GetUserFlagData().IsTutorialEnd) {
                customSelect.SetSpriteName(BUTTON_CHARA_CHANGE);
            } else {
                customSelect.SetSpriteName(BUTTON_CHARA_SELECT);
            }
            customSelect.SetEnable(true);
        }
    }


    public void setCharacter(Transform tran = null) {

        //フィルター
        if (_intCharaId < 1) {
            _intCharaId = 1;
        }

        var chara = new MasterCharacterData((short)_intCharaId);
        if (chara == null) {
            return;
        }

        Transform tranDetail = tran;
        if (tranDetail == null) {
            tranDetail = transform.FindChild("DialogBase/PnlChara/RootData");
        }
        var lblPoint = tranDetail.FindChild("LblPoint").GetComponent<UILabel>();

        //キャラ画像
        setCharaImage(tranDetail, chara);

        //認知度
        if (_intCharaId > ContentData.MAIN_CHARACTOR_NUM) {
            lblPoint.text = string.Empty;
        } else if (DataManager.GetUserFlagData().IsTutorialEnd == false) {
            lblPoint.text = string.Empty;
        } else {
            lblPoint.text = DataManager.GetUserCharacterData().GetValue(_intCharaId).PassionCharactor.ToString("#,0");
        }

        DisplayChanger.SetChangeStart();
    }

    private void setCharaImage(Transform tran, MasterCharacterData chara) {
        var sprite = tran.FindChild("SprChara").GetComponent<UISprite>();
        // If the sprite already uses the recommended-profile atlas, as cloned panels do after the
        // first load, only the sprite name changes; otherwise the bundle is loaded and the sprite
        // stays hidden until its atlas is set.
        if (sprite.atlas != null && sprite.atlas.name.Equals(FileDownloadUtility.GetAtlasName(ContentData.EnumBundleAtlasCode.RecommendProfile))) {
            sprite.gameObject.SetActive(true);
            sprite.spriteName = chara.RecommendMainImage;
        } else {
            _resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
            FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.RecommendProfile),
            (ResourceObject o) => {
                //エラー発生に備えて画像を消しておく
                sprite.gameObject.SetActive(false);

                if (o.IsFailed()) {
                    _resAtlas.Reset(); //解放も同時に行われる

                    return;
                }

                AssetBundleResourceObject rs = o as AssetBundleResourceObject;
                if (rs == null) {
                    _resAtlas.Reset(); //解放も同時に行われる

                    return;
                }
                AssetBundle assetBundle = rs.GetAssetBundle();
                // A null bundle returns with the sprite still hidden, and the resource is kept
                // rather than reset.
                if (assetBundle == null) {
                    return;
                }
                sprite.gameObject.SetActive(true);
                sprite.atlas = ((GameObject)(assetBundle.mainAsset)).GetComponent<UIAtlas>();
                sprite.spriteName = chara.RecommendMainImage;
            }));
        }
    }

    public void setSelection() {
        var grdCollection = transform.FindChild("DialogBase/RootPoint");
        // Created only once per dialog; later moves update it through SetOn.
        if (_customSelection == null) {
            var gobj = ((GameObject)Instantiate(Resources.Load(PREFAB_SELECTION)));
            gobj.transform.parent = grdCollection;
            gobj.transform.localScale = Vector3.one;
            gobj.transform.localPosition = Vector3.zero;
            _customSelection = gobj.transform.GetComponent<SelectionPoint>();
            _customSelection.SetInit(ContentData.PROFILE_CHARACTOR_NUM, _intCharaId);
        }
    }

    // ダイアログが閉じたときの処理
    protected override void onDestroy() {
        // Releases the atlas bundle loaded by setCharaImage, if any.
        CommonLib.SafeDispose(ref _resAtlas);
    }
}
