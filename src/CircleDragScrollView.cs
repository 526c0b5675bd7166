/*
 * NGUI drag-to-scroll forwarder that only passes drags on to the scroll view while the pointer
 * stays inside a screen rectangle. Start computes that rectangle from the panel clip region scaled
 * by ContentData.DISPLAY_RATIO, shifted vertically by item height times DefaultIndex. When the
 * pointer leaves the rectangle, OnDrag simulates a release. The mDragEnd flag, set from OnPress,
 * then blocks further drags until the next press, so touches outside the rectangle go to other
 * handlers.
 */
using UnityEngine;

/// <summary>
/// 参考: NGUIのDragScrollViewを拡張
/// </summary>
public class CircleDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
	public int DefaultIndex;

	
	// Obsolete
	[HideInInspector][SerializeField] private UIScrollView draggablePanel;
	
	private Transform mTrans;
	private UIScrollView mScroll;
	private bool mAutoFind = false;
	private bool mStarted = false;
	/// <summary>
	/// True after release (real or simulated) and false while pressed; OnDrag forwards nothing
	/// while it is true.
	/// </summary>
	private bool mDragEnd;		//ドラッグが始まった後はドラッグ持続できるように。
	
	float fltMinX;
	float fltMaxX;
	float fltMinY;
	float fltMaxY;

	/// <summary>
	/// Automatically find the scroll view if possible.
	/// </summary>
	void OnEnable ()
	{
		mTrans = base.transform;

		// Auto-upgrade
		if (scrollView == null && draggablePanel != null) 
		{
			scrollView = draggablePanel;
			draggablePanel = null;
		}

		// 未初期化でまだStartがよばれていない場合の処理を抜ける
		if (!mStarted) {
			// Before Start, the scroll view lookup is skipped; Start itself calls FindScrollView,
			// so an early OnEnable loses nothing.
			return;
		}

		if (mAutoFind || mScroll == null)
		{
			FindScrollView();
		}
	}

	/// <summary>
	/// Ensure we have a scroll view reference.
	/// </summary>
	void Start ()
	{
		mStarted = true;
		FindScrollView();

		if (scrollView == null) {
			return;
		}

		//-----------------------------------------------------------------------
		// マニュアルで追加
		float fltDisplayWidth = scrollView.panel.baseClipRegion.z * ContentData.DISPLAY_RATIO;		// ウインドウサイズ
		float fltDisplayHeight = scrollView.panel.baseClipRegion.w * ContentData.DISPLAY_RATIO;  
		
		// アイテム高さを決める
		// 幅、高さ１つ目のUIWrapContentを探す
		float itemHeight = 0F;
		// Row height comes from a UIWrapContent child or, failing that, from a UIGrid child; with
		// neither it stays 0 and the vertical rectangle is not shifted.
		UIWrapContent content = scrollView.GetComponentInChildren<UIWrapContent>();
		if (content != null) {
			// 高さ取得
			itemHeight = content.itemSize;
		}
		else {
			// UIGridのアイテムを探す
			UIGrid grid = scrollView.GetComponentInChildren<UIGrid>();
			if (grid != null) {
				itemHeight = grid.cellHeight;
			}
		}

		// Example: Screen.width 1000, clip width 600, clip x 0, ratio 1 → fltMinX 200 and fltMaxX
		// 800, a 600-pixel band centred on screen.
		fltMinX = (Screen.width - fltDisplayWidth) / 2 + ContentData.DISPLAY_RATIO * scrollView.panel.baseClipRegion.x;
		fltMaxX = (Screen.width + fltDisplayWidth) / 2 + ContentData.DISPLAY_RATIO * scrollView.panel.baseClipRegion.x;
		// The vertical band moves by itemHeight * DefaultIndex in clip units; for instance,
		// itemHeight 100 with DefaultIndex 2 moves both bounds 200 units times the ratio.
		fltMinY = (Screen.height - fltDisplayHeight) / 2 + ContentData.DISPLAY_RATIO * (scrollView.panel.baseClipRegion.y + itemHeight * DefaultIndex);
		fltMaxY = (Screen.height + fltDisplayHeight) / 2 + ContentData.DISPLAY_RATIO * (scrollView.panel.baseClipRegion.y + itemHeight * DefaultIndex);
	}
	
	void FindScrollView ()
	{
		// Grab the scroll view variable from the panel this object is underneath
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(mTrans);
		
		if (scrollView == null) 
		{
			scrollView = sv;
			mAutoFind = true;
		}
		else if (scrollView == sv) 
		{
			mAutoFind = true;
		}
		mScroll = scrollView;
	}
	
	void OnPress (bool pressed)
	{
		// Refreshes the cached scroll view if an auto-found reference was replaced since the last
		// press.
		if (mAutoFind && mScroll != scrollView)
		{
			mScroll = scrollView;
			mAutoFind = false;
		}

		if (scrollView && base.enabled && NGUITools.GetActive(gameObject))
		{

			scrollView.Press(pressed);
			
			mDragEnd = !pressed;		//ドラッグが始まった後はドラッグ持続できるように。
	
			// After release, an auto-found scroll view is looked up again so reparenting is picked
			// up on the next press.
			if (!pressed && mAutoFind)
			{
				scrollView = NGUITools.FindInParents<UIScrollView>(mTrans);
				mScroll = scrollView;
			}
		}
	}
	
	void OnDrag (Vector2 delta)
	{
		if (mDragEnd)
		{
			return;
		}
	
		//上位のインタラクションを優先させる。
		if (Input.mousePosition.x < fltMinX ||
		    Input.mousePosition.x > fltMaxX ||
		    Input.mousePosition.y < fltMinY ||
		    Input.mousePosition.y > fltMaxY
		) {
			// Leaving the rectangle is treated as a release, which sets mDragEnd and stops the
			// scroll view's drag.
			OnPress(false);
			return;
		}
	
		if (scrollView && NGUITools.GetActive(this)) scrollView.Drag();
	}
	
	void OnScroll (float delta)
	{
		if (scrollView && NGUITools.GetActive(this)) scrollView.Scroll(delta);
	}
}
