// Stands in for the NGUI toolkit's panels and layout: UIPanel, UIDrawCall, UIRoot, UIAnchor, UIScrollView,
// UIGrid, UITable, UIWrapContent, UICenterOnChild, SpringPanel. Written from how the game's scripts call them.
// Layout is plain: positions are localPosition sums, without scale or widget bounds.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, SoftClip, ConstrainButDontClip }
}

public class UIPanel : MonoBehaviour
{
	public int depth;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	public GameObject container;
}

public class UIScrollView : MonoBehaviour
{
	UIPanel mPanel;
	bool mPressed, mDragged, mHasOrigin;
	Vector3 mOrigin;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
	public bool isDragging { get { return mPressed && mDragged; } }

	/// <summary>Horizontal when the grid it scrolls is laid out in a row.</summary>
	internal bool horizontal
	{
		get { UIGrid g = GetComponentInChildren<UIGrid>(); return g != null && g.arrangement == UIGrid.Arrangement.Horizontal; }
	}

	void Start() { Origin(); }

	void Origin()
	{
		if (mHasOrigin) return;
		mOrigin = transform.localPosition;
		mHasOrigin = true;
	}

	/// <summary>Scrolls the content: the panel moves by d and its clip offset by -d, so the view follows.</summary>
	internal void MoveBy(Vector3 d)
	{
		Origin();
		transform.localPosition += d;
		if (panel != null) panel.clipOffset -= new Vector2(d.x, d.y);
	}

	/// <summary>Back to where the view started.</summary>
	public void ResetPosition()
	{
		Origin();
		MoveBy(mOrigin - transform.localPosition);
	}

	/// <summary>No scroll bars are drawn headless, so there is nothing to update.</summary>
	public void UpdatePosition() { }

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (!pressed) mDragged = false;
	}

	public void Drag() { if (mPressed) mDragged = true; }

	public void Scroll(float delta) { MoveBy(horizontal ? new Vector3(delta, 0f, 0f) : new Vector3(0f, delta, 0f)); }
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Lays the active children out in cells, in hierarchy order, maxPerLine to a line (0: one line).</summary>
	public void Reposition()
	{
		int x = 0, y = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UITable : MonoBehaviour
{
	public bool repositionNow;

	void LateUpdate()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Stacks the active children top-down, each as tall as its tallest widget.</summary>
	void Reposition()
	{
		float y = 0f;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x, -y, p.z);
			int h = 0;
			foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>()) h = Mathf.Max(h, w.height);
			y += h;
		}
	}
}

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	/// <summary>Orders the active children by position along the list and spaces them itemSize apart.</summary>
	public void SortBasedOnScrollMovement()
	{
		UIGrid grid = GetComponent<UIGrid>();
		bool h = grid != null && grid.arrangement == UIGrid.Arrangement.Horizontal;
		List<Transform> items = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
			if (transform.GetChild(i).gameObject.activeSelf) items.Add(transform.GetChild(i));
		items.Sort((a, b) => h ? a.localPosition.x.CompareTo(b.localPosition.x) : b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < items.Count; ++i)
		{
			float z = items[i].localPosition.z;
			items[i].localPosition = h ? new Vector3(i * itemSize, 0f, z) : new Vector3(0f, -i * itemSize, z);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	public GameObject centeredObject { get; private set; }

	void OnEnable() { Recenter(); }

	/// <summary>Centres on the active child nearest the middle of the panel.</summary>
	void Recenter()
	{
		UIPanel p = NGUITools.FindInParents<UIPanel>(transform);
		if (p == null) return;
		Transform best = null;
		float bestDist = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			float d = (InPanel(t, p) - Centre(p)).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		if (best != null) CenterOn(best);
	}

	/// <summary>Scrolls the panel at once so the target sits in the middle, then reports it centred.</summary>
	public void CenterOn(Transform target)
	{
		UIPanel p = NGUITools.FindInParents<UIPanel>(transform);
		if (target == null || p == null) return;
		Vector3 off = InPanel(target, p) - Centre(p);
		off.z = 0f;
		UIScrollView sv = p.GetComponent<UIScrollView>();
		if (sv != null)
		{
			if (sv.horizontal) off.y = 0f; else off.x = 0f;
			sv.MoveBy(-off);
		}
		else
		{
			p.transform.localPosition -= off;
			p.clipOffset += new Vector2(off.x, off.y);
		}
		centeredObject = target.gameObject;
		if (onFinished != null) onFinished();
	}

	static Vector3 InPanel(Transform t, UIPanel p)
	{
		Vector3 pos = Vector3.zero;
		for (; t != null && t != p.transform; t = t.parent) pos += t.localPosition;
		return pos;
	}

	static Vector3 Centre(UIPanel p)
	{
		return new Vector3(p.baseClipRegion.x + p.clipOffset.x, p.baseClipRegion.y + p.clipOffset.y, 0f);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	/// <summary>Springs finish at once headless: a spring panel settles on its first update.</summary>
	void Update() { enabled = false; }
}
