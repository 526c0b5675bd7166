/*
 * Shows a single-button notice that the weekly challenge class has risen, and fills labels with
 * its three public string fields for next points, class name and time limit.
 */
using UnityEngine;

public class WMissionLevelupDialog : DialogBase
{

	public string m_limitTime = string.Empty;
	public string m_nextPoint = string.Empty;
	public string m_className = string.Empty;

	protected override void initialization()
	{
		// Assign the initial parameters
		this._intDialogHeight		= 620;
		this._enumButtonType		= DialogButtonType.Single;
		this._strTitle				= string.Empty;
		this._strMsg				= "\n\n\n週間チャレンジのクラスが上がりました。";
		// The only button closes the dialog.
		this.m_actButtonClick		= (DialogBase, gameObject, position) => {
			this.CloseDialog();
		};

		// Assign mission data

		Transform weekryMissionRootRank = this.transform.FindChild("DialogBase/DialogRoot/RootNext/SprWeekryMissionBG");
		// The public fields are read here, so they must be set before initialization runs; each
		// label is filled only when both the background and that label are found.
		if ( weekryMissionRootRank != null )
		{
			LabelExtension lblPoint = DialogUtil.GetSelectComponent<LabelExtension>( weekryMissionRootRank.gameObject, "LblNextPoint" );
			if ( lblPoint != null )
			{
				lblPoint.text = this.m_nextPoint;
			}
			LabelExtension lblClassName = DialogUtil.GetSelectComponent<LabelExtension>( weekryMissionRootRank.gameObject, "LblClass" );
			if ( lblClassName != null )
			{
				lblClassName.text = this.m_className.ToString();
			}
			LabelExtension lblTimeLimit = DialogUtil.GetSelectComponent<LabelExtension>( weekryMissionRootRank.gameObject, "LblTimeLimit" );
			if ( lblTimeLimit != null )
			{
				lblTimeLimit.text = this.m_limitTime.ToString();
			}
		}


	}
}
