/*
 * Starts the user-info connection with a callback that only writes a log line, and prints the
 * stored user status.
 */
using UnityEngine;

public class SampleUseData
{
	private static System.Action delegatePostConnectionAction = delegate {
		
		Debug.Log( "---- value=" );

	};


	public static void SampleLoadData( )
	{
		Connect201ReceiveUserInfos.StartConnection( delegatePostConnectionAction );
	}

	public static void SampleAccessData( )
	{
		DataManager.PrintUserStatusData();
	}
}
