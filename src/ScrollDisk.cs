using UnityEngine;

public class ScrollDisk : MonoBehaviour
{
	public UIScrollView scView;
	private float _fltOffsetY;

	// Use this for initialization
	void Start ()
	{
		if( null != scView )
		{
			_fltOffsetY = scView.panel.clipOffset.y;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( null != scView )
		{
			float fltOffset = scView.panel.clipOffset.y;
			// Rotates by the change in scroll offset since last frame, divided by 2.5. For
			// example, a 25-unit scroll turns the disk 10 degrees.
			transform.Rotate(new Vector3(0,0,(fltOffset - _fltOffsetY) / 2.5f ));
			_fltOffsetY = fltOffset;
		}
	}
	
	///<summary>
	/// scView設定
	/// </summary>
	public void SetScView(UIScrollView sc)
	{
		scView = sc;
		// The baseline is reset so the disk doesn't jump by the offset accumulated before the
		// switch.
		_fltOffsetY = scView.panel.clipOffset.y;
	}
}
