/*
 * Decides whether a tutorial should run by reading a per-tutorial flag through WrapPPrefs.
 * TutorialCheckAndGo stores FLAG_OPEN before opening the tutorial dialog, so each tutorial opens
 * once until its flag is cleared. TutorialFlgUpdate marks five tutorials as seen or clears them,
 * and in both cases deletes every EnumTutorialScore key.
 */
using System;
using UnityEngine;
using PlayerPrefsWrapper;

public class TutorialUtility
{
    /// <summary>
    /// Resource path of the dialog prefab passed to DialogUtil.OpenDialog.
    /// </summary>
    private const string PREFAB_TUTORIAL_DIALOG = "Prefabs/Menu/MenuTutorialDialog";

    /**
     * @brief フラグがONの場合に返される値
     */
    private const int FLAG_OPEN = 0x01;

    /**
     * @brief 指定チュートリアルを起動するか確認する.
     * @param type チュートリアル内容
     * @return true 起動しない false 起動する
     */
    private static bool IsTutorialEnd(PlayerPrefsWrapper.EnumTutorial type)
    {
        // Returns true only when the key exists and holds exactly 1. A missing key, which GetInt
        // reports as Int32.MinValue, or any other number counts as not done, so the tutorial will
        // start.
        bool hasData = false;
        //指定チュートリアルのキーから、FLAG値を取得する
        int status = WrapPPrefs.GetInt(type, out hasData);
        //チュートリアルOPENフラグか判定し、該当する場合trueを返す
        return hasData && (status == FLAG_OPEN);
    }

    /**
     * @brief 指定したチュートリアル起動時に使用する.
     * @param type チュートリアル内容
     * @param act チュートリアル終了時に行う独自処理
     * @detail 処理は、現時点でFLAGを立て、指定チュートリアルを起動し、
     * 引数で指定された処理をダイアログに渡す。
     */
    private static void goTutorial(PlayerPrefsWrapper.EnumTutorial type, Action act)
    {
        //チュートリアルの状態を立てる
        WrapPPrefs.SetInt(type, FLAG_OPEN);
        //ダイアログを開き、パラメータを格納する
        MenuTutorialDialog dialog = DialogUtil.OpenDialog<MenuTutorialDialog>(PREFAB_TUTORIAL_DIALOG);
        // The flag was stored before the dialog opened, so a tutorial left part-way still counts
        // as seen at the next check.
        dialog.SetParameter(type, act);

    }

    /**
     * @brief 指定チュートリアルが未実施であれば起動する。
     * @return 起動したらtrue
     */
    public static bool TutorialCheckAndGo(PlayerPrefsWrapper.EnumTutorial type, Action act = null)
    {
        // Example: the first call for LIVE finds no key, opens the dialog and returns true. A
        // second call finds 1 and returns false without opening anything.
        if (!IsTutorialEnd(type))
        {
            goTutorial(type, act);
            return true;
        }
        return false;
    }

    /**
     * @brief チュートリアルのフラグを一括で設定または削除する。
     */
    public static void TutorialFlgUpdate(bool IsEnd)
    {
        // True marks COSTUME, GOODS, SHOP, HOME and LIVE as seen. False deletes those keys so the
        // tutorials run again. The METHOD flag is left as it is in both branches.
        if (IsEnd)
        {
            WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumTutorial.COSTUME, FLAG_OPEN);
            WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumTutorial.GOODS, FLAG_OPEN);
            WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumTutorial.SHOP, FLAG_OPEN);
            WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumTutorial.HOME, FLAG_OPEN);
            WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumTutorial.LIVE, FLAG_OPEN);
        }
        else
        {
            WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorial.COSTUME);
            WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorial.GOODS);
            WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorial.SHOP);
            WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorial.HOME);
            WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorial.LIVE);
        }
        //スコアのキーを全て削除
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_CID);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_PID);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.COSTUME_ID);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_1);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_2);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_3);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_4);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_5);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_6);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_1);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_2);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_3);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_4);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_5);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_6);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_1);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_2);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_3);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_4);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_5);
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_6);
        // With the lines above, all 22 EnumTutorialScore keys are deleted whichever branch ran,
        // clearing both PlayerPrefs and the wrapper's caches.
        WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumTutorialScore.RANK);
    }
}
