/*
 * Confirmation step after a character is picked in RankingSelectDialog. SetChara shows the chosen
 * character and stores the id and the two callers. On confirm, it registers that character for the
 * current ranking and then closes itself and the selection dialog and refreshes the Home ranking
 * header. SetChara must run before the confirm button is used.
 */
using System;
using UnityEngine;
using CommonData;

public class RankingSelectConfirmDialog : DialogBase
{
    private const string PREFAB_RANKING_CHARA = "Prefabs/Home/RankingSelectCharacter";
    private RankingSelectDialog _customParent;
    private Home _customHome;
    private int _intChara;

    protected override void initialization()
    {
        _intDialogHeight = 600;
        _strTitle = "メンバー選択";
        _strMsg = "\nあなたがランキングに\n参加するメンバーは";
        _enumButtonType = DialogButtonType.Double;
    }
    protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
    {
        switch (pos)
        {
            case DialogButtonPosition.Left:
                CloseDialog();
                break;
            case DialogButtonPosition.Right:
                // The ranking id comes from entry 0 of the user ranking data. If that entry is
                // null, this throws.
                int rankingId = DataManager.GetUserRankingData().GetRanking(0).NoRanking;
                Connect303UpdateRankingMember.StartConnection(rankingId, _intChara, OKCallback);
                break;
        }
    }

    private void OKCallback()
    {
        // If the error check fails, both dialogs stay open and the header is not refreshed.
        if (!ConnectErrorCheckUtility.Check303Error())
        {
            return;
        }
        CloseDialog();
        // Closes the selection dialog too, so the user goes straight back to Home.
        _customParent.CloseDialog();
        _customHome.SetRankingHeader(false);
    }

    protected override void onDestroy()
    {
    }
    public void SetChara(int chara, RankingSelectDialog parent, Home home)
    {
        Transform tranCharaList = base.transform.FindChild("DialogBase/RootChara");
        // The character preview uses the same prefab as the selection grid, with no click handler.
        GameObject obj = Instantiate(Resources.Load(PREFAB_RANKING_CHARA)) as GameObject;
        obj.transform.parent = tranCharaList;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        var ChaSel = obj.transform.GetComponent<RankingSelectCharacter>();
        ChaSel.SetData(chara);
        _intChara = chara;
        _customParent = parent;
        _customHome = home;
    }
}
