/*
 * A debug MonoBehaviour that holds text inputs and a pair of toggle buttons for each of three
 * connection endpoints: API, download and upload. The public methods are hooks for UI events and
 * have no body here, so the only working logic is in ConnectSelect. ConnectSelect marks one button
 * of a pair as chosen by giving it full alpha and dimming the other.
 */
using UnityEngine;


//NOTE : Debugコード Releaseビルド時は含めないように
public class DebugConnectUrl : MonoBehaviour {
	[SerializeField]
	private UIInput	 apiUrl;
	[SerializeField]
	private UIInput	 dlUrl;
	[SerializeField]
	private UIInput  upUrl;

	[SerializeField]
	private ConnectSelect  api;
	[SerializeField]
	private ConnectSelect  dl;
	[SerializeField]
	private ConnectSelect  up;
	
	private int apistguse;
	private int dlstguse;
	private int upstguse;
	

	private string apiLocalSave = string.Empty;
	private string dlLocalSave = string.Empty;
	private string upLocalSave = string.Empty;
	System.Action retAction = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void SetUp(System.Action argAc)
	{
	}
	
	
	public void NextTitle()
	{
	}


	//API---
	public void API_STG()
	{
	}
	
	public void API_LOCAL()
	{
	}

	public void API_Change()
	{
	}
	//~API


	//Download---
	public void DL_STG()
	{
	}
	
	public void DL_LOCAL()
	{
	}

	public void DL_Change()
	{
	}
	//~DL

	//Up---
	public void UP_STG()
	{
	}
	
	public void UP_LOCAL()
	{
	}

	public void UP_Change()
	{
	}
	//~Up



	[System.Serializable]
	public class ConnectSelect
	{
		public UIButton stg;
		public UIButton local;
		
		/// <summary>
		/// Gives the stg button full opacity and halves the local button's, so the stg choice reads
		/// as selected. It does nothing unless both buttons are assigned, which keeps a half-filled
		/// inspector pair from throwing.
		/// </summary>
		public void SetStg()
		{

			if(stg==null || local==null)
			{
				return;
			}
			
			stg.defaultColor = new Color(0, 0, 0, 1.0f);
			local.defaultColor = new Color(0, 0, 0, 0.5f);
		}
		
		/// <summary>
		/// Mirror of SetStg: the local button gets alpha 1.0 and stg gets 0.5, with the same guard
		/// when either button is unassigned.
		/// </summary>
		public void SetLocal()
		{
			if(stg==null || local==null)
			{
				return;
			}
			
			stg.defaultColor = new Color(0,0,0,0.5f);
			local.defaultColor = new Color(0,0,0,1.0f);
		}
	}

}
