/*
 * Selection dialog that fills a grid with one entry per main character. The ids run from 1 to
 * ContentData.MAIN_CHARACTOR_NUM. Tapping one opens RankingSelectConfirmDialog with this dialog
 * and the Home screen. The grid is built in a coroutine that repositions it and, one frame later,
 * tells the menu fade manager its work is done. SetHome must be called before any character is
 * tapped.
 */
using System;
using System.Collections;
using UnityEngine;
using CommonData;

public class RankingSelectDialog : DialogBase
{
    private const string PREFAB_RANKING_CHARA = "Prefabs/Home/RankingSelectCharacter";
    private const string PREFAB_RANKING_SELCONFDIALOG = "Prefabs/Home/RankingSelectConfirmDialog";

    private Home _customHome;

    protected override void initialization()
    {
        _intDialogHeight = 600;
        _strTitle = "メンバー選択";
        _strMsg = string.Empty;
        _strButton1 = BUTTON_CANCEL;
        _enumButtonType = DialogButtonType.Single;

        // The grid is started from initialization, so it is built before any caller has a chance
        // to call SetHome.
        setRanking();
    }

    protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
    {

        switch (pos)
        {
            case DialogButtonPosition.Center:
                CloseDialog();
                break;
        }
    }


    public void SetHome(Home home)
    {
        _customHome = home;
    }

    private void clickChara(int chara)
    {
        RankingSelectConfirmDialog dlg = DialogUtil.OpenDialog<RankingSelectConfirmDialog>(PREFAB_RANKING_SELCONFDIALOG);
        // The confirm dialog is given this dialog so it can close it after a successful
        // registration.
        dlg.SetChara(chara, this, _customHome);

    }

    private void setRanking()
    {
        Transform tranChara = base.transform.FindChild("DialogBase/GrdChara");
        StartCoroutine(addRankingChara(tranChara));
    }

    private IEnumerator addRankingChara(Transform grid)
    {
        // Character ids start at 1. With MAIN_CHARACTOR_NUM at 5, for example, entries 1 to 5 are
        // made.
        for (int cntChara = 1; cntChara < ContentData.MAIN_CHARACTOR_NUM + 1; ++cntChara)
        {
            addRankingCharaObject(grid, cntChara);
        }
        grid.GetComponent<UIGrid>().Reposition();
        // Waits one frame after Reposition before telling the fade manager it is done.
        yield return null;
        Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
    }

    private void addRankingCharaObject(Transform grid, int idx)
    {
        GameObject obj = Instantiate(Resources.Load(PREFAB_RANKING_CHARA)) as GameObject;
        obj.transform.parent = grid;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        var ChaSel = obj.transform.GetComponent<RankingSelectCharacter>();
        // idx is a parameter, so each entry's delegate keeps its own character id. A for-loop
        // variable captured in the loop body would be shared by every delegate.
        System.Action selectChara = () =>
        {
            clickChara(idx);
        };

        ChaSel.SetData(idx, new EventDelegate(() => { selectChara(); }));
    }
}
