/*
 * Single-button dialog that shows one event's title, delivery term and body, taken from the
 * EventInfo passed to SetData. Pressing the centre button on a new event sends a read-status
 * update through Connect320UpdateEvent. Its callback refreshes the EventInfo from user event data
 * and then closes the dialog; an already-read event just closes. SetData must run before any
 * click, because onButtonClick reads the stored event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventDialog : DialogBase {
	
	/// <summary>
	/// Status flag sent with the update request; it is set to StatusRead just before doAPI runs.
	/// </summary>
	private ContentData.EnumEventStatusFlag _customFlg = ContentData.EnumEventStatusFlag.None ;
	private EventInfo _customEvent = null ;
	
	protected override void initialization()
	{
		_intDialogHeight = 600;
		_strTitle = string.Empty;
		_strMsg = string.Empty;
		_enumButtonType = DialogButtonType.Single;
	}
	
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		switch(pos)
		{
		case DialogButtonPosition.Center:
			// Dereferences _customEvent, so SetData must have been called first.
			if(this._customEvent.CustomEvent.IsNew)
			{
				this._customFlg = ContentData.EnumEventStatusFlag.StatusRead ;
				this.doAPI() ;
			}
			else
			{
				this.CloseDialog() ;
			}
			break;
		default:
			break;
		}
	}
	
	private void doAPI()
	{
		Connect320UpdateEvent.StartConnection(
			new int[]{(int)this._customEvent.CustomEvent.NoEvent},(int)this._customFlg, new System.Action(this.eventCallback)
			) ;
	}
	
	private void eventCallback()
	{
		// Fetches the event again by its number so the row's NEW mark reflects the state after the
		// update.
		this._customEvent.UpdateData(DataManager.GetUserEventData().GetEvent((int)this._customEvent.CustomEvent.NoEvent)) ;
		this.CloseDialog() ;
	}
	
	protected override void onDestroy()
	{
	}
	
	public void SetData(EventInfo eve)
	{
		Transform tranRoot = this.transform.FindChild("DialogBase/SrvEvent");
		Transform tran = tranRoot.FindChild("TblBody");
		UILabel lblTitle = tranRoot.FindChild("LblTitle").GetComponent<UILabel>();
		UILabel lblDate = tranRoot.FindChild("LblDate").GetComponent<UILabel>();
		lblTitle.text = eve.CustomEvent.EventName ;
		lblDate.text = eve.CustomEvent.DeliveryTerm ;
		// 表示画像データがあるなら表示する
		this._customEvent = eve ;
		HomeUtility.CreateDetail(tran, eve.CustomEvent.EventBody, eve.CustomEvent.BannerPrefix, null, 0, true) ;
		StartCoroutine(this.tableReset());
	}
	
	
	private IEnumerator tableReset()
	{
		Transform tranRoot = this.transform.FindChild("DialogBase/SrvEvent");
		UITable tblTable = tranRoot.FindChild("TblBody").GetComponent<UITable>() ;
		UIScrollView scView = tranRoot.GetComponent<UIScrollView>() ;
		scView.ResetPosition() ;
		// Waits for the dialog animation to start, then re-lays out the table and scroll position
		// every frame while it plays and once more afterwards, so the content built by
		// CreateDetail is positioned for the final dialog size.
		while(!this.transform.FindChild("DialogBase").gameObject.animation.isPlaying)
		{
			yield return null ;
		}
		
		while(this.transform.FindChild("DialogBase").gameObject.animation.isPlaying)
		{
			scView.ResetPosition() ;
			tblTable.repositionNow = true ;
			yield return null ;
		}
		
		tblTable.repositionNow = true ;
		scView.ResetPosition() ;
		yield return null ;
	}
}
