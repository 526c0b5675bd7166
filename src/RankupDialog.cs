/*
 * Shows a rank-up notice with a single close button and fills the rank, stamina and photo-count
 * labels from the public fields. The labels show whatever those fields hold when initialization
 * runs, and any missing label is skipped.
 */
using UnityEngine;

//ランクアップダイアログ
public class RankupDialog : DialogBase
{
	public int m_intRank;
	public int m_intStaminaAfter;
	public int m_intStamina;
	public int m_intPhotoAfter;
	public int m_intPhoto;

	//初期設定
	protected override void initialization ()
	{
		_intDialogHeight=620;
		_enumButtonType=DialogButtonType.Single;
		// The leading line breaks push the message text down.
		_strMsg = "\n\n\nスタミナが全回復しました。"; 
		
		m_actButtonClick=delegate(DialogBase d, GameObject obj, DialogButtonPosition pos) {
			CloseDialog();
		};
		
		// All five labels are looked up under this one background; when it is missing, none are
		// filled.
		Transform trans = this.transform.FindChild("DialogBase/DialogRoot/RootStamina/SprStaminaBG");
		if(trans != null) {
			{
				var Label = DialogUtil.GetSelectComponent<LabelExtension>(trans.gameObject, "LblRank");
				if(Label != null) {
					Label.text = m_intRank.ToString();
				}
			}
			
			{
				var Label = DialogUtil.GetSelectComponent<LabelExtension>(trans.gameObject, "LblStaminaAfter");
				if(Label != null) {
					Label.text = m_intStaminaAfter.ToString();
				}
			}
			
			{
				var Label = DialogUtil.GetSelectComponent<LabelExtension>(trans.gameObject, "LblStamina");
				if(Label != null) {
					Label.text = m_intStamina.ToString();
				}
			}
			
			{
				var Label = DialogUtil.GetSelectComponent<LabelExtension>(trans.gameObject, "LblCaptureAfter");
				if(Label != null) {
					Label.text = m_intPhotoAfter.ToString();
				}
			}
			
			{
				var Label = DialogUtil.GetSelectComponent<LabelExtension>(trans.gameObject, "LblCapture");
				if(Label != null) {
					Label.text = m_intPhoto.ToString();
				}
			}
		}
	}
}
