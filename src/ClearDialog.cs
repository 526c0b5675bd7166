/*
 * Shows the clear dialog, whose two buttons under DialogRoot report through m_actClick:
 * EvtFlashback sends Left and EvtResult sends Right. m_blnEyeContact must be set before
 * initialization runs. When it is false, the flashback button is disabled instead of wired.
 */
using System;
using UnityEngine;

public class ClearDialog : DialogBase
{
	public Action<DialogButtonPosition>			m_actClick;
	public bool									m_blnEyeContact;

	protected override void initialization()
	{
		_strTitle = "CLEAR!";
		_intDialogHeight = 500;

		Transform tranDialogRoot = this.transform.FindChild("DialogBase/DialogRoot");

		//	遭遇していない場合はボタンを無効化
		if (m_blnEyeContact) {
			DialogUtil.SetButtonClickEvent
				(tranDialogRoot
			 ,	"EvtFlashback"
			 ,	new EventDelegate(() => {
				// m_actClick is read when the button is clicked, so it may be assigned after
				// initialization; if it is null, the click is ignored.
				if ( m_actClick != null ) m_actClick(DialogButtonPosition.Left);
			})
			 ,	null);
		} else {
			Transform	tranButton = tranDialogRoot.FindChild("EvtFlashback");
			if (tranButton != null) {
				CustomButton	btnButton = tranButton.GetComponent<CustomButton>();
				if (btnButton != null) {
					btnButton.SetEnable(false);
				}
			}
		}
		
		DialogUtil.SetButtonClickEvent
			(tranDialogRoot
		 ,	"EvtResult"
		 ,	new EventDelegate(() => {
			if( m_actClick != null) m_actClick(DialogButtonPosition.Right);
		})
		 ,	null);
	}
}
