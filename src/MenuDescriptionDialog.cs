/*
 * Shows a paged explanation dialog whose page texts come from a caller-supplied array and whose
 * images come from a downloadable sprite atlas. The opener calls SetParameter with the atlas code,
 * sprite-name prefix and texts, which renders the current page through setBack, and initialization
 * builds the page indicator from the same text count. Arrow clicks and horizontal drags call move.
 * move clones the current page object, animates the old page to the new one through
 * DisplayChanger, fills the clone through setBack and setImage, and destroys the old page once the
 * transition ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メニュー超説明ダイアログ.
/// </summary>
public class MenuDescriptionDialog : DialogBase
{

	private const string PREFAB_SELECTION =			"Prefabs/Collection/SelectionPoint";

	/// <summary>
	/// Page texts, indexed by _intNowId - 1; the array length is the page count and decides where
	/// the right arrow disappears.
	/// </summary>
	private string[] _descList;
	private ContentData.EnumBundleAtlasCode _enumAtlasCode = ContentData.EnumBundleAtlasCode.MenuTutorial;
	private string _strPrefix = string.Empty;
	private bool _blnOnDrag	= false;
	private System.Action _actCallBack;

	private TResourceAutoPtr<AssetBundleResourceObject> _resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();
	private SelectionPoint _customSelection;
	/// <summary>
	/// Current page, counted from 1, so the first page is 1 and the last is _descList.Length.
	/// </summary>
	private int _intNowId = 1;

	protected override void initialization()
	{
		// Assign the initial parameters
		this._intDialogHeight		= 630;
		this._strTitle				= string.Empty;
		this._strMsg				= string.Empty;
		this._enumButtonType		= DialogButtonType.Single;
		this._strButton1			= BUTTON_CLOSE;
		setSelection();
	}

	/// <summary>
	/// ボタン押下時の処理
	/// </summary>
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		switch (pos)
		{
			case DialogButtonPosition.Center:
				this.CloseDialog();
				break;
		}
	}

	protected override void onDestroy()
	{
		// The callback runs before the atlas resource is released, and it runs on every destroy,
		// not only after the close button.
		if (_actCallBack != null) _actCallBack();
		CommonLib.SafeDispose(ref _resAtlas);
	}

	public void SetParameter(ContentData.EnumBundleAtlasCode code, string prefix, string[] descList = null, System.Action act = null)
	{
		_actCallBack = act;
		_enumAtlasCode = code;
		_strPrefix = prefix;
		// _descList is filled here through CommonLib.CopyArray, and setBack reads it right away.
		CommonLib.CopyArray(descList, ref _descList);
		// Renders the current page into the existing RootData object and sets the arrows for the
		// new list length.
		setBack();
	}

	private void OnDragStart()
	{
		// Arms drag paging; move clears the flag only after a page actually changes, so one drag
		// gesture turns at most one page.
		_blnOnDrag	= true;
	}

	//-------------------------------------------------------
	// ドラッグ中
	//-------------------------------------------------------
	private void OnDrag(Vector2 delta)
	{
		if (!_blnOnDrag) return;
		// Only horizontal movement above 20 units counts; dragging left (negative x) goes to the
		// next page, dragging right goes to the previous one.
		if (Mathf.Abs(delta.x) > 20f) move(delta.x < 0);
	}

	public void ClickLeft()
	{
		move(false);
	}

	public void ClickRight()
	{
		move(true);
	}

	/// <summary>
	/// 先へ
	/// </summary>
	public void move(bool isNext)
	{
		// Ignores input while a page transition is still running, so rapid clicks or drags cannot
		// stack clones.
		if (!DisplayChanger.IsChangeEnd()) return;
		GameObject gobjBefRight	= base.transform.FindChild("DialogBase/SprArrowRight").gameObject;
		GameObject gobjBefLeft	= base.transform.FindChild("DialogBase/SprArrowLeft").gameObject;
		if (isNext) {
			// The arrows double as bounds: setBack hides the left arrow on page 1 and the right
			// arrow on the last page, so an inactive arrow means there is no page in that
			// direction.
			if (!gobjBefRight.activeSelf) return;
			_intNowId++;
		}
		else {
			if (!gobjBefLeft.activeSelf) return;
			_intNowId--;
		}

		//以前の情報を取得
		GameObject gobjBefUnit = base.transform.FindChild("DialogBase/PnlBack/RootData").gameObject;

		//コピー
		GameObject gobjNext = Instantiate(gobjBefUnit, Vector3.zero, Quaternion.identity) as GameObject;
		// The clone goes beside the original under PnlBack, so the transition animates both in the
		// same space.
		gobjNext.transform.parent = gobjBefUnit.transform.parent;
		gobjNext.transform.localScale = Vector3.one;

		// 切り替え アニメーション開始
		StartCoroutine(DisplayChanger.ObjectChange(gobjBefUnit, gobjNext, isNext, false));

		// 終了監視
		System.Action _actFunc = () => {
			// 以前の情報を削除
			Destroy(gobjBefUnit);
		};
		// 条件が満たされるまで、関数を実行しない
		IEnumerator _action = ActionDelegate.ToPredicateAction(_actFunc, DisplayChanger.IsChangeEnd);
		// ToPredicateAction holds back the destroy of the old page until
		// DisplayChanger.IsChangeEnd reports that the swap has finished.
		StartCoroutine(_action);

		// The clone is filled after _intNowId has changed, so it shows the new page.
		setBack(gobjNext.transform);
		int intBefPick = _intNowId;
		_customSelection.SetOn(intBefPick);
		// Unity names instantiated copies with a (Clone) suffix; renaming restores the name that
		// setBack and later calls to move look up by path.
		gobjNext.name = "RootData";

		// ドラッグ終わり
		_blnOnDrag = false;
	}

	private void setBack(Transform tran = null)
	{
		if (tran == null) tran = base.transform.FindChild("DialogBase/PnlBack/RootData");
		UILabel label = tran.FindChild("LblDesc").GetComponent<UILabel>();
		label.text = _descList[_intNowId-1];

		setImage(tran);

		GameObject gobjArrowRight = base.transform.FindChild("DialogBase/SprArrowRight").gameObject;
		GameObject gobjArrowLeft = base.transform.FindChild("DialogBase/SprArrowLeft").gameObject;


		// With three texts, page 1 hides the left arrow, page 3 hides the right one, and page 2
		// shows both; a single text hides both.
		gobjArrowLeft.SetActive(_intNowId != 1);
		gobjArrowRight.SetActive(_intNowId != _descList.Length);


		// Marks a change as started; move waits for DisplayChanger.IsChangeEnd before acting
		// again.
		DisplayChanger.SetChangeStart();
	}

	private void setImage(Transform tran)
	{
		UISprite sprite = tran.FindChild("SprBack").GetComponent<UISprite>();
		// アトラスが読み込まれているか、瞬間的にアトラスが異なる時
		if (sprite.atlas != null && sprite.atlas.name.Equals(FileDownloadUtility.GetAtlasName(_enumAtlasCode))) {
			sprite.gameObject.SetActive(true);
			// Sprite names are the prefix plus the page number, so prefix help on page 2 gives
			// help_2.
			sprite.spriteName = _strPrefix + "_" + _intNowId;
		} else 
		{
			// When the sprite has no atlas or a different one, the atlas bundle is requested and
			// the sprite stays hidden until it arrives. The callback reads _intNowId when it runs,
			// so it shows whichever page is current at that moment. Reset replaces the request
			// held before.
			_resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(FileDownloadUtility.GetAtlasPath(_enumAtlasCode),
					( ResourceObject o ) =>
					{
						sprite.gameObject.SetActive(false);						
						// 失敗の場合
						if (o.IsFailed()) {
							_resAtlas.Reset();
							return;
						}
						AssetBundleResourceObject _obj = o as AssetBundleResourceObject;
						if (_obj != null) {
							AssetBundle _bundle = _obj.GetAssetBundle();
							if (_bundle != null) {
								sprite.gameObject.SetActive(true);

								sprite.atlas = ((GameObject)_bundle.mainAsset).GetComponent<UIAtlas>();
								sprite.spriteName = _strPrefix + "_" + _intNowId;
								// Shifts the sprite 0.001 along negative z each time an atlas is
								// loaded into it.
								sprite.transform.localPosition += new Vector3(0, 0, -1 * 0.001f);
							}
						} else {
							_resAtlas.Reset();
						}
					}));
		}

	}

	private void setSelection()
	{
		Transform root = base.transform.FindChild("DialogBase/RootPoint");
		// Builds the indicator only once, from the SelectionPoint prefab placed under RootPoint.
		if (_customSelection == null) {
			GameObject obj = Instantiate(Resources.Load(MenuDescriptionDialog.PREFAB_SELECTION)) as GameObject;
			obj.transform.parent = root;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			_customSelection = obj.transform.GetComponent<SelectionPoint>();
			// _descList must already be set by SetParameter here; the indicator gets one point per
			// text, with page _intNowId marked.
			int cnt = _descList.Length;
			_customSelection.SetInit(cnt, _intNowId);
		}

	}

}
