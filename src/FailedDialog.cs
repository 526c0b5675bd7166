/*
 * Two-button OK and Cancel dialog with fixed Japanese message and notes texts, which also shows
 * the player's current crystal total in its own label.
 */
using System;
using UnityEngine;

public class FailedDialog : DialogBase
{
    public FailedDialog()
    {
    }
    
    protected override void initialization()
    {
        _strTitle = String.Empty;
        _strMsg = "クリスタル1個を使ってコンティニューしますか？";
        _strButton1 = BUTTON_OK;
        _strButton2 = BUTTON_CANCEL;
        _intDialogHeight = 390;
        _enumButtonType = DialogButtonType.Double;
        _fltNotesPosY = 40f;
        _strNotes = "※失敗した箇所からスタートできます。\n※諦めると、このライブでの報酬は受け取れません。";
        
        // SetLabel depends on Awake having moved this prefab's children under the frame named
        // DialogBase. No click handler is set here, so the caller supplies m_actButtonClick.
        SetLabel();
    }
    
    public void SetLabel()
    {
        Transform trnCrystal = this.transform.FindChild( "DialogBase/DialogRoot/SprCrystalBG/LblCrystal" );
        if ( trnCrystal != null )
        {
            LabelExtension lblCrystal = trnCrystal.GetComponent<LabelExtension>();
            if ( lblCrystal != null )
            {
                lblCrystal.text = CommonLib.ToStringWithComma( DataManager.GetUserStatusData().PossessionCrystalSum, String.Empty, String.Empty );
            }
        }
    }
}
