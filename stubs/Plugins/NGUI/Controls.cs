// Stands in for the NGUI toolkit's controls: UIButton, UIEventTrigger, UISlider, UIScrollBar, UIInput.
// Written from how the game's scripts call them.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	bool mHasDefault;
	Color mDefault;

	/// <summary>The colour of the idle button; setting it tints the widget on the same object.</summary>
	public Color defaultColor
	{
		get
		{
			if (mHasDefault) return mDefault;
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : Color.white;
		}
		set
		{
			mDefault = value;
			mHasDefault = true;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick() { EventDelegate.Execute(onClick); }
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	/// <summary>As NGUI's progress bar does, runs onChange once when it starts.</summary>
	void Start() { EventDelegate.Execute(onChange); }

	/// <summary>0..1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIScrollBar : UISlider { }

public class UIInput : MonoBehaviour { }
