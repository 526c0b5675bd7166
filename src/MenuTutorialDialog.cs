/*
 * Shows built-in tutorial pages, with text from the DESCRIPTION_LIST table and images from the
 * MenuTutorial sprite atlas, either for one topic or for all topics in a row. SetParameter chooses
 * the topic, or all topics for METHOD, and renders the current page; initialization builds the
 * page indicator, sized for one topic or for the whole table. Arrows and horizontal drags call
 * move. move steps the page (crossing topic boundaries in all mode), clones the page object,
 * animates the swap through DisplayChanger, refills the clone and destroys the old page after the
 * transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メニュー説明ダイアログ.
/// </summary>
public class MenuTutorialDialog : DialogBase
{
	
	private const string PREFAB_SELECTION =			"Prefabs/Collection/SelectionPoint";

	/// <summary>
	/// Pages grouped by topic: the groups hold 3, 8, 2 and 2 pages, 15 in all. The outer index is
	/// _intSelectType and the inner index is _intNowId - 1.
	/// </summary>
	private readonly string[][] DESCRIPTION_LIST = new string[][]
	{
		new string[]
		{
				  "ライブ前に楽曲・難易度・ユニット・サポートを選びます。\n曲とユニットにはスピカ・シリウス・アルタイルの3つの属性がありま\nす。難易度を選ぶと次の選択項目に変わります。"
			, "曲とユニットの属性を合わせるとスコアが上がりやすくなります。\nSTARTボタンを押すとライブがスタートします。ユニットはコーデ\nからカスタマイズすることができます。"
			, "ライブを成功させてハイスコアを目指しましょう！\nリズムのタイミングが合わないときは、オプション ⇒ 各種設定\n⇒ タイミング調整で、調整することができます。"
		}
		, new string[]
		{
				  "衣装の合計値が、メンバーのコーデポイントになり、合計値がもっと\nも大きい属性がメンバーの属性になります。またメンバーのコーデポ\nイントの合計が、ユニットのコーデポイントと属性になります。"
			, "また、この画面からクリスタルを使って衣装リストを拡張すること\nもできます。左の衣装の部位をタップすると、その部位の衣装リス\nトが表示され、衣装を変更することができます。"
			, "衣装リストで、装備やグレードアップしたい衣装のアイコンを\nタップしてください。アイコンを長押しすると複数選択することがで\nきます。"
			, "衣装の詳細が表示されます。左のメニューから装着、お気に入り登録、\nグレードアップ、売却することができます。最初の衣装は売却すると\n二度と手に入れる事ができないので注意してください。"
			, "衣装と同じ操作で、あなたが装着する推しグッズも変えることができ\nます。コーデセットの画面から、推しグッズボックスのボタンをタッ\nプして、推しグッズも変更してみましょう。"
			, "衣装をグレードアップさせるとコーデポイントが上がって、\n衣装の一部が光るようになります。\n衣装をグレードアップしてハイスコアを目指しましょう！"
			, "グレードアップ画面では、推しグッズとスマイルハートを使って衣装\nをグレードアップさせることができます。推しグッズの枠をタップし\nて、素材にする推しグッズを選んでください。"
		 	, "推しグッズの一覧から使いたい推しグッズを選択します。\nグレードアップに使った推しグッズはなくなってしまうので注意して\nくださいね。"
		}

		, new string[]
		{
				  "推しグッズには★１～３までのランクがあります。装着する推しグッ\nズによってメンバーの認知度の上昇率が変わってきます。"

			, "左の推しグッズの部位をタップすると、その部位の推しグッズリス\nトが表示されて変更することができます。クリスタルを使って推し\nグッズボックスを拡張することもできます。"

		}
		, new string[] 
		{
		 		  "スマガチャでは、クリスタル・スマイルハートを使って\n現在推しメン設定されているメンバーの衣装をGETすることが出来ます。"
			,  "3種類のガチャはそれぞれ必要クリスタル・必要スマイルハートが異なり\nレア衣装の出現率も異なります。"
		
		}

		
	};
	
	private bool _blnOnDrag	= false;
	private System.Action _actCallBack;
	
	private TResourceAutoPtr<AssetBundleResourceObject> _resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

	private SelectionPoint		_customSelection;
	/// <summary>
	/// True when every topic is paged through in order instead of a single one.
	/// </summary>
	private bool	_blnIsAll	= false;


	// どの系統のデータを読み込むか（-1: 未設定）
	private int _intSelectType = -1;
	// 現在選択されているid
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
		if (_actCallBack != null) _actCallBack();
		CommonLib.SafeDispose(ref _resAtlas);
	}
	
	public void SetParameter(PlayerPrefsWrapper.EnumTutorial type, System.Action act = null)
	{
		_actCallBack = act;
		// METHOD starts all mode at topic 0; any other value is used directly as the topic index,
		// so it must lie within the table's four groups.
		if (type == PlayerPrefsWrapper.EnumTutorial.METHOD)
		{
			_blnIsAll = true;
			_intSelectType = 0;
		}
		else
		{
			_blnIsAll = false;
			_intSelectType = (int)type;
		}
		setBack();
	}
	
	private void OnDragStart()
	{
		// Arms drag paging; move clears the flag only after a page changes, so one drag turns at
		// most one page.
		_blnOnDrag	= true;
	}
	
	//-------------------------------------------------------
	// ドラッグ中
	//-------------------------------------------------------
	private void OnDrag(Vector2 delta)
	{
		if (!_blnOnDrag) return;
		// A drag left (negative x) beyond 20 units goes forward, and a drag right goes back.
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
		if (!DisplayChanger.IsChangeEnd()) return;
		// There is nothing to page until SetParameter has chosen a topic.
		if (_intSelectType < 0) return;
		GameObject gobjBefRight	= base.transform.FindChild("DialogBase/SprArrowRight").gameObject;
		GameObject gobjBefLeft	= base.transform.FindChild("DialogBase/SprArrowLeft").gameObject;
		if (isNext) {
			if (!gobjBefRight.activeSelf) return;
			_intNowId++;
			// In all mode, stepping past a topic's last page moves to page 1 of the next topic, so
			// topic 0 page 3 goes to topic 1 page 1; the arrow check above stops paging beyond the
			// final topic.
			if (_blnIsAll && _intNowId > DESCRIPTION_LIST[_intSelectType].Length) {
				_intSelectType++;
				_intNowId = 1;
			}
		}
		else {
			if (!gobjBefLeft.activeSelf) return;
			_intNowId--;
			// Going back from page 1 lands on the last page of the previous topic, so topic 1 page
			// 1 goes to topic 0 page 3.
			if (_blnIsAll && _intNowId < 1) {
				_intSelectType--;
				_intNowId = DESCRIPTION_LIST[_intSelectType].Length;
			}
		}

		//以前の情報を取得
		GameObject gobjBefUnit = base.transform.FindChild("DialogBase/PnlBack/RootData").gameObject;
		
		//コピー
		GameObject gobjNext = Instantiate(gobjBefUnit, Vector3.zero, Quaternion.identity) as GameObject;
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
		// The old page is destroyed only once DisplayChanger.IsChangeEnd reports that the swap has
		// finished.
		StartCoroutine(_action);
		
		setBack(gobjNext.transform);

		int intBefPick = _intNowId;
		// In all mode the indicator counts pages across the whole table, so the lengths of earlier
		// topics are added; topic 1 page 2 marks point 2 + 3 = 5.
		if (_blnIsAll) {
			for (int i = 0; i < _intSelectType; i++) {
				intBefPick += DESCRIPTION_LIST[i].Length;
			}
		}
		
		_customSelection.SetOn(intBefPick);
		// Restores the plain name lost to Unity's (Clone) suffix, so path lookups find the new
		// page.
		gobjNext.name = "RootData";
		
		// ドラッグ終わり
		_blnOnDrag = false;
	}
	
	private void setBack(Transform tran = null)
	{
		if (_intSelectType < 0) return;
		if (tran == null) tran = base.transform.FindChild("DialogBase/PnlBack/RootData");
		UILabel label = tran.FindChild("LblDesc").GetComponent<UILabel>();
		label.text = DESCRIPTION_LIST[_intSelectType][_intNowId-1];
		setImage(tran);
		
		GameObject gobjArrowRight = base.transform.FindChild("DialogBase/SprArrowRight").gameObject;
		GameObject gobjArrowLeft = base.transform.FindChild("DialogBase/SprArrowLeft").gameObject;
		
		if (_blnIsAll) {
			// In all mode, the left arrow hides only at topic 0 page 1 and the right arrow only at
			// the last topic's last page (topic 3 page 2). Otherwise the bounds are those of the
			// single topic.
			gobjArrowLeft.SetActive(_intSelectType != 0 || _intNowId != 1);
			gobjArrowRight.SetActive(_intSelectType != DESCRIPTION_LIST.Length-1 || _intNowId != DESCRIPTION_LIST[_intSelectType].Length);
		} else {
			gobjArrowLeft.SetActive(_intNowId != 1);
			gobjArrowRight.SetActive(_intNowId != DESCRIPTION_LIST[_intSelectType].Length);
		}
		
		// Marks a change as started; move waits for DisplayChanger.IsChangeEnd before acting
		// again.
		DisplayChanger.SetChangeStart();
	}
	
	private void setImage(Transform tran)
	{
		UISprite sprite = tran.FindChild("SprBack").GetComponent<UISprite>();
		// アトラスが読み込まれているか、瞬間的にアトラスが異なる時
		if (sprite.atlas != null && sprite.atlas.name.Equals(FileDownloadUtility.GetAtlasName(ContentData.EnumBundleAtlasCode.MenuTutorial))) {
			sprite.gameObject.SetActive(true);
			// Sprite names join topic and page, so topic 1 page 4 uses 1_4.
			sprite.spriteName = _intSelectType + "_" + _intNowId;
		} else 
		{
			// Without the tutorial atlas, the bundle is loaded and the sprite stays hidden until
			// it arrives. The callback uses the topic and page that are current when it runs.
			_resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.MenuTutorial),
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
								sprite.spriteName = _intSelectType + "_" + _intNowId;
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
		if (_customSelection == null) {
			GameObject obj = Instantiate(Resources.Load(MenuTutorialDialog.PREFAB_SELECTION)) as GameObject;
			obj.transform.parent = root;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			_customSelection = obj.transform.GetComponent<SelectionPoint>();
			// This runs from initialization at Start, after the opener's SetParameter has set
			// _intSelectType.
			int cnt = DESCRIPTION_LIST[_intSelectType].Length;
			if (_blnIsAll) {
				// All mode sums every group, giving 15 points.
				cnt = 0;
				foreach (string[] str in DESCRIPTION_LIST) {
					cnt += str.Length;
				}
			}
			_customSelection.SetInit(cnt, _intNowId);
		}
		
	}
	
}
