/*
 * Shows RootTiming at start, then once it is gone or inactive runs the SetEnd callback once and
 * drops it.
 */
using System;
using UnityEngine;

public class TutorialTiming : MonoBehaviour {

	public GameObject RootTiming;
	private Action endAction;
	
	void Start()
	{
		RootTiming.SetActive( true );
	}
	
	void Update () {
		if (RootTiming == null || RootTiming.activeSelf == false)
		{
			if( endAction != null )
			{
				endAction();
				endAction = null;
			}
		}
	}
	public void SetEnd( Action action )
	{
		endAction = action;
	}
}
