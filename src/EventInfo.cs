/*
 * List row for one user event. SetData fills the title, delivery term, a one-line body preview and
 * the NEW mark, and binds the detail button. UpdateData refreshes only the NEW mark and the stored
 * event, as EventDialog does after marking an event read.
 */
using System;
using UnityEngine;

public class EventInfo : MonoBehaviour {
	
	private UserEventData _customEvent = null ;
	
	public UserEventData CustomEvent { get { return this._customEvent ; } }
	
	public void SetData(UserEventData eve, EventDelegate iconclick)
	{
		UILabel lblTitle = this.transform.FindChild("LblTitle").GetComponent<UILabel>();
		UILabel lblDate = this.transform.FindChild("LblDate").GetComponent<UILabel>();
		UILabel lblDesc = this.transform.FindChild("LblDesc").GetComponent<UILabel>();
		GameObject sprNew = this.transform.FindChild("SprNew").gameObject ;
		CustomButton btnDetail = this.transform.FindChild("SprDetail").GetComponent<CustomButton>();
		
		lblTitle.text = eve.EventName ;
		lblDate.text = eve.DeliveryTerm ;
		// Literal backslash-n sequences become spaces so the preview stays on one line.
		lblDesc.text = HomeUtility.GetBodyString(eve.EventBody.Replace("\\n", " "), null, 0) ;
		sprNew.SetActive(eve.IsNew) ;
		
		// Cleared first so repeated SetData calls on the same row don't stack click handlers.
		btnDetail.onClick.Clear() ;
		if(iconclick != null) 
		{
			btnDetail.onClick.Add(iconclick) ;
		}
		
		this._customEvent = eve  ;
	}
	
	public void UpdateData(UserEventData eve)
	{
		GameObject sprNew = this.transform.FindChild("SprNew").gameObject ;
		sprNew.SetActive(eve.IsNew) ;
		this._customEvent = eve;
	}
}
