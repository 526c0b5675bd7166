/*
 * Home-screen carousel of event banners. SetBanner clones a template banner once per valid home
 * event and starts loading each banner image. A coroutine then waits for the loads, drops banners
 * whose image failed, wires click callbacks and lays out the grid. After that, Update advances the
 * centred banner every EVENT_CHANGE_SEC seconds while the user is not dragging, and
 * UICenterOnChild's finish event resets the timer. The lists _lstBanner, _lstResTex and
 * _lstUserEvent are used index by index together in cleanup and click wiring.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventHomeBanner : MonoBehaviour {
	
	/// <summary>
	/// Idle seconds before the carousel auto-advances to the next banner.
	/// </summary>
	private const float EVENT_CHANGE_SEC = 3.0f ;
	
	private UIScrollView _scrollView ;
	private UICenterOnChild _centerChild ;
	/// <summary>
	/// Set by SetVisible. Update does nothing until it is true, and clears it itself when there is
	/// at most one banner.
	/// </summary>
	private bool _blnIsMoveStart = false;
	private float _fltWaitTime = 0.0f ;
	
	private List<UserEventData> _lstUserEvent = new List<UserEventData>() ;
	private List<TResourceAutoPtr<AssetResourceObject>> _lstResTex = new List<TResourceAutoPtr<AssetResourceObject>>() ;
	private List<GameObject> _lstBanner = new List<GameObject>() ;
	private Action<UserEventData> _callback = null;
	
	void Start()
	{
		Transform tranScroll = this.transform.FindChild("BannerScrollView");
		if(tranScroll != null)
		{
			this._scrollView = tranScroll.GetComponent<UIScrollView>();
		}
		
		Transform tranGrid = this.transform.FindChild("BannerScrollView/WrcBanner");
		if(tranGrid != null)
		{
			_centerChild = tranGrid.GetComponent<UICenterOnChild>();
			if(_centerChild != null)
			{
				// Resets the idle timer after every centring, whether automatic or after a drag,
				// so the next advance waits a full interval.
				_centerChild.onFinished = ()=>
				{
					this._fltWaitTime = 0.0f ;
				};
			}
		}
	}
	
	void Update()
	{
		if(this._blnIsMoveStart == false)
		{
			return ;
		}
		
		if(this._centerChild == null)
		{
			return ;
		}
		
		if(this._scrollView == null)
		{
			return ;
		}
		
		// リストが1つもしくは空であれば動かさない.
		if(this._lstBanner.Count <= 1)
		{
			this._blnIsMoveStart = false ;
			return ;
		}
		
		if(this._scrollView.isDragging == true)
		{
			this._fltWaitTime = 0.0f ;
		}
		else
		{
			this._fltWaitTime += Time.deltaTime ;
			if(this._fltWaitTime > EVENT_CHANGE_SEC)
			{
				this._fltWaitTime = 0.0f;
				
				// Wraps around: with 3 banners and index 2 centred, sel becomes 3, which is reset
				// to 0.
				int cnt = this._lstBanner.Count ;
				int sel = this.getSelectIndex() + 1 ; 
				if(cnt <= sel) { sel = 0 ; }
				
				if(cnt == 2) // イベントが2つしかない場合 強制的に座標を1ピクセル分移動させてからCenterで合わせる
				{
					_scrollView.Scroll(0.1f);
				}
				_centerChild.CenterOn(this._lstBanner[sel].transform) ;
			}
			else
			{
				return ;
			}
		}
	}
	
	void OnDestroy()
	{
		for(int cnt = 0 ; cnt < this._lstResTex.Count ; cnt++)
		{
			if(this._lstResTex[cnt] != null) { this._lstResTex[cnt].Dispose() ; }
		}
		this._lstResTex.Clear() ;
		
		for(int cnt = 0 ; cnt < this._lstBanner.Count ; cnt++)
		{
			// The template banner is entry 0, so it is destroyed here along with the copies.
			Destroy(this._lstBanner[cnt]) ;
		}
		this._lstBanner.Clear() ;
	}
	
	public void SetVisible(bool visible)
	{
		this._blnIsMoveStart = visible ;
		if(this.gameObject.activeSelf != visible) { this.gameObject.SetActive(visible) ; }
	}
	
	public void SetBanner(Action<UserEventData> callback = null)
	{
		this._lstUserEvent = DataManager.GetUserEventData().GetHomeValidList() ;
		// With no valid events this returns before touching the template, so no banner is built
		// and SetVisible is not called from here.
		if(this._lstUserEvent.Count <= 0) {return ; }
		
		this._callback = callback;
		
		Transform baseObj = this.transform.FindChild("BannerScrollView/WrcBanner/RootBanner") ;
		
		/// 初期表示データ.
		this._lstBanner.Add(baseObj.gameObject) ;
		
		// 表示画像取得.
		for(int cnt = 0 ; cnt < this._lstUserEvent.Count ; cnt++)
		{
			// 基本となるオブジェクトのコピー
			if(cnt != 0)
			{
				// The template itself serves as the banner for event 0. Each further event gets a
				// copy under the same parent, reset to local origin and unit scale so the grid can
				// position it.
				GameObject copy = Instantiate(baseObj.gameObject, Vector3.zero, Quaternion.identity) as GameObject ;
				copy.transform.parent = baseObj.parent ;
				copy.transform.localPosition = Vector3.zero ;
				copy.transform.localScale = Vector3.one ;
				this._lstBanner.Add(copy) ;
			}
			
			// イベント情報のセット.
			UserEventData data = this._lstUserEvent[cnt] ;
			if(data != null)
			{
				TResourceAutoPtr<AssetResourceObject> resTex = new TResourceAutoPtr<AssetResourceObject>() ;
				// No completion callback is passed; updateSetTex polls the load state instead.
				resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<AssetResourceObject>(
					data.HomeBannerImage, null));
				
				this._lstResTex.Add(resTex) ;
			}
		}
		
		StartCoroutine(this.updateSetTex()) ;
	}
	
	private IEnumerator updateSetTex()
	{
		bool loadEnd = false ;
		// Rescans all holders after each yield until one full pass finds no load that is still
		// pending, meaning neither failed nor constructed.
		do
		{
			loadEnd = true ;
			foreach(TResourceAutoPtr<AssetResourceObject> res in this._lstResTex)
			{
				if(res == null) {continue ;}
				if(res.Ptr == null){
					continue;
				}
				
				if(res.Ptr.IsFailed() == false && res.Ptr.IsConstructed() == false)
				{
					loadEnd = false ;
					yield return null ;
				}
			}
		}
		while(loadEnd == false) ;
		
		// リソース取得結果によっては不要データを削除する
		for(int cnt = 0 ; cnt < this._lstBanner.Count ; cnt++)
		{
			// Banners whose resource is missing or failed are destroyed at once and their event
			// slot is set to null, so the RemoveAll calls below can compact the lists.
			if(this._lstResTex[cnt] == null || this._lstResTex[cnt].Ptr == null || 
				this._lstResTex[cnt].Ptr.IsFailed() == true)
			{
                if(this._lstResTex[cnt] != null && this._lstResTex[cnt].Ptr != null && this._lstResTex[cnt].Ptr.IsFailed())
                {
                    this._lstResTex[cnt].Reset() ;
                }
				this._lstUserEvent[cnt] = null ;
				DestroyImmediate(this._lstBanner[cnt]) ;
			}
			else
			{
				AssetResourceObject resObj = this._lstResTex[cnt].Ptr ;
                if(resObj == null) {
                    _lstResTex[cnt].Reset();
                    _lstUserEvent[cnt] = null;
                    DestroyImmediate(_lstBanner[cnt]);
                    continue;
                }

                this._lstBanner[cnt].SetActive(true) ;
				
				UITexture tex = this._lstBanner[cnt].transform.FindChild("TexBanner").GetComponent<UITexture>();
				tex.mainTexture = resObj.GetTexture2D() as Texture ;
			}
		}
		
		// Destroyed banners compare equal to null in Unity, so this drops them, along with nulled
		// events and holders that have no pointer.
		this._lstBanner.RemoveAll((GameObject o)=>{return o == null;}) ;
		this._lstResTex.RemoveAll((TResourceAutoPtr<AssetResourceObject> r)=>{return r == null || r.Ptr == null;}) ;
		this._lstUserEvent.RemoveAll((UserEventData e)=>{return e == null;}) ;
		
		// Waits one frame before the grid is laid out again.
		yield return null ;
		
		for(int cnt = 0 ; cnt < this._lstBanner.Count ; cnt++)
		{
			// Pairs each remaining banner with the event at the same index after compaction.
			this.setClickCallback(this._lstBanner[cnt], this._lstUserEvent[cnt]) ;
		}
		Transform gridObj = this.transform.FindChild("BannerScrollView/WrcBanner") ;
		if(gridObj != null)
		{
			// The grid is repositioned after banners were removed and the scroll is reset. Then
			// SetVisible(true) lets Update start auto-advancing.
			gridObj.GetComponent<UIGrid>().Reposition() ;
			gridObj.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
			
		}
		Transform scrollObj = this.transform.FindChild("BannerScrollView") ;
		if(scrollObj != null)
		{
			scrollObj.GetComponent<UIScrollView>().ResetPosition() ;
		}
		
		this.SetVisible(true);
	}
	
	private void setClickCallback(GameObject obj, UserEventData data)
	{
		CustomButton btn = obj.GetComponent<CustomButton>();
		if(btn != null)
		{
			btn.onClick.Clear() ;
			// Captures this banner's event, so a click passes it to the callback given to
			// SetBanner.
			btn.onClick.Add(new EventDelegate(()=>
			{
				onClickBanner(data);
			})) ;
		}
	}
	
	/// <summary>
	/// Returns the index of the banner UICenterOnChild currently centres, or 0 when none matches,
	/// in which case auto-advance moves to index 1.
	/// </summary>
	private int getSelectIndex()
	{
		if(this._centerChild == null) { return 0 ; }
		for(int cnt = 0 ; cnt < this._lstBanner.Count ; cnt++)
		{
			if(this._lstBanner[cnt] == this._centerChild.centeredObject) { return cnt ; }
		}
		return 0 ;
	}
	
	private void onClickBanner(UserEventData data)
	{
		if(this._callback != null)
		{
			this._callback(data);
		}
	}
}
