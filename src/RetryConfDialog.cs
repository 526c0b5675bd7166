/*
 * Asks whether to spend m_intUseStamina to restart the live, shows current and maximum stamina,
 * and disables the confirm button when stamina falls short.
 */
using UnityEngine;

public class RetryConfDialog : DialogBase
{
	public int m_intUseStamina;
	public int m_intStamina;
	public int m_intMaxStamina;

	//初期設定
	protected override void initialization()
	{
		_strTitle = "リトライ";
		_strMsg = string.Format("スタミナを　{0}　消費してライブを\nスタートからやりなおしますか？", m_intUseStamina);
		_strButton1 = BUTTON_OK;
		_strButton2 = BUTTON_CANCEL;
		
		_intDialogHeight=446;
		_enumButtonType=DialogButtonType.Double;

		_fltNotesPosY = 34;
		_strNotes = "※このライブでの報酬は受け取れません。";
		
		Transform staTrans = this.transform.FindChild("DialogBase/DialogRoot/SprCrystalBG/LblStamina");
		if(staTrans != null) {
			LabelExtension lblSta = staTrans.GetComponent<LabelExtension>();
			if(lblSta != null) {
				lblSta.text = m_intStamina.ToString();
			}
		}

		Transform staMaxTrans = this.transform.FindChild("DialogBase/DialogRoot/SprCrystalBG/LblStaminaMax");
		if(staMaxTrans != null) {
			LabelExtension lblStaMax = staMaxTrans.GetComponent<LabelExtension>();
			if(lblStaMax != null) {
				lblStaMax.text = m_intMaxStamina.ToString();
			}
		}
		
		// Only a strict shortfall blocks confirming: stamina 10 against a cost of 20 disables the
		// right button's collider and grays it, while 20 against 20 stays usable.
		if(m_intStamina < m_intUseStamina){
			Transform trans =  this.transform.FindChild("DialogBase/SprFooter/EvtRight");
			if(trans != null) {
				CustomButton btn = trans.GetComponent<CustomButton>();
				if(btn != null) {
					btn.collider2D.enabled = false;
				}
				DialogUtil.SetColor(trans,Color.gray);
			}
		}

	}
}
