/*
 * Creates and configures the game's dialogs and provides small helpers for finding child widgets,
 * tinting them and wiring button events. Prefab dialogs go through OpenDialog, which reuses an
 * instance already in the scene unless overlapping is requested. Generic message dialogs are built
 * from scratch by OpenDefaultDialog, with the single, double and triple button wrappers and the
 * error, complete and confirm presets layered on top. Several flows chain dialogs with server
 * requests. Buying crystals first asks for age confirmation and remembers the answer. List
 * extension spends a crystal or redirects to the purchase flow. The server callbacks check for
 * errors before anything further happens.
 */
using UnityEngine;
using System;

public static class DialogUtil
{
    /// <summary>
    /// Resources paths of the prefab dialogs opened through OpenDialog.
    /// </summary>
    private const string PREFAB_RECOMMEND = "Prefabs/Option/RecommendChange"; //おすすめ設定確認
    private const string PREFAB_NAMECHANGE = "Prefabs/Option/NameChangeDialog"; //名前変更ダイアログ
    private const string PREFAB_BUYCRYSTAL = "Prefabs/Menu/BuyCrystalDialog"; //クリスタル購入ダイアログ
    private const string PREFAB_USESTATUS = "Prefabs/Collection/UseStatusDialog"; //ステータス使用Dialog

    /// <summary>
    /// ダイアログを開く
    /// </summary>
    /// <returns>The dialog.</returns>
    /// <param name="prefabName">Prefab name.</param>
    /// <param name="overlapping">二重に開く場合はTrue.</param>
    /// <typeparam name="Type">The 1st type parameter.</typeparam>
    public static Type OpenDialog<Type>(string prefabName, bool overlapping = false) where Type : class
    {
        // すでにインスタンス化されている場合で、二重に開かない場合はインスタンスを返却して抜ける
        if (!overlapping)
        {
            // Returns whichever instance Unity finds first, so callers that go on to configure the
            // result reconfigure the existing dialog.
            Type ret = Component.FindObjectOfType(typeof(Type)) as Type;
            if (ret != null)
                return ret;
        }

        // Loads the prefab from a Resources folder and instantiates a fresh copy; the result is
        // null when the copy has no Type component.
        GameObject obj = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
        if (obj != null)
        {
            return obj.GetComponent(typeof(Type)) as Type;
        }

        return null;
    }

    /// <summary>
    /// 確認ダイアログを開く
    /// </summary>
    /// <returns>The dialog.</returns>
    /// <param name="gameObjectName">Game object name.</param>
    /// <param name="title">Title.</param>
    /// <param name="msg">Message.</param>
    /// <param name="openAnim">Open anim.</param>
    /// <param name="closeAnim">Close anim.</param>
    /// <param name="height">Height.</param>
    /// <param name="type">Type.</param>
    /// <param name="buttonText1">Button text1.</param>
    /// <param name="buttonText2">Button text2.</param>
    /// <param name="buttonText3">Button text3.</param>
    /// <param name="actClick">Act click.</param>
    /// <param name="actClose">Act close.</param>
    /// <param name="notesPosY">Notes position y.</param>
    /// <param name="notes">Notes.</param>
    public static DefaultDialog OpenDefaultDialog(
        string gameObjectName, string title,
        string msg, bool openAnim, bool closeAnim,
        int height, DialogButtonType type,
        string buttonText1, string buttonText2, string buttonText3,
        Action<DialogBase, GameObject, DialogButtonPosition> actClick = null, Action<DialogBase, object> actClose = null,
        float notesPosY = 0.0f, string notes = "")
    {
        // This dialog has no prefab: an empty object named gameObjectName gets a DefaultDialog
        // component, and every argument is copied into its fields before it is returned.
        GameObject obj = new GameObject(gameObjectName);
        if (obj == null)
        {
            return null;
        }

        DefaultDialog dialog = obj.AddComponent<DefaultDialog>();
        if (dialog != null)
        {
            dialog.m_blnOpeningAnim = openAnim;
            dialog.m_blnClosingAnim = closeAnim;
            dialog.m_strTitle = title;
            dialog.m_strMsg = msg;
            dialog.m_strButton1 = buttonText1;
            dialog.m_strButton2 = buttonText2;
            dialog.m_strButton3 = buttonText3;
            dialog.m_intDialogHeight = height;
            dialog.m_enumButtonType = type;
            dialog.m_actButtonClick = actClick;
            dialog.m_actCloseDialog = actClose;
            dialog.m_fltNotesPosY = notesPosY;
            dialog.m_strNotes = notes;

            return dialog;
        }
        else
        {
            //エラーなので破棄する
            if (obj != null)
            {
                // Removes the empty object so a failed setup leaves nothing behind in the scene.
                GameObject.Destroy(obj);
            }
        }

        return null;
    }

    public static DefaultDialog OpenDefaultDialogSingleButton(
        string gameObjectName, string title,
        string msg, int height,
        string buttonText1, Action<DialogBase, GameObject, DialogButtonPosition> actClick = null, Action<DialogBase, object> actClose = null,
        float notesPosY = 0.0f, string notes = "")
    {
        // Both animations are on and the unused button texts are empty; the double wrapper does
        // the same for its third text.
        return OpenDefaultDialog(
            gameObjectName, title, msg, true, true, height, DialogButtonType.Single,
            buttonText1, string.Empty, string.Empty, actClick, actClose, notesPosY, notes);
    }

    public static DefaultDialog OpenDefaultDialogDoubleButton(
        string gameObjectName, string title,
        string msg, int height,
        string buttonText1, string buttonText2, Action<DialogBase, GameObject, DialogButtonPosition> actClick = null, Action<DialogBase, object> actClose = null,
        float notesPosY = 0.0f, string notes = "")
    {
        return OpenDefaultDialog(
            gameObjectName, title, msg, true, true, height,
            DialogButtonType.Double, buttonText1, buttonText2, string.Empty, actClick, actClose, notesPosY, notes);
    }

    public static DefaultDialog OpenDefaultDialogTripleButton(
        string gameObjectName, string title,
        string msg, int height,
        string buttonText1, string buttonText2, string buttonText3, Action<DialogBase, GameObject, DialogButtonPosition> actClick = null, Action<DialogBase, object> actClose = null)
    {
        // No notes are passed, so OpenDefaultDialog's defaults for the notes position and text
        // apply.
        return OpenDefaultDialog(
            gameObjectName, title, msg, true, true, height,
            DialogButtonType.Triple, buttonText1, buttonText2, buttonText3, actClick, actClose);
    }

    /// <summary>
    /// エラーダイアログを開く
    /// </summary>
    /// <returns>The error.</returns>
    /// <param name="title">Title.</param>
    /// <param name="msg">Message.</param>
    /// <param name="actOK">Act OK.</param>
    public static DefaultDialog OpenDefaultDialogError(string title, string msg, Action actOK = null)
    {
        // Release all screen locks so that the dialog buttons can be clicked
        ScreenLockAll.AllEnd();

        // Only the Center button is handled. It runs actOK before closing, so the callback runs
        // while the dialog is still open. The close callback is an empty lambda rather than null.
        return OpenDefaultDialogSingleButton(
            "gobjError", title, msg, 350, string.Empty, ((DialogBase dialog, GameObject obj, DialogButtonPosition pos) =>
        {
            switch (pos)
            {
                case DialogButtonPosition.Center:
                    if (actOK != null) { actOK(); }
                    dialog.CloseDialog();
                    break;
            }
        }), ((DialogBase dialog, object value) => { }));
    }

    /// <summary>
    /// 完了ダイアログを開く
    /// </summary>
    /// <returns>The error.</returns>
    /// <param name="title">Title.</param>
    /// <param name="msg">Message.</param>
    /// <param name="actOK">Act OK.</param>
    public static DefaultDialog OpenDefaultDialogComplete(string title, string msg, Action actOK = null, int height = 350)
    {
        // Handles buttons the same way as the error dialog, but leaves screen locks as they are
        // and lets the caller change the height.
        return OpenDefaultDialogSingleButton(
            "gobjComplete", title, msg, height, string.Empty, ((DialogBase dialog, GameObject obj, DialogButtonPosition pos) =>
        {
            switch (pos)
            {
                case DialogButtonPosition.Center:
                    if (actOK != null) { actOK(); }
                    dialog.CloseDialog();
                    break;
            }
        }), ((DialogBase dialog, object value) => { }));
    }

    /// <summary>
    /// 確認ダイアログを開く
    /// </summary>
    /// <returns>The error.</returns>
    /// <param name="title">Title.</param>
    /// <param name="msg">Message.</param>
    /// <param name="actOK">Act OK.</param>
    public static DefaultDialog OpenDefaultDialogConfirm(string title, string msg, Action actOK, Action actCancel = null)
    {
        // Right confirms and Left cancels; the dialog closes after whichever callback runs, and
        // also on any other button position.
        return OpenDefaultDialogDoubleButton(
            "gobjComplete", title, msg, 350, string.Empty,string.Empty, ((DialogBase dialog, GameObject obj, DialogButtonPosition pos) =>
        {
            switch (pos)
            {
                case DialogButtonPosition.Right:
                    if (actOK != null) { actOK(); }
                    break;
                case DialogButtonPosition.Left:
                    if (actCancel != null) { actCancel(); }
                    break;
            }
                dialog.CloseDialog();
        }), ((DialogBase dialog, object value) => { }));
    }

    /// <summary>
    /// ダイアログインスタンスを返却する
    /// </summary>
    /// <returns>The dialog.</returns>
    /// <typeparam name="Type">The 1st type parameter.</typeparam>
    public static Type GetDialog<Type>() where Type : class
    {
        // Returns null when no such object is found.
        Type obj = Component.FindObjectOfType(typeof(Type)) as Type;
        return obj;
    }

    /// <summary>
    /// Set the color of parent's UISprite and LabelExtension components.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="color">Color.</param>
    public static void SetColor(Transform parent, Color color)
    {
        // Textures are not included; SetColorTexture covers them separately.
        SetColorSprite(parent, color);
        SetColorLabel(parent, color);
    }

    /// <summary>
    /// Set the color of parent's UISprite components.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="color">Color.</param>
    public static void SetColorSprite(Transform parent, Color color)
    {
        if (parent == null)
        {
            return;
        }

        // The true argument includes inactive children, and the parent's own components are
        // included as well.
        UISprite[] comps = parent.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sprite in comps)
        {
            // Colors are multiplied, not assigned, so repeated calls compound: tinting twice with
            // a 0.5 gray leaves a quarter of the original brightness, while multiplying by white
            // changes nothing.
            sprite.color *= color;
        }
    }

    /// <summary>
    /// Set the color of parent's LabelExtension components.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="color">Color.</param>
    public static void SetColorLabel(Transform parent, Color color)
    {
        if (parent == null)
        {
            return;
        }

        LabelExtension[] comps = parent.GetComponentsInChildren<LabelExtension>(true);
        foreach (LabelExtension label in comps)
        {
            label.color *= color;
            // The effect color is tinted only when an effect is drawn.
            if (label.effectStyle != UILabel.Effect.None)
            {
                label.effectColor *= color;
            }
        }
    }

    /// <summary>
    /// Set the color of parent's UITexture components.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="color">Color.</param>
    public static void SetColorTexture(Transform parent, Color color)
    {
        if (parent == null)
        {
            return;
        }

        UITexture[] comps = parent.GetComponentsInChildren<UITexture>(true);
        foreach (UITexture sprite in comps)
        {
            sprite.color *= color;
        }
    }

    /// <summary>
    /// ボタンにEventDelegateをセットする
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="objName">Object name.</param>
    /// <param name="click">Click.</param>
    /// <param name="longTap">Long tap.</param>
    public static void SetButtonClickEvent(Transform parent, string objName, EventDelegate click, EventDelegate longTap = null)
    {
        // FindChild matches a direct child by name or a slash-separated path; a missing child is
        // silently ignored, as is a child without CustomButton.
        Transform obj = parent.FindChild(objName);
        if (obj == null)
        {
            return;
        }

        CustomButton button = obj.GetComponent<CustomButton>();
        if (button != null)
        {
            if (click != null){
                // Delegates are added, not replaced, so calling this twice on one button registers
                // the handler twice.
                button.onClick.Add(click);
            }
                
            if (longTap != null)
            {
                button.onLongTap.Add(longTap);
            }
        }
    }

    /// <summary>
    /// Labelを取得
    /// </summary>
    /// <returns>The label.</returns>
    /// <param name="parent">Parent.</param>
    /// <param name="objName">Object name.</param>
    public static LabelExtension GetLabel(GameObject parent, string objName)
    {
        // Returns null both when the child is missing and when it has no LabelExtension.
        Transform value = parent.transform.FindChild(objName);
        if (value == null)
        {
            return null;
        }
        else
        {
            return value.GetComponent<LabelExtension>();
        }
    }

    /// <summary>
    /// Gets the select component.
    /// </summary>
    /// <returns>The select component.</returns>
    /// <param name="parent">Parent.</param>
    /// <param name="objName">Object name.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T GetSelectComponent<T>(GameObject parent, string objName) where T : Component
    {
        // As with GetLabel, null covers both a missing child and a child without a T component.
        Transform value = parent.transform.FindChild(objName);
        if (value == null)
        {
            return null;
        }
        else
        {
            return value.GetComponent<T>();
        }
    }

    /// <summary>
    /// Opens the dialog crystal buy.
    /// </summary>
    public static void OpenDialogCrystalBuy(Action ondestory = null)
    {
        bool success;
        // success is false when the preference could not be read; that case and a stored 0 both
        // mean confirmation is still needed.
        int val = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumShop.AGE_VERIFICATION, out success);
        if (!success || val == 0)
        {
            OpenDefaultDialogDoubleButton("gobjAge", "年齢確認",
                                          "\n18歳未満の方がクリスタルを購入する場合\n親権者(おとうさんおかあさん)の\n承諾(おゆるし)が必要です。\n承諾(おゆるし)を得ましたか？", 400,
                                          "ButtonYes", "ButtonNo", ((DialogBase dialog, GameObject obj, DialogButtonPosition pos) =>
            {
                switch (pos)
                {
                    case DialogButtonPosition.Right:
                        // Right is the yes button. The answer is stored as 1, so later calls skip
                        // this question and go straight to the purchase dialog.
                        PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumShop.AGE_VERIFICATION, 1);
                        OpenDialogCrystalBuyMain(ondestory);
                        break;
                }
                // Every button closes the confirmation; for the No button that is all that
                // happens.
                dialog.CloseDialog();
            }));
        }
        else
        {
            OpenDialogCrystalBuyMain(ondestory);
        }
    }

    public static void OpenDialogCrystalBuyMain(Action ondestory = null)
    {
        // Reuses an open purchase dialog if one exists, then hands it the destroy callback.
        BuyCrystalDialog dialog = OpenDialog<BuyCrystalDialog>(PREFAB_BUYCRYSTAL);
        dialog.SetOnDestroy(ondestory);
    }

    public static void OpenDialogRestore()
    {
        // The completion dialog opens only in the connection's callback, after the request has
        // run, because it reads the restore code from DataManager.
        Connect403SignifyIssueKeepCode.StartConnection(() =>
        {
            OpenDialogRestoreComp();
        });
    }

    private static DefaultDialog OpenDialogRestoreComp()
    {
        // The code sits in the message between a color tag and its [-] closing tag; the height of
        // 600 fits the longer text.
        return OpenDefaultDialogComplete("引き継ぎコード発行",
                                  "\n\n他の端末へプレイしていたデータを引き継ぐ\nことができます。\n下のコードを引き継ぐ端末の入力画面で\n入力して下さい。\n\n[FFFF00]" +
                                  DataManager.GetUserRestoreData().RestoreCode + "[-]\n\n※発行された引き継ぎコードは、\n36時間有効です。", null, 600);
    }

    public static RecommendChange OpenDialogRecommendChange(Action act = null)
    {
        // Reuses any open RecommendChange dialog, so a second call configures that same instance
        // again.
        RecommendChange dialog = OpenDialog<RecommendChange>(PREFAB_RECOMMEND);
        dialog.SetCallBack(act);
        return dialog;
    }

    public static NameChangeDialog OpenDialogNameChange(int selectCid = 0)
    {
        // Like the recommend dialog, an already open name change dialog is reused and given the
        // new selection.
        NameChangeDialog dialog = OpenDialog<NameChangeDialog>(PREFAB_NAMECHANGE);
        dialog.SetSelectIdRank(selectCid);
        return dialog;
    }

    /// <summary>
    /// ステータスを預かっているダイアログ
    /// </summary>
    /// <returns>The use status dialog.</returns>
    /// <param name="title">Title.</param>
    /// <param name="msg">Message.</param>
    /// <param name="type">Type.</param>
    /// <param name="value">Value.</param>
    /// <param name="okAct">Ok act.</param>
    /// <param name="canAct">Can act.</param>
    public static UseStatusDialog OpenUseStatusDialog(string title, string msg, UseStatusDialog.VALUE_TYPE type, int value, Action okAct, Action canAct = null)
    {
        // overlapping is true, so each call instantiates a new dialog even while another one is
        // open.
        UseStatusDialog useDialog = OpenDialog<UseStatusDialog>(PREFAB_USESTATUS, true);
        useDialog.SetData(title, msg, type, value, okAct, canAct);
        return useDialog;
    }

    /// <summary>
    /// リスト拡張ダイアログを開く
    /// </summary>
    public static UseStatusDialog OpenDialogListExtension(bool isGoods = false)
    {
        string title = "衣装リスト拡張";
        string listname = "衣装リスト";
        // num is display text only; listExtensionOK starts the request with 1.
        string num = "3";

        if (isGoods == true)
        {
            title = "推しグッズボックス拡張";
            listname = "推しグッズボックス";
            num = "10";
        }

        // The dialog is told the action costs one crystal; OK leads to listExtensionOK, and cancel
        // has no action.
        return OpenUseStatusDialog(title, "\nクリスタルを１つ使って" + listname + "を\n" + num + "個 拡張しますか？",
                                   UseStatusDialog.VALUE_TYPE.CRYSTAL, 1, () =>
        {
            listExtensionOK(isGoods);
        });
    }

	private static void listExtensionOK(bool isGoods = false)
	{
        // Without a crystal, no request is sent; the purchase flow, with its age confirmation,
        // opens instead.
        if (!DataManager.GetUserStatusData().IsExistCrystal())
		{
            OpenDialogCrystalBuy(null);

		}else{
            if (isGoods == true)
            {
                // Each request has its own callback, which checks that request's error state.
                Connect357UpdateExpandGoodsBox.StartConnection(1, listGoodsExtensionCallback);
            }
            else
            {
                Connect356UpdateExpandCostumeBox.StartConnection(1, listCostumeExtensionCallback);
            }
		}
	}

    /// <summary>
    /// 衣装リスト拡張後のCallback
    /// </summary>
    private static void listCostumeExtensionCallback()
    {
        // False means the error has already been reported, so the method returns without
        // refreshing or showing anything.
        if (!ConnectErrorCheckUtility.Check356Error())
        {
            // エラーが発生したので抜ける(内部でエラーダイアログを出力しているので、何もせず抜ける)
            return;
        }
        //念のためオブジェクト作り直す
        MenuStatusSetting.SetStatusValue();

        // The completion dialog uses the default height and no OK action.
        OpenDefaultDialogComplete("衣装リスト拡張完了", "\n\n衣装リストの拡張が完了しました。");
    }

    /// <summary>
    /// 推しグッズボックス拡張後のCallback
    /// </summary>
    private static void listGoodsExtensionCallback()
    {
        // Same sequence as the costume callback, using the goods request's error check.
        if (!ConnectErrorCheckUtility.Check357Error())
        {
            // エラーが発生したので抜ける(内部でエラーダイアログを出力しているので、何もせず抜ける)
            return;
        }

        //念のためオブジェクト作り直す
        MenuStatusSetting.SetStatusValue();

        OpenDefaultDialogComplete("推しグッズボックス拡張完了", "\n\n推しグッズボックスの拡張が完了しました。");
    }

    /// <summary>
    /// OKを押せばクリスタルスタミナ回復するダイアログ
    /// </summary>
    /// <returns>The data dialog.</returns>
    public static UseStatusDialog OpenStaminaRecoveryDialog(Action actOK)
    {
        return OpenUseStatusDialog(string.Empty, "クリスタルを1つ使って\nスタミナを回復しますか？",
                                   UseStatusDialog.VALUE_TYPE.CRYSTAL, 1, () =>
        {
            // Runs only after the user presses OK. actOK runs only when the request's error check
            // passes, so a failed request ends here after its own error dialog.
            Connect354UpdateUseCristal.StartConnection(1, 1, () =>
            {
                if (!ConnectErrorCheckUtility.Check354Error())
                {
                    // エラーが発生したので抜ける(内部でエラーダイアログを出力しているので、何もせず抜ける)
                    return;
                }

                if (actOK != null)
                {
                    actOK();
                }
            }, true);
        });
    }
}
