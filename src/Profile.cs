/*
 * Shows the user's profile page: ID, name, recommended character and a list of rows built from
 * user, character, music and weekly-mission data. The list is built one frame after Start by a
 * coroutine, which also stores references to the few rows that change later. Update refreshes the
 * stamina and weekly-mission rows every frame through those references, and SetName, SetChara and
 * UpdateCrystal refresh single rows after dialogs or purchases. A recommended-profile atlas is
 * loaded and held until the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Profile : MonoBehaviour {

    private const string PREFAB_PROFILELIST = "Prefabs/Option/ProfileList";

    /// <summary>
    /// Row references set by addProfileListObject; they stay null until the list coroutine has
    /// built the rows, so code that uses them checks for null first, except UpdateCrystal.
    /// </summary>
    private ProfileList _customStaminaProf;
    private ProfileList _customRecomProf;
    private ProfileList _customChargeCrystalProf;
    private ProfileList _customNoChargeCrystalProf;
    private ProfileList _customWeekryMissionProf;
    /// <summary>
    /// Each entry is {title, body}; an empty body marks a note row and an empty title marks a
    /// continuation of the row above.
    /// </summary>
    private List<string[]> _strList = new List<string[]>();
    private TResourceAutoPtr<AssetBundleResourceObject> _resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

	// Use this for initialization
	void Start () {
        SetData();

        readAtlas();
	}

	// Update is called once per frame
	void Update () {

        // Null until the rows exist, which happens one frame after Start.
        if (_customStaminaProf != null) {
            _customStaminaProf.UpdateData(DataManager.GetUserParameterData().MaxStaminaTime);
        }
      
        if (_customWeekryMissionProf != null) {
            // The remaining time is recomputed before it is read, so the row shows the current
            // value each frame.
            DataManager.GetUserWeekryMissionData().UpdateForLimitTime();
            _customWeekryMissionProf.UpdateData("残りあと " + DataManager.GetUserWeekryMissionData().GetForLimitTime());
        }
	}

    public void SetData() {

		UILabel lblPlayer     = transform.FindChild("SrvProfile/LblIDBody").GetComponent<UILabel>();
        lblPlayer.text = DataManager.GetUserStatusData().Uid.ToString();
        SetName();

        //プロファイル情報（クリスタルの所持数）
        setDetailData();

        //推しメン
        SetChara();
    }


    public void SetName() {
        UILabel lblName     = transform.FindChild("SrvProfile/LblName").GetComponent<UILabel>();
        lblName.text = DataManager.GetUserStatusData().Uname;
    }
    #region プロフィール情報
    /// <summary>
    /// Old rows are removed before new ones are added, so calling this again rebuilds the list
    /// instead of appending to it.
    /// </summary>
    private void setDetailData() {
        var grid = transform.FindChild("SrvProfile/GrdProfile");

        if (grid.childCount > 0) {
            StartCoroutine(gridClear(grid));
        }

        StartCoroutine(addProfileList(grid));
    }

    /// <summary>
    /// The dialog calls SetName back so the name label updates after a change.
    /// </summary>
    public void ClickNameChange() {
        NameChangeDialog dialog = DialogUtil.OpenDialogNameChange();
        dialog.SetCallBack(SetName);
    }
    #endregion

    public void ClickChange() {
        DialogUtil.OpenDialogRecommendChange(SetChara);
    }

    /// <summary>
    /// Returns without changing anything when SelectCid is below 1, meaning no character is
    /// selected.
    /// </summary>
    public void SetChara() {
        if (DataManager.GetUserStatusData().SelectCid < 1) {
            return;
        }
        UISprite sprChara = transform.FindChild("SprChara").GetComponent<UISprite>();
        sprChara.spriteName = DataManager.GetUserStatusData().MasterCharactor.ProfileImage;

        if (_customRecomProf != null) { //編集画面開いてないと発生
            _customRecomProf.UpdateData(DataManager.GetUserStatusData().MasterCharactor.FullName);
        }
    }

    /// <summary>
    /// The first yield lets rows destroyed by gridClear go away before the new ones are created, so
    /// Reposition sees only the new rows.
    /// </summary>
    private IEnumerator addProfileList(Transform grid) {

        yield return null;
        setProfileData();

        for (int idx = 0; idx < _strList.Count; idx++) {
            addProfileListObject(grid, idx);
        }
        grid.GetComponent<UIGrid>().Reposition();

        yield return null;
    }

	private void setProfileData() {
        // Runs before any of the music totals below are read.
        DataManager.GetUserMusicStatusData().CalcCount();

		_strList = new List<string[]>();
        // Row order fixes the indexes that addProfileListObject relies on: 0 stamina, 1 paid
        // crystals, 2 free crystals, 3 note, 4 recommended character, then one row per main
        // character from 5.
        _strList.Add(new string[] { "スタミナMAX回復まであと", DataManager.GetUserParameterData().MaxStaminaTime});
        _strList.Add(new string[] { "有料配布クリスタル数", DataManager.GetUserStatusData().PossessionCrystalCharge.ToString("#,0") + "個"  });
        _strList.Add(new string[] { "無料配布クリスタル数", DataManager.GetUserStatusData().PossessionCrystal.ToString("#,0") + "個"  });
        _strList.Add(new string[] { "クリスタルは有料配布分から先に消費されます。", string.Empty  });
        _strList.Add(new string[] { "推しメン", DataManager.GetUserStatusData().MasterCharactor.FullName  });
        // Adds MAIN_CHARACTOR_NUM rows, starting at character 1.
        for (int idx = 1; idx <= ContentData.MAIN_CHARACTOR_NUM; idx++) {
            _strList.Add(new string[] { DataManager.GetUserCharacterData().GetValue(idx).MasterCharactor.FullName + " 認知度", DataManager.GetUserCharacterData().GetValue(idx).PassionCharactor.ToString("#,0")});
        }
		_strList.Add(new string[] { "通算ログイン日数", DataManager.GetUserStatusData().CountLoginBonus.ToString("#,0") + "日"  });
        _strList.Add(new string[] { "総プレイ回数", DataManager.GetUserMusicStatusData().AllCountPlay.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "フルコンボ達成数", DataManager.GetUserMusicStatusData().AllNumFullCombo.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "SSランククリア数", DataManager.GetUserMusicStatusData().AllCountClearSS.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "Sランククリア数", DataManager.GetUserMusicStatusData().AllCountClearS.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "Aランククリア数", DataManager.GetUserMusicStatusData().AllCountClearA.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "Bランククリア数", DataManager.GetUserMusicStatusData().AllCountClearB.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "Cランククリア数", DataManager.GetUserMusicStatusData().AllCountClearC.ToString("#,0") + "回"  });
        _strList.Add(new string[] { "Dランククリア数", DataManager.GetUserMusicStatusData().AllCountClearD.ToString("#,0") + "回" });
        _strList.Add(new string[] { "最高得点・楽曲", DataManager.GetUserMusicStatusData().MaxScoreMusic.ToString("#,0") + "点"  });
        _strList.Add(new string[] { string.Empty, DataManager.GetUserMusicStatusData().MaxScoreMusicMaster.Title });
        _strList.Add(new string[] { "最高コンボ数・楽曲", DataManager.GetUserMusicStatusData().MaxComboMusic.ToString("#,0") + "コンボ"  });
        _strList.Add(new string[] { string.Empty, DataManager.GetUserMusicStatusData().MaxComboMusicMaster.Title });
        _strList.Add(new string[] { "最高プレイ回数・楽曲", DataManager.GetUserMusicStatusData().MaxCountMusic.ToString("#,0") + "回"  });
        _strList.Add(new string[] { string.Empty, DataManager.GetUserMusicStatusData().MaxCountMusicMaster.Title });
        UserWeekryMissionData weekMissionData = DataManager.GetUserWeekryMissionData();
        _strList.Add(new string[] { "週間チャレンジ", DataManager.GetUserWeekryMissionData().GetClassName() });
        _strList.Add(new string[] { string.Empty, DataManager.GetUserWeekryMissionData().GetNextPointStr()});
        // Updates the remaining time just before it is read, so the first display matches what
        // Update will show.
        DataManager.GetUserWeekryMissionData().UpdateForLimitTime(); //初期表示用の一瞬だけ差が出るのを防ぐ。
        _strList.Add(new string[] { string.Empty, "残りあと " + DataManager.GetUserWeekryMissionData().GetForLimitTime()});
	}

    /// <summary>
    /// Rows are created in _strList order, and their index decides which field keeps a reference
    /// for later updates.
    /// </summary>
    private void addProfileListObject(Transform grid, int idx) {
        var gobj = ((GameObject)Instantiate(Resources.Load(PREFAB_PROFILELIST)));
        gobj.transform.parent = grid;
        gobj.transform.localScale = Vector3.one;
        gobj.transform.localPosition = Vector3.zero;
        var prof = gobj.transform.GetComponent<ProfileList>(); 
        prof.SetData(_strList[idx][0], _strList[idx][1]);
        if (idx == 0) {
            _customStaminaProf = prof;
        } else if (idx == 1) {
            _customChargeCrystalProf = prof;
        } else if (idx == 2) {
            _customNoChargeCrystalProf = prof;
        } else if (idx == 4) {
            _customRecomProf = prof;
        } else if (idx == 28) {
            _customWeekryMissionProf = prof;
        }
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount stays the same during the
    /// loop; SetActive(false) hides each row at once.
    /// </summary>
    private IEnumerator gridClear(Transform grid) {

        for (int idx = 0; idx < grid.childCount; idx++) {
            var gobj = grid.GetChild(idx).gameObject;
            gobj.SetActive(false);
            Destroy(gobj);
        }
        yield return null;
    }

    /// <summary>
    /// Must run only after the list has been built; before that both row fields are null.
    /// </summary>
    public void UpdateCrystal() {
        _customChargeCrystalProf.UpdateData(DataManager.GetUserStatusData().PossessionCrystalCharge.ToString("#,0") + "個");
        _customNoChargeCrystalProf.UpdateData(DataManager.GetUserStatusData().PossessionCrystal.ToString("#,0") + "個");
    }

    /// <summary>
    /// The callback is empty; the atlas is only held in _resAtlas until OnDestroy disposes it.
    /// </summary>
    private void readAtlas() {
        _resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
        FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.RecommendProfile),
        (ResourceObject o) => {
        }));
    }

    void OnDestroy() {
        CommonLib.SafeDispose(ref _resAtlas);
    }
}
