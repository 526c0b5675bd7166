/*
 * Drives a menu screen where the player browses characters' costume slots and goods slots, equips
 * parts, sells or favourites items in bulk, and grades up a costume by spending material items.
 * Start finds eight page roots under this object, and changePage switches between them; it records
 * the current page in _customNowPage, which doBack, ClickSort and several callbacks then branch
 * on. Button handlers and the per-cell delegates built by the add*Object helpers run
 * DisplayChanger transitions and rebuild each page's grid in coroutines. Server updates go through
 * the Connect3xx StartConnection calls, whose callbacks refresh the views. Selection state is
 * shared across pages in _lstSelectGradeUp, _blnMultiMode, _customGradeUpParts, _customNowEquip
 * and _customNowParts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>衣装＆アイテム図鑑の処理を行います。
/// \~japanese
/// </summary>
/// <summary>Handles behaviour for collections
/// </summary>
public class Collection : MonoBehaviour
{
	#region PropertyFields

	/// <summary>キャラ共通のルートオブジェクトオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>キャラ共通のルートオブジェクトオブジェクト名</summary>
	private const string ROOT_NAME_COLLECTION = "RootCollection";

	/// <summary>キャラパーツのルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>キャラパーツのルートオブジェクト名</summary>
	private const string ROOT_NAME_MEMBER = "RootMember";

	/// <summary>パーツリストのルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>パーツリストのルートオブジェクト名</summary>
	private const string ROOT_NAME_PARTS = "RootParts";

	/// <summary>パーツ詳細のルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>パーツ詳細のルートオブジェクト名</summary>
	private const string ROOT_NAME_PARTSDETAIL = "RootPartsDetail";

	/// <summary>強化のルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>強化のルートオブジェクト名</summary>
	private const string ROOT_NAME_GRADEUP = "RootGradeUp";

	/// <summary>強化素材選択のルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>強化素材選択のルートオブジェクト名</summary>
	private const string ROOT_NAME_GRADEUPSELECT = "RootGradeUpSelect";

	/// <summary>アイテムボックスのルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>アイテムボックスのルートオブジェクト名</summary>
	private const string ROOT_NAME_GOODS = "RootGoodsBox";

	/// <summary>パーツレベルアップのルートオブジェクト名
	/// \~japanese
	/// <para>SUMMARY</para>パーツレベルアップのルートオブジェクト名</summary>
	private const string ROOT_NAME_PARTSLEVELUP = "RootPartsLevelUp";

	/// <summary>
	/// Pages of the screen. changePage sends the integer value of the target page to SetHeader, so
	/// the numbering starts at COLLECTION = 1 and each later member counts up by one (MEMBER 2 …
	/// PARTSLEVELUP 8), apart from the overrides made inside changePage.
	/// </summary>
	private enum PAGE_TYPE
	{
		COLLECTION = 1,
		MEMBER,
		PARTS,
		PARTSDETAIL,
		GRADEUP,
		GRADEUPSELECT,
		GOODS,
		PARTSLEVELUP,
	}

	/// <summary>ページID
	/// \~japanese
	/// <para>SUMMARY</para>ページID</summary>
	private const int PAGE_ID = 4;

	/// <summary>まとめ売りコンボ数
	/// \~japanese
	/// <para>SUMMARY</para>まとめ売りのコンボ数</summary>
	private const int MULTI_BUY_SELECT_MAX = 10;

	/// <summary>強化で扱える素材数（現在5までしか扱えない）
	/// \~japanese
	/// <para>SUMMARY</para>強化で扱える素材数</summary>
	private const int MULTI_SELECT_MAX = 5;

	/// <summary>キャラアイコンのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_COLLECTIONCHARAICON = "Prefabs/Collection/CollectionCharaIcon";

	/// <summary>装備アイテムのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_EQUIP = "Prefabs/Collection/EquipItem";

	/// <summary>所持アイテムのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_PARTS = "Prefabs/Collection/PartsItem";

	/// <summary>キャラ選択アイコンのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_CHARAICON = "Prefabs/Collection/CharaIcon";

	/// <summary>アイテム詳細のプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_PARTSDETAIL = "Prefabs/Collection/PartsItemDetail";

	/// <summary>キャラ情報のプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_UNIT = "Prefabs/Live/LiveUnit";

	/// <summary>グレードアップアニメーションのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_GRADEUPANIM = "Prefabs/Collection/GradeUpAnimation";

	/// <summary>キャラ選択ポイントのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_SELECTION = "Prefabs/Collection/SelectionPoint";

	/// <summary>コスチューム表示用本体オブジェクトのプレハブパス
	/// \~japanese
	/// <para>SUMMARY</para>プレハブパス設定値</summary>
	private const string PREFAB_MODEL = "Prefabs/Collection/RootCollectionModel";

	#endregion

	#region FieldAndProperty

	/// <summary>選択中のキャラアイコンのID
	/// \~japanese
	/// <para>SUMMARY</para>選択中のキャラアイコンのID</summary>
	private int _intSelectCharaId = 0;

	/// <summary>コスチューム画面のユニット切り替え位置
	/// \~japanese
	/// <para>SUMMARY</para>ユニット切り替え位置</summary>
	private int _intUnitIndex = 1;

	/// <summary>キャラアイコン選択で動かしている際のキャラ
	/// \~japanese
	/// <para>SUMMARY</para>キャラアイコンリストでの動作を管理するもの</summary>
	private int _intCursorSrvChara = -1;

	/// <summary>選択中のグレードアップアイテム位置
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップ素材選択中の変更位置</summary>
	private int _intSelectGradeUpIndex = 0;

	/// <summary>コピー用の元ユニット
	/// \~japanese
	/// <para>SUMMARY</para>コピー用の元ユニットIDを設定</summary>
	private int _intSelectCopyUnit = 0;

	/// <summary>売却額
	/// \~japanese
	/// <para>SUMMARY</para>売却額の設定</summary>
	private int _intSaleValueTotal = 0;

	/// <summary>グレードアップ必要額
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップに必要なスマイルハート数</summary>
	private int _intHeart = 0;

	/// <summary>
	/// Sound for scrolling the character icon list. Start loads it, and SetCharaEquip plays it only
	/// when it is non-null, so a missing resource just leaves the scroll silent.
	/// </summary>
	private AudioClip scrollAudio;

	/// <summary>グレードアップ素材アイテム
	/// \~japanese
	/// <para>SUMMARY</para>アイテム素材として現在選択中のアイテム</summary>
	private BetterList<CollectionPartsItem> _lstSelectGradeUp = null;

	/// <summary>
	/// Equip slot last opened through clickParts. It is null until then. Its item's IsCostume
	/// result picks the costume or goods branch in ClickSort, setPartsItem, addPartsItem,
	/// ClickDoEquip, doBack and changePage, so it must be set before the parts or detail pages are
	/// shown.
	/// </summary>
	private CollectionEquipItem _customNowEquip = null;

	/// <summary>
	/// Part cell whose detail page is open. It is set in clickPartsItem, and the detail, equip,
	/// sell, favourite and grade-up code all read its CustomItem.
	/// </summary>
	private CollectionPartsItem _customNowParts = null;

	/// <summary>グレードアップ素材アイテム
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップアイテムの設定値</summary>
	private CollectionPartsItem[] _customGradeUpParts = new CollectionPartsItem[5];

	/// <summary>コスチューム表示用モデルのローダー
	/// \~japanese
	/// <para>SUMMARY</para>選択されたキャラのモデルを表示します</summary>
	private CollectionModelLoader _customModelLoader = null;

	/// <summary>
	/// Icon asset holders keyed by asset name, one per distinct name. SetItemAsset fills it and
	/// OnDestroy disposes every entry.
	/// </summary>
	private Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>> _AtlasList = new Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>>();
	/// <summary>
	/// True while taps toggle membership in _lstSelectGradeUp instead of opening one item.
	/// getSelectList returns an empty array whenever this is false.
	/// </summary>
	private bool _blnMultiMode = false;
	/// <summary>
	/// Page shown before the next changePage call. changePage reads the old value to keep the
	/// outgoing page active during its transition.
	/// </summary>
	private PAGE_TYPE _customNowPage = PAGE_TYPE.COLLECTION;

	private float _fltKeepingTime = 0.0f;

	/// <summary>各ページのオブジェクト
	/// \~japanese
	/// <para>SUMMARY</para>各ページのオブジェクト</summary>
	private GameObject _gobjCollection = null;

	/// <summary>
	/// Roots of the other seven pages. Start fills them, and changePage toggles their active state.
	/// </summary>
	private GameObject _gobjMember = null;
	private GameObject _gobjParts = null;
	private GameObject _gobjPartsDetail = null;
	private GameObject _gobjGradeUp = null;
	private GameObject _gobjGradeUpSelect = null;
	private GameObject _gobjGoods = null;
	private GameObject _gobjPartsLevelUp = null;

	/// <summary>モデルのCoroutine保存先
	/// \~japanese
	/// <para>SUMMARY</para>モデルコルーチンの管理変数</summary>
	private IEnumerator _coroutine_model = null;

	#endregion

	#region Method

	/// <summary>初期化処理
	/// \~japanese
	/// <para>SUMMARY</para>各ページのオブジェクトを取得し、最初のページを表示します</summary>
	private void Start()
	{
		// The cast yields null if the clip is missing; SetCharaEquip checks for that.
		this.scrollAudio = Resources.Load("SE/item_scroll") as AudioClip;

		//ページのオブジェクトを保存
		this._gobjCollection = base.transform.FindChild(ROOT_NAME_COLLECTION).gameObject;
		// If a named child is missing, FindChild returns null and reading gameObject throws, so
		// all eight page roots must exist under this object.
		this._gobjMember = base.transform.FindChild(ROOT_NAME_MEMBER).gameObject;
		this._gobjParts = base.transform.FindChild(ROOT_NAME_PARTS).gameObject;
		this._gobjPartsDetail = base.transform.FindChild(ROOT_NAME_PARTSDETAIL).gameObject;
		this._gobjGradeUp = base.transform.FindChild(ROOT_NAME_GRADEUP).gameObject;
		this._gobjGradeUpSelect = base.transform.FindChild(ROOT_NAME_GRADEUPSELECT).gameObject;
		this._gobjGoods = base.transform.FindChild(ROOT_NAME_GOODS).gameObject;
		this._gobjPartsLevelUp = base.transform.FindChild(ROOT_NAME_PARTSLEVELUP).gameObject;

		//モデルロードのインスタンス生成
		GameObject gobjModel = Instantiate(Resources.Load(PREFAB_MODEL)) as GameObject;
		// The model root is instantiated on its own rather than under this object, which is why
		// OnDestroy destroys it explicitly. Every later use of the loader checks for null.
		this._customModelLoader = gobjModel != null ? gobjModel.GetComponent<CollectionModelLoader>() : null;

		//キャラ一覧を設定
		this.setCharacter();

		//最初のページを設定
		this.dispCollection();

		//ペーストボタンの可否を設定
		this.setPasteButton();

		// Creates the icon asset holders for every owned costume and goods item once, when the
		// screen opens.
		this.SetItemAsset();

		// Registers doBack as the scene's back handler, so each back press moves up one page from
		// the page recorded in _customNowPage.
		MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(this.doBack));
	}

	private void Update()
	{
	}

	/// <summary>
	/// Cleans up objects this screen owns but that are not destroyed with it: the separately
	/// instantiated model root and the icon asset holders.
	/// </summary>
	private void OnDestroy()
	{
		if (this._customModelLoader != null)
		{
			GameObject.Destroy(this._customModelLoader.gameObject);
		}

		foreach (TResourceAutoPtr<AssetBundleResourceObject> raop in _AtlasList.Values)
		{
			raop.Dispose();
		}
	}

	/// <summary>図鑑トップ表示
	/// \~japanese
	/// <para>SUMMARY</para>図鑑トップのページに変更</summary>
	private void dispCollection()
	{
		// The dispX helpers only switch page state and the header; the caller runs the visual
		// transition and refills the page.
		this.changePage(PAGE_TYPE.COLLECTION);
	}

	/// <summary>コスチューム表示
	/// \~japanese
	/// <para>SUMMARY</para>コスチュームのページに変更</summary>
	private void dispMember()
	{
		this.changePage(PAGE_TYPE.MEMBER);
	}

	/// <summary>パーツ一覧表示
	/// \~japanese
	/// <para>SUMMARY</para>選択状態を解除してパーツ一覧のページに変更</summary>
	private void dispParts()
	{
		// Each entry to the parts list starts in single mode with a new empty selection.
		// setPartsMode runs after changePage, so the favourite and sell buttons are disabled to
		// match.
		this._blnMultiMode = false;
		this._lstSelectGradeUp = new BetterList<CollectionPartsItem>();
		this.changePage(PAGE_TYPE.PARTS);
		this.setPartsMode();
	}

	/// <summary>アイテム詳細表示
	/// \~japanese
	/// <para>SUMMARY</para>パーツ詳細のページに変更</summary>
	private void dispPartsDetail()
	{
		this.changePage(PAGE_TYPE.PARTSDETAIL);
	}

	/// <summary>グレードアップ表示
	/// \~japanese<para>SUMMARY</para>グレードアップのページに変更</summary>
	private void dispGradeUp()
	{
		this.changePage(PAGE_TYPE.GRADEUP);
	}

	/// <summary>グレードアップ素材選択表示
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップ素材選択のページに変更</summary>
	private void dispGradeUpSelect()
	{
		this.changePage(PAGE_TYPE.GRADEUPSELECT);
	}

	/// <summary>グッズ表示
	/// \~japanese
	/// <para>SUMMARY</para>アイテムボックスのページに変更</summary>
	private void dispGoods()
	{
		this.changePage(PAGE_TYPE.GOODS);
	}

	/// <summary>パーツレベルアップ表示
	/// \~japanese
	/// <para>SUMMARY</para>パーツレベルアップのページに変更</summary>
	private void dispPartsLevelUp()
	{
		this.changePage(PAGE_TYPE.PARTSLEVELUP);
	}

	/// <summary>アイテムボックスを開きます
	/// \~japanese
	/// <para>SUMMARY</para>アイテムボックスを開きます</summary>
	public void ClickGoodsBox()
	{
		// Goods are not tied to a character: addGoodsObject passes this id, so it is reset to 0
		// before the goods page is drawn.
		this._intSelectCharaId = 0;
		this.dispGoods();

		// Slides from the top page to the goods page; the delegate runs the goods tutorial check.
		base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjCollection, this._gobjGoods, true, false,
			delegate
			{
				TutorialUtility.TutorialCheckAndGo(PlayerPrefsWrapper.EnumTutorial.GOODS, null);
			}, 0.0f, true, true));
		// Swaps the back button from the collection one to the goods one; doBack reverses this
		// with setBack(false).
		this.setBack(true);
		this.setGoods();
	}

	/// <summary>おすすめキャラに変更
	/// \~japanese
	/// <para>SUMMARY</para>おすすめキャラ変更ダイアログを開きます</summary>
	public void ClickRecommend()
	{
		// The dialog's callback refreshes the recommended-character marks and the unit panel once
		// a change is made.
		DialogUtil.OpenDialogRecommendChange(
			delegate
			{
				this.resetRecommendChara();
			});
	}

	/// <summary>ユニットコピーするユニットを指定
	/// \~japanese
	/// <para>SUMMARY</para>表示中のユニットをコピー元に設定します</summary>
	public void ClickCopy()
	{
		// Remembers the unit now shown as the copy source. The field starts at 0 and unit indexes
		// start at 1, so any value above 0 means a source was chosen and the paste button can be
		// enabled.
		this._intSelectCopyUnit = this._intUnitIndex;
		this.setPasteButton();
	}

	/// <summary>ユニットコピーの確認を表示
	/// \~japanese
	/// </summary>
	public void ClickPaste()
	{
		// doPaste runs only when the player confirms; the null argument leaves the cancel path
		// without an action.
		DialogUtil.OpenDefaultDialogConfirm("ペースト確認", "\n\nペーストしてもよろしいですか？",
			delegate
			{
				this.doPaste();
			},
			null);
	}

	/// <summary>ユニットコピーを開始
	/// \~japanese
	/// </summary>
	private void doPaste()
	{
		// Copies the costume setup from the remembered source unit to the unit now shown; when the
		// call returns, the character list is rebuilt.
		Connect314UpdateCostumeUnitCopy.StartConnection(this._intSelectCopyUnit, this._intUnitIndex,
		() =>
		{
			this.pasteCallback();
		});
	}

	/// <summary>ユニットコピー完了時の処理
	/// \~japanese
	/// </summary>
	private void pasteCallback()
	{
		this.setCharacter();
	}

	/// <summary>キャラクターをスライド
	/// \~japanese
	/// <para>SUMMARY</para>RootCollectionで、左矢印をタップ時に呼び出し</summary>
	public void ClickLeftArrow()
	{
		// Both arrows go through setUnit, which wraps the unit index and slides in a rebuilt list.
		this.setUnit(false);
	}

	/// <summary>キャラクターをスライド
	/// \~japanese
	/// <para>SUMMARY</para>RootCollectionで、右矢印をタップ時に呼び出し</summary>
	public void ClickRightArrow()
	{
		this.setUnit(true);
	}

	/// <summary>キャラを左に回転
	/// \~japanese
	/// <para>SUMMARY</para>RootCollection内で矢印を左にタップ時</summary>
	public void ClickTurnLeft()
	{
		// Rotation is skipped when Start could not create the model loader.
		if (this._customModelLoader != null)
		{
			this._customModelLoader.Rotation(false);
		}
	}

	/// <summary>キャラを右に回転
	/// \~japanese
	/// <para>SUMMARY</para>RootCollection内で矢印を右にタップ時</summary>
	public void ClickTurnRight()
	{
		if (this._customModelLoader != null)
		{
			this._customModelLoader.Rotation(true);
		}
	}

	/// <summary>拡張リストを表示
	/// \~japanese
	/// <para>SUMMARY</para>所持枠拡張のダイアログを開きます</summary>
	public void ClickExtension()
	{
		// Passes true only while the goods page is shown, so the dialog knows which list's
		// capacity the extension concerns.
		DialogUtil.OpenDialogListExtension(this._customNowPage == PAGE_TYPE.GOODS);
	}

	/// <summary>並べ替えボタンの処理を行います。
	/// \~japanese
	/// <para>SUMMARY</para>並べ替え順を次の順に切り替えます</summary>
	public void ClickSort()
	{
		// On the parts page, the sort kind follows the opened slot: COSTUME for costume slots and
		// GOODS otherwise. On any other page the grade-up material list is assumed. SortNext moves
		// the stored order forward, and the rebuild then applies it through DoSort.
		if (this._customNowPage == PAGE_TYPE.PARTS)
		{
			ContentData.SortOrderKind type;
			if (this._customNowEquip.CustomItem.IsCostume())
			{
				type = ContentData.SortOrderKind.COSTUME;
			}
			else
			{
				type = ContentData.SortOrderKind.GOODS;
			}
			DataManager.GetUserItemData().SortNext(type);
			this.setPartsItem();
		}
		else
		{
			DataManager.GetUserItemData().SortNext(ContentData.SortOrderKind.GRADEUP);
			this.setGradeUpPartsItem();
		}
	}

	/// <summary>
	/// Uses the same choice of sort kind as ClickSort to show the sprite for the current order on
	/// whichever list is visible.
	/// </summary>
	private void sortTextUpdate()
	{
		if (this._customNowPage == PAGE_TYPE.PARTS)
		{
			ContentData.SortOrderKind type;
			if (this._customNowEquip.CustomItem.IsCostume())
			{
				type = ContentData.SortOrderKind.COSTUME;
			}
			else
			{
				type = ContentData.SortOrderKind.GOODS;
			}
			this._gobjParts.transform.FindChild("SprNowSort").GetComponent<UISprite>().spriteName = DataManager.GetUserItemData().SortImage(type);
		}
		else
		{
			this._gobjGradeUpSelect.transform.FindChild("SprNowSort").GetComponent<UISprite>().spriteName = DataManager.GetUserItemData().SortImage(ContentData.SortOrderKind.GRADEUP);
		}
	}

	/// <summary>売却、お気に入り登録、素材選択で選択したIDを配列として渡します
	/// \~japanese
	/// <para>SUMMARY</para>売却、お気に入り登録、素材選択で選択したIDを配列として渡します</summary>
	/// <returns>
	/// \~japanese
	/// <para>RETURN</para>配列で受け取った情報を返す</returns>
	private int[] getSelectList()
	{
		// Returns the item numbers of the multi-selected cells. As a side effect it recomputes
		// _intSaleValueTotal, which ClickDoSell shows. For example, two selected items that sell
		// for 100 and 250 give an array of their two numbers and a total of 350. Outside multi
		// mode the result is empty and the total is left as it was.
		int[] intArray = new int[0];

		if (!this._blnMultiMode)
		{
			return intArray;
		}

		// The array is sized to the current selection; the BetterList size is the count of entries
		// in use.
		intArray = new int[this._lstSelectGradeUp.size];
		this._intSaleValueTotal = 0;

		for (int idx = 0; idx < this._lstSelectGradeUp.size; idx++)
		{
			intArray[idx] = this._lstSelectGradeUp[idx].CustomItem.ItemGetNumber;
			this._intSaleValueTotal += this._lstSelectGradeUp[idx].CustomItem.GetItemBase().ValueSell;
		}

		return intArray;
	}

	/// <summary>選択リストをクリアします
	/// \~japanese
	/// <para>SUMMARY</para>選択リストをクリアします</summary>
	private void clearSelectList()
	{
		// Assigns a new list rather than emptying the old one, so cells marked as selected keep
		// their own marks until their data is refreshed.
		this._lstSelectGradeUp = new BetterList<CollectionPartsItem>();
	}

	/// <summary>お気に入り登録
	/// \~japanese
	/// <para>SUMMARY</para>選択中のアイテムのお気に入りを登録・解除します</summary>
	public void ClickDoFavorite()
	{
		// On the parts list, every multi-selected item is set to favourite, and nothing happens
		// when the selection is empty. On the detail page only the open item is sent, and its
		// state is toggled: an item that is already a favourite is sent the keep status instead.
		int[] names;
		ContentData.EnumItemStatusFlag status = ContentData.EnumItemStatusFlag.StatusFavorite;
		if (this._customNowPage == PAGE_TYPE.PARTS)
		{
			names = this.getSelectList();
			if (names.Length < 1)
			{
				return;
			}
		}
		else
		{
			names = new int[] { this._customNowParts.CustomItem.ItemGetNumber };
			if (this._customNowParts.CustomItem.IsFavorite())
			{
				status = ContentData.EnumItemStatusFlag.StatusKeep;
			}
		}
		// Sends the item numbers with the chosen status flag cast to an int; favoriteCallback
		// rebuilds the list when the call returns.
		Connect307UpdateFavoriteCostume.StartConnection(names, (int)status, new System.Action(this.favoriteCallback));
	}

	/// <summary>お気に入り登録完了時の処理
	/// \~japanese
	/// <para>SUMMARY</para>パーツ一覧に戻して再表示します</summary>
	private void favoriteCallback()
	{
		// When the call came from the detail page, the view jumps back to the parts list first.
		// The selection is then dropped and the list is rebuilt with the new favourite flags.
		if (this._customNowPage == PAGE_TYPE.PARTSDETAIL)
		{
			base.StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(this._gobjPartsDetail, this._gobjParts));
		}
		this.clearSelectList();
		this.dispParts();
		this.setPartsItem();
	}

	/// <summary>売却処理
	/// \~japanese
	/// <para>SUMMARY</para>売却確認を表示します</summary>
	public void ClickDoSell()
	{
		// Collects the items to sell and their total price. On the parts list this uses the
		// multi-selection and returns early when it is empty; on the detail page it uses the open
		// item and that item's sell value.
		int[] intList;
		if (this._customNowPage == PAGE_TYPE.PARTS)
		{
			intList = this.getSelectList();
			if (intList.Length < 1)
			{
				return;
			}
		}
		else
		{
			intList = new int[] { this._customNowParts.CustomItem.ItemGetNumber };
			this._intSaleValueTotal = this._customNowParts.CustomItem.GetItemBase().ValueSell;
		}
		// The price shown in the confirmation is _intSaleValueTotal as just computed. intList is
		// captured by the lambda, so the confirmed sale uses exactly these items.
		DialogUtil.OpenDefaultDialogConfirm("売却確認", "\n\n売却してもよろしいですか？\n売値→" + this._intSaleValueTotal,
		() =>
		{
			this.doSell(intList);
		},
		null);
	}

	private void doSell(int[] intList)
	{
		Connect308UpdateSellItem.StartConnection(intList,
		() =>
		{
			this.sellCallback();
		});
	}

	private void sellCallback()
	{
		// When the sell error check fails, the screen is left as it is and nothing is refreshed.
		if (!ConnectErrorCheckUtility.Check308Error())
		{
			return;
		}

		if (this._customNowPage == PAGE_TYPE.PARTSDETAIL)
		{
			base.StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(this._gobjPartsDetail, this._gobjParts));
		}
		this.clearSelectList();
		this.dispParts();
		this.setPartsItem();
		// Refreshes the shared status display after the sale.
		MenuStatusSetting.SetStatusValue();
	}

	/// <summary>装備処理
	/// \~japanese
	/// <para>SUMMARY</para>コスチュームの場合は装備、アイテムの場合は装備を実行するボタン</summary>
	public void ClickDoEquip()
	{
		// For costumes it builds the full set of part numbers for the character: slot ids run from
		// 1 to COSTUME_PARTS_NUM, the opened slot takes the chosen part, and every other slot
		// keeps its current part for this unit and character. For example, with the opened slot at
		// 2, the array is [current1, chosen, current3, current4]. The call sends the first four
		// entries.
		if (this._customNowEquip.CustomItem.IsCostume())
		{
			int[] unitCostume = new int[ContentData.COSTUME_PARTS_NUM];

			for (int idx = 1; idx < ContentData.COSTUME_PARTS_NUM + 1; idx++)
			{
				int unitnum = 0;
				if (idx == this._customNowEquip.IntPid)
				{
					unitnum = this._customNowParts.CustomItem.ItemGetNumber;
				}
				else
				{
					unitnum = DataManager.GetCharacterEquipmentData().GetChara(this._intUnitIndex, this._intSelectCharaId).ItemGetNumber((short)idx);
				}
				unitCostume[idx - 1] = unitnum;
			}
			Connect319UpdateEquipCostume.StartConnection((short)this._intUnitIndex, (short)this._intSelectCharaId,
					unitCostume[0], unitCostume[1], unitCostume[2], unitCostume[3],
					() =>
					{
						this.equipCostumeCallback();
					});
		}
		else
		{
			// Goods slots are numbered from GOODS_PARTS_START, so entry idx - GOODS_PARTS_START
			// holds slot idx. When the opened slot already holds the chosen item, 0 is sent for
			// it. This matches the remove label that setPartsDetail shows for an equipped goods
			// item.
			int[] unitGoods = new int[ContentData.GOODS_PARTS_NUM];

			for (int idx = ContentData.GOODS_PARTS_START; idx < ContentData.GOODS_PARTS_NUM + ContentData.GOODS_PARTS_START; idx++)
			{
				int unitnum = 0;
				if (idx == this._customNowEquip.IntPid)
				{
					if (this._customNowEquip.CustomItem.ItemGetNumber != this._customNowParts.CustomItem.ItemGetNumber)
					{
						unitnum = this._customNowParts.CustomItem.ItemGetNumber;
					}
				}
				else
				{
					// Goods equipment is always read from unit 1, the same unit the update call
					// below sends.
					unitnum = DataManager.GetUserGoodsEquipmentData().GetUnit(1).ItemGetNumber((short)idx);
				}
				unitGoods[idx - ContentData.GOODS_PARTS_START] = unitnum;
			}
			Connect310UpdateEquipGoods.StartConnection(1,
					unitGoods[0], unitGoods[1], unitGoods[2], unitGoods[3],
					() =>
					{
						this.equipGoodsCallback();
					});
		}
	}

	/// <summary>
	/// After a successful costume equip, the view returns to the character page from the detail
	/// page, and the stats, slots and icon list are redrawn with the new part. On an error the view
	/// stays where it is.
	/// </summary>
	private void equipCostumeCallback()
	{
		if (!ConnectErrorCheckUtility.Check319Error())
		{
			return;
		}
		this.dispMember();
		base.StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(this._gobjPartsDetail, this._gobjMember));
		this.setCharaInfo();
		this.setEquip();
		this.setCharaIcon();
	}

	/// <summary>
	/// After a goods equip, the view returns straight from the detail page to the goods page, and
	/// its slots are redrawn.
	/// </summary>
	private void equipGoodsCallback()
	{
		this.dispGoods();
		base.StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(this._gobjPartsDetail, this._gobjGoods));
		this.setGoods();
	}

	/// <summary>グレードアップ処理
	/// \~japanese
	/// <para>SUMMARY</para>パーツ詳細でグレードアップをタップ</summary>
	public void ClickGradeUp()
	{
		// Reads the title sprite name from the shared status settings for the header of the
		// grade-up page.
		string titleName = MenuStatusSetting.StrTitleName;
		this.dispGradeUp();
		// Fills the grade-up header from the open part: thumbnail, attribute icon, name and its
		// current parameter value.
		base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjPartsDetail, this._gobjGradeUp, true, false, null, 0.0f, true, true));
		ItemUtility.CreateThumbnail(this._gobjGradeUp.transform.FindChild("RootHeadInfo/RootIcon"), this._customNowParts.CustomItem.GetItemBase());
		this._gobjGradeUp.transform.FindChild("RootHeadInfo/SprStatus").GetComponent<UISprite>().spriteName = this._customNowParts.CustomItem.GetItemBase().MasterMusicAttributeData.SmallIconMusicAttribute;
		this._gobjGradeUp.transform.FindChild("RootHeadInfo/SprTitle").GetComponent<UISprite>().spriteName = titleName;
		this._gobjGradeUp.transform.FindChild("RootHeadInfo/LblItemName").GetComponent<UILabel>().text = this._customNowParts.CustomItem.GetItemBase().Name;
		this._gobjGradeUp.transform.FindChild("RootHeadInfo/LblStatus").GetComponent<UILabel>().text = this._customNowParts.CustomItem.MasterCostume.ValueParameter.ToString();
		// setGradeUpList starts a coroutine that replaces _customGradeUpParts with a new array of
		// five nulls before its first yield. setGradeUpExp therefore runs while every slot is
		// still null, shows 0 exp and 0 hearts, and disables the grade-up button until materials
		// are chosen.
		this.setGradeUpList();
		this.setGradeUpExp();
	}

	/// <summary>グレードアップ複数選択
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップ項目の+ボタンをタップ</summary>
	public void ClickMultiSelect()
	{
		// Opens material selection in multi mode. Slots that are already filled are put into the
		// selection list first, so the rebuilt grid marks them as selected and ClickDoOK keeps
		// them unless they are deselected.
		this.dispGradeUpSelect();
		this._blnMultiMode = true;

		base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjGradeUp, this._gobjGradeUpSelect, true, false, null, 0.0f, false, true));
		this.clearSelectList();
		for (int idx = 0; idx < this._customGradeUpParts.Length; idx++)
		{
			if (this._customGradeUpParts[idx].CustomItem != null)
			{
				this._lstSelectGradeUp.Add(this._customGradeUpParts[idx]);
			}
		}
		this.setGradeUpPartsItem();
	}

	/// <summary>グレードアップ実行
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップの確認を表示します</summary>
	public void ClickDoGradeUp()
	{
		// Refuses to start when the heart cost from setGradeUpExp exceeds the amount held. It then
		// collects the numbers of the filled material slots and returns without a dialog when none
		// are filled.
		if (this._intHeart > DataManager.GetUserStatusData().Possession_smile)
		{
			DialogUtil.OpenDefaultDialogError("確認", "スマイルハートが足りません。", null);
			return;
		}

		bool blnSelect = false;
		List<int> intList = new List<int>();
		for (int idx = 0; idx < this._customGradeUpParts.Length; idx++)
		{
			if (this._customGradeUpParts[idx].CustomItem != null)
			{
				intList.Add(this._customGradeUpParts[idx].CustomItem.ItemGetNumber);
				blnSelect = true;
			}
		}

		if (!blnSelect)
		{	//素材が選択されていない場合は何もしない
			return;
		}

		DialogUtil.OpenDefaultDialogConfirm("グレードアップ確認", "\n\nグレードアップしてもよろしいですか？",
		() =>
		{
			this.gradeUpMain(intList.ToArray());
		}, null);
	}

	private void gradeUpMain(int[] intList)
	{
		// Sends the open part's number as the target and the material numbers as the items
		// consumed.
		Connect309UpdateCostumeUpgrade.StartConnection(this._customNowParts.CustomItem.ItemGetNumber, intList,
		() =>
		{
			this.gradeUpComplete();
		});
	}

	/// <summary>
	/// After a successful grade-up, the new level is compared with the old one. If the level is
	/// unchanged, the slots are emptied, the open part takes the new data, and the totals are
	/// recomputed on the same page. If the level rose, a white fade leads to the level-up page.
	/// </summary>
	private void gradeUpComplete()
	{
		if (!ConnectErrorCheckUtility.Check309Error())
		{
			return;
		}

		MenuStatusSetting.SetStatusValue();
		// Index 0 is read without a check, so the new-item list must hold the upgraded item after
		// this call.
		UserItemData item = DataManager.GetUserItemData().GetNewList()[0];

		if (this._customNowParts.CustomItem.LevelCostume == item.LevelCostume)
		{
			this._customNowEquip.UpdateData(this._intUnitIndex, this._intSelectCharaId);
			for (int idx = 0; idx < this._customGradeUpParts.Length; idx++)
			{
				this._customGradeUpParts[idx].PointClear();
			}
			this._customNowParts.SetData(item, 0);
			this.setGradeUpExp();
		}
		else
		{	//レベルアップ時の処理
			Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(() =>
			{
				levelUpOpen(item);
			}, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA, false);
		}
	}

	/// <summary>
	/// Switches to the level-up page inside the fade and hides the status bar. The animation object
	/// is created only the first time and reused after that. SetCallbackEnd is called after the
	/// animation data is set, to let the fade manager finish.
	/// </summary>
	private void levelUpOpen(UserItemData item)
	{
		base.StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(this._gobjGradeUp, this._gobjPartsLevelUp));
		this.dispPartsLevelUp();
		MenuStatusSetting.SetVisible(false, false);
		GradeUpAnimation gua = this._gobjPartsLevelUp.transform.GetComponentInChildren<GradeUpAnimation>();
		if (gua == null)
		{
			GameObject gobjGUA = Instantiate(Resources.Load(PREFAB_GRADEUPANIM)) as GameObject;
			gobjGUA.transform.parent = this._gobjPartsLevelUp.transform;
			gobjGUA.transform.localScale = Vector3.one;
			gobjGUA.transform.localPosition = Vector3.zero;

			gua = gobjGUA.transform.GetComponent<GradeUpAnimation>();
		}

		gua.SetData(item);

		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}

	/// <summary>
	/// Leaves the level-up page through another white fade; doBack does nothing on this page.
	/// </summary>
	public void ClickLevelUpBack()
	{
		Singleton<MenuSceneFadeManager>.Instance.FadeOutAfterIn(() =>
		{
			this.levelUpEnd();
		}, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA, true);
	}

	/// <summary>
	/// After a level-up, the view goes to the parts list rather than back to the grade-up page. The
	/// equip slot is refreshed first so the list reflects the new level, and the status bar is
	/// shown again.
	/// </summary>
	private void levelUpEnd()
	{
		this._customNowEquip.UpdateData(this._intUnitIndex, this._intSelectCharaId);

		base.StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(this._gobjPartsLevelUp, this._gobjParts));
		this.dispParts();
		MenuStatusSetting.SetVisible(true, true);
		this.setPartsItem();

		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}

	/// <summary>複数選択終了後にグレードアップ画面へ戻る処理
	/// \~japanese
	/// <para>SUMMARY</para>選択した素材を素材枠に設定します</summary>
	public void ClickDoOK()
	{
		// Copies the multi-selection into the material slots in order and empties the rest. For
		// example, three selected items fill slots 0–2 and clear slots 3 and 4. The call does
		// nothing outside multi mode, where a tap assigns a single slot directly.
		if (this._blnMultiMode)
		{
			for (int idx = 0; idx < this._customGradeUpParts.Length; idx++)
			{
				if (this._lstSelectGradeUp.size > idx)
				{
					this._customGradeUpParts[idx].DataClone(this._lstSelectGradeUp[idx]);
				}
				else
				{
					this._customGradeUpParts[idx].PointClear();
				}
			}
			this.dispGradeUp();
			// Switches back without an animation and calls the helper directly instead of through
			// a coroutine; the totals are then recomputed from the new slots.
			DisplayChanger.ObjectChangeNoAnim(this._gobjGradeUpSelect, this._gobjGradeUp, false);
			this.setGradeUpExp();
		}
	}

	/// <summary>
	/// Moves up one page from the current one. PARTS goes back to the character page or the goods
	/// page depending on the opened slot, and COLLECTION leaves the scene. PARTSLEVELUP falls into
	/// default and is ignored; that page is left through ClickLevelUpBack.
	/// </summary>
	private void doBack()
	{
		switch (this._customNowPage)
		{
			case PAGE_TYPE.COLLECTION:
				MenuStatusSetting.CustomGetSceneChanger.ChangeScene0();
				break;
			case PAGE_TYPE.MEMBER:
				this.dispCollection();
				// Rebuilds the character list so the top page shows the current state of the unit.
				base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjMember, this._gobjCollection, false, true, null, 0.0f, false, true));
				this.setCharacter();
				break;
			case PAGE_TYPE.PARTS:
				if (this._customNowEquip.CustomItem.IsCostume())
				{
					this.dispMember();
					// Refreshes stats, slots and icons because an equip or sale may have changed
					// them while the parts list was open.
					base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjParts, this._gobjMember, false, true, null, 0.0f, false, true));
					this.setCharaInfo();
					this.setEquip();
					this.setCharaIcon();
				}
				else
				{
					this.dispGoods();
					base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjParts, this._gobjGoods, false, true, null, 0.0f, false, true));
					this.setGoods();
				}
				break;
			case PAGE_TYPE.PARTSDETAIL:
				this.dispParts();
				base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjPartsDetail, this._gobjParts, false, false, null, 0.0f, false, true));
				break;
			case PAGE_TYPE.GRADEUP:
				this.dispPartsDetail();
				base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjGradeUp, this._gobjPartsDetail, false, false, null, 0.0f, false, true));
				break;
			case PAGE_TYPE.GRADEUPSELECT:
				this.dispGradeUp();
				base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjGradeUpSelect, this._gobjGradeUp, false, false, null, 0.0f, false, true));
				break;
			case PAGE_TYPE.GOODS:
				this.dispCollection();
				base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjGoods, this._gobjCollection, false, false, null, 0.0f, false, true));
				// Swaps the back buttons back to the collection one, reversing ClickGoodsBox.
				this.setBack(false);
				break;
			default:
				break;
		}
	}

	/// <summary>キャラ選択時の処理
	/// \~japanese
	/// <para>SUMMARY</para>選択したキャラのコスチューム画面を開きます</summary>
	/// <param name="faceicon">
	/// \~japanese
	/// <para>PARAM</para>CollectionCharaIconを参照した変数</param>
	private void clickCharacter(CollectionCharaIcon faceicon)
	{
		// Stores the tapped character and publishes the current unit as the selected unit in the
		// shared equipment data before the page switch. The model is changed only after the
		// costume tutorial check completes.
		this._intSelectCharaId = faceicon.IntIndex;
		DataManager.GetCharacterEquipmentData().SelectUnitId = this._intUnitIndex;
		this.dispMember();
		base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjCollection, this._gobjMember, true, false, delegate
		{
			TutorialUtility.TutorialCheckAndGo(PlayerPrefsWrapper.EnumTutorial.COSTUME, () =>
			{
				this.changeModel();
			});
		}, 0.0f, true, true));
		this.setCharaInfo();
		this.setEquip();
		this.setCharaIcon();
	}

	/// <summary>衣装画面からパーツを開く処理
	/// \~japanese
	/// <para>SUMMARY</para>キャラパーツリストのアイコンをタップしたら開かれる</summary>
	/// <param name="equip">
	/// \~japanese
	/// <para>PARAM</para>CollectionEquipItemを参照させた変数</param>
	private void clickParts(CollectionEquipItem equip)
	{
		// Empty slots cannot be opened. The slot becomes _customNowEquip before dispParts, because
		// changePage reads it to build the header for the parts page.
		if (equip.CustomItem == null)
		{
			return;
		}

		this._customNowEquip = equip;
		this.dispParts();
		if (this._customNowEquip.CustomItem.IsCostume())
		{
			base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjMember, this._gobjParts, true, false, null, 0.0f, true, true));
		}
		else
		{
			base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjGoods, this._gobjParts, true, false, null, 0.0f, true, true));
		}
		this.setPartsItem();
	}

	/// <summary>パーツアイテムタップ時の処理
	/// \~japanese
	/// <para>SUMMARY</para>複数選択中は選択を切り替え、それ以外はパーツ詳細を開きます</summary>
	/// <param name="parts">
	/// \~japanese
	/// <para>PARAM</para>CollectionPartsItemを参照させた変数</param>
	private void clickPartsItem(CollectionPartsItem parts)
	{
		// The default button sound is muted first, and Decided is set only when the selection
		// actually changes. In multi mode, favourites and equipped items are skipped, a second tap
		// deselects, and at most MULTI_BUY_SELECT_MAX (10) items can be selected. Deselecting the
		// last item returns to single mode. In single mode the tap opens the detail page.
		parts.setSe(CustomButton.SEType.None);
		if (parts.CustomItem == null)
		{
			return;
		}

		if (this._blnMultiMode)
		{	//複数選択モードの場合
			if (parts.CustomItem.IsFavorite())
			{	//お気に入りは選択しない
				return;
			}
			if (parts.CustomItem.IsEquip(0))
			{	//装備中は選択しない
				return;
			}

			if (parts.BlnIsSelect)
			{	//既に選択している場合は選択を解除する
				parts.setSe(CustomButton.SEType.Decided);
				parts.SelectOff();

				// Removes the entry whose item number matches the tapped item.
				for (int idx = 0; idx < this._lstSelectGradeUp.size; idx++)
				{
					if (this._lstSelectGradeUp[idx].CustomItem.ItemGetNumber == parts.CustomItem.ItemGetNumber)
					{
						this._lstSelectGradeUp.RemoveAt(idx);
					}
				}

				//選択中のアイテムが1つもない場合はモードを通常モードに戻す
				if (this._lstSelectGradeUp.size == 0)
				{
					this._blnMultiMode = false;
					this.setPartsMode();
				}
			}
			else
			{	//選択リストに加える
				if (this._lstSelectGradeUp.size < MULTI_BUY_SELECT_MAX)
				{
					parts.setSe(CustomButton.SEType.Decided);
					parts.SelectOn();
					this._lstSelectGradeUp.Add(parts);
				}
			}
			return;
		}
		else
		{	//パーツ詳細の設定
			this._customNowParts = parts;

			// A new item is first sent through the favourite connection with status 1, and the
			// detail page is opened from its callback; other items open at once.
			if (this._customNowParts.CustomItem.IsNew())
			{
				Connect307UpdateFavoriteCostume.StartConnection(new int[] { this._customNowParts.CustomItem.ItemGetNumber }, 1,
				() =>
				{
					this.partsDisplayCallback(this._customNowParts.CustomItem.ItemGetNumber);
				});
			}
			else
			{
				this.partsDetailDisplay();
			}
		}
	}

	/// <summary>
	/// Reloads the item's data from DataManager so the detail page shows the flags returned by the
	/// server.
	/// </summary>
	private void partsDisplayCallback(int num)
	{
		this._customNowParts.SetData(DataManager.GetUserItemData().GetItem(num, 0), 0);
		this.partsDetailDisplay();
	}

	/// <summary>
	/// Starts the transition to the detail page and fills its labels and buttons from
	/// _customNowParts.
	/// </summary>
	private void partsDetailDisplay()
	{
		this.dispPartsDetail();
		base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjParts, this._gobjPartsDetail, true, false, null, 0.0f, true, true));
		DisplayChanger.SetChangeStart();
		this.setPartsDetail();
	}

	/// <summary>素早く複数選択
	/// \~japanese
	/// <para>SUMMARY</para>アイテムボックスを長押しして複数選択したいときの処理</summary>
	/// <param name="parts">
	/// \~japanese
	/// <para>PARAM</para>CollectionPartsItemを参照させた変数</param>
	private void clickPartsItemLong(CollectionPartsItem parts)
	{
		// A long press enters multi mode with the pressed item as the first selection. It uses the
		// same guards as clickPartsItem, so the following clickPartsItem call always adds the
		// item: the list is empty and the item is neither a favourite nor equipped.
		parts.setSe(CustomButton.SEType.None);
		if (parts.CustomItem == null)
		{
			return;
		}
		if (this._blnMultiMode)
		{
			return;
		}
		if (parts.CustomItem.IsFavorite())
		{
			return;
		}
		if (parts.CustomItem.IsEquip(0))
		{
			return;
		}

		parts.setSe(CustomButton.SEType.Decided);
		this._blnMultiMode = true;
		this.setPartsMode();
		this.clickPartsItem(parts);
	}

	/// <summary>グレードアップ素材枠タップ時の処理
	/// \~japanese
	/// <para>SUMMARY</para>素材選択画面を開きます</summary>
	/// <param name="parts">
	/// \~japanese
	/// <para>PARAM</para>CollectionPartsItemを参照させた変数</param>
	/// <param name="idx">
	/// \~japanese
	/// <para>PARAM</para>グレードアップに利用するアイテムのインデックス位置番号</param>
	private void clickGradeUpParts(CollectionPartsItem parts, int idx)
	{
		// Opens material selection for one slot in single mode. Items already in any slot are put
		// into the selection list so they show as selected, and a single-mode tap on a selected
		// item is ignored. The slot index is stored for clickGradeUpSelectParts.
		this.dispGradeUpSelect();
		this._blnMultiMode = false;

		base.StartCoroutine(DisplayChanger.ObjectChange(this._gobjGradeUp, this._gobjGradeUpSelect, true, false, null, 0.0f, false, true));

		parts.setSe(CustomButton.SEType.Decided);

		this.clearSelectList();
		for (int idxp = 0; idxp < this._customGradeUpParts.Length; idxp++)
		{
			if (this._customGradeUpParts[idxp].CustomItem != null)
			{
				this._lstSelectGradeUp.Add(this._customGradeUpParts[idxp]);
			}
		}
		this.setGradeUpPartsItem();

		this._intSelectGradeUpIndex = idx;
	}

	/// <summary>パーツ選択
	/// \~japanese
	/// <para>SUMMARY</para>素材選択画面でパーツをタップしたときの処理</summary>
	/// <param name="parts">
	/// \~japanese
	/// <para>PARAM</para>CollectionPartsItemを参照させた変数</param>
	private void clickGradeUpSelectParts(CollectionPartsItem parts)
	{
		// Favourites and equipped items can never be materials. In multi mode taps toggle
		// membership up to MULTI_SELECT_MAX (5). In single mode the tapped item is copied into the
		// slot remembered by clickGradeUpParts, and the view returns at once.
		parts.setSe(CustomButton.SEType.None);
		if (parts.CustomItem.IsFavorite())
		{
			return;
		}
		if (parts.CustomItem.IsEquip(0))
		{
			return;
		}
		if (this._blnMultiMode)
		{
			if (parts.BlnIsSelect)
			{
				parts.setSe(CustomButton.SEType.Decided);
				parts.SelectOff();
				for (int idx = 0; idx < this._lstSelectGradeUp.size; idx++)
				{
					if (this._lstSelectGradeUp[idx].CustomItem.ItemGetNumber == parts.CustomItem.ItemGetNumber)
					{
						this._lstSelectGradeUp.RemoveAt(idx);
					}
				}
			}
			else
			{
				if (this._lstSelectGradeUp.size < MULTI_SELECT_MAX)
				{
					parts.setSe(CustomButton.SEType.Decided);
					parts.SelectOn();
					this._lstSelectGradeUp.Add(parts);
				}
			}
		}
		else
		{
			if (parts.BlnIsSelect)
			{
				return;
			}
			parts.setSe(CustomButton.SEType.Decided);
			this._customGradeUpParts[_intSelectGradeUpIndex].DataClone(parts);
			this.dispGradeUp();
			DisplayChanger.ObjectChangeNoAnim(this._gobjGradeUpSelect, this._gobjGradeUp, false);
			this.setGradeUpExp();
		}
	}

	/// <summary>素材枠から外す
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップ素材枠の設定を解除します</summary>
	/// <param name="parts">
	/// \~japanese
	/// <para>PARAM</para>CollectionPartsItemを参照させた変数</param>
	private void clickRemove(CollectionPartsItem parts)
	{
		// Empties a filled material slot and recomputes the exp and heart totals; an empty slot is
		// ignored.
		if (parts.CustomItem != null)
		{
			parts.PointClear();
			this.setGradeUpExp();
		}
	}

	/// <summary>ユニット切り替え
	/// \~japanese
	/// <para>SUMMARY</para>表示するユニットを切り替え、キャラ一覧を入れ替えます</summary>
	/// <param name="isNext">
	/// \~japanese
	/// <para>PARAM</para>次のユニットへ切り替える場合true</param>
	public void setUnit(bool isNext)
	{
		// The unit index wraps within 1..COSTUME_UNIT_NUM. For example, with three units, going
		// next from 3 gives 1 and going back from 1 gives 3. The current list object is then
		// cloned, and the clone's grid is cleared and refilled for the new unit.
		if (isNext)
		{
			this._intUnitIndex++;
			if (this._intUnitIndex > ContentData.COSTUME_UNIT_NUM)
			{
				this._intUnitIndex = 1;
			}
		}
		else
		{
			this._intUnitIndex--;
			if (this._intUnitIndex < 1)
			{
				this._intUnitIndex = ContentData.COSTUME_UNIT_NUM;
			}
		}

		GameObject gobjBefUnit = this._gobjCollection.transform.FindChild("PnlUnit/RootCharaList").gameObject;
		// The clone starts with copies of the old icons, which is why its grid is cleared before
		// addCharacter fills it.
		GameObject gobjUnit = GameObject.Instantiate(gobjBefUnit, Vector3.zero, Quaternion.identity) as GameObject;
		gobjUnit.transform.parent = gobjBefUnit.transform.parent;
		gobjUnit.transform.localScale = Vector3.one;

		Transform tranGrid = gobjUnit.transform.FindChild("GrdUnit");
		base.StartCoroutine(this.gridClear(tranGrid));
		base.StartCoroutine(this.addCharacter(tranGrid));

		// Slides from the old list to the clone in the chosen direction. The old list is destroyed
		// only once DisplayChanger reports the change has ended.
		base.StartCoroutine(DisplayChanger.ObjectChange(gobjBefUnit, gobjUnit, isNext, false, null, 0.0f, true, true));

		System.Action act = () =>
		{
			GameObject.Destroy(gobjBefUnit);
		};
		IEnumerator coroutine = ActionDelegate.ToPredicateAction(act, DisplayChanger.IsChangeEnd, true);
		base.StartCoroutine(coroutine);

		// Instantiate adds a suffix to the copy's name, so the clone is renamed to keep the
		// "PnlUnit/RootCharaList" paths used elsewhere pointing at it.
		gobjUnit.name = "RootCharaList";
	}

	/// <summary>キャラ選択に表示するキャラクターを設定する
	/// \~japanese
	/// <para>SUMMARY</para>所持しているキャラを一覧に表示</summary>
	private void setCharacter()
	{
		// Clears and refills the character grid on the top page for the current unit, in place.
		Transform traGrid = this._gobjCollection.transform.FindChild("PnlUnit/RootCharaList/GrdUnit");
		base.StartCoroutine(this.gridClear(traGrid));
		base.StartCoroutine(this.addCharacter(traGrid));
	}

	/// <summary>キャラに反映させているパーツを表示
	/// \~japanese
	/// <para>SUMMARY</para>キャラ選択で選んだパーツを表示</summary>
	private void setEquip()
	{
		// addEquip creates the slot cells on the first call and updates them in place after that.
		Transform tranGrid = this._gobjMember.transform.FindChild("RootLeft/GrdEquip");
		base.StartCoroutine(this.addEquip(tranGrid));
	}

	/// <summary>キャラのアイコン一覧を表示
	/// \~japanese
	/// <para>SUMMARY</para>キャラのアイコン一覧を表示</summary>
	private void setCharaIcon()
	{
		// Icons are created only on the first visit; later visits just scroll the existing list so
		// the selected character is centred.
		Transform tranGrid = this._gobjMember.transform.FindChild("SrvChara/WrcChara");
		if (tranGrid.transform.childCount > 0)
		{
			this.StartCoroutine(setCharaPosition(tranGrid));
		}
		else
		{
			base.StartCoroutine(this.gridClear(tranGrid));
			base.StartCoroutine(this.addCharaIcon(tranGrid));
		}
	}

	/// <summary>アイテム一覧を表示
	/// \~japanese
	/// <para>SUMMARY</para>アイテム一覧と所持数を表示</summary>
	private void setPartsItem()
	{
		// Starts the grid rebuild, then sets the count labels. For costumes these are the costume
		// capacity and the owned count for this character's slot; for goods they are the goods
		// capacity and the count for that goods slot.
		Transform tranGrid = this._gobjParts.transform.FindChild("SrvParts/GrdParts");
		base.StartCoroutine(this.addPartsItem(tranGrid));

		//UI側パーツ数表示
		int intMax = 0;
		int intNow = 0;
		if (this._customNowEquip.CustomItem.IsCostume())
		{
			intMax = DataManager.GetUserStatusData().MaxCostume;
			intNow = DataManager.GetUserItemData().GetEquipCount((short)this._intSelectCharaId, (short)this._customNowEquip.IntPid);
		}
		else
		{
			intMax = DataManager.GetUserStatusData().MaxGoods;
			intNow = DataManager.GetUserItemData().GetGoodsCount((short)this._customNowEquip.IntPid);
		}
		this.setItemInfo(_gobjParts.transform.FindChild("RootEquip"), _customNowEquip.CustomItem);
		this._gobjParts.transform.FindChild("LblCount").GetComponent<UILabel>().text = intNow.ToString();
		this._gobjParts.transform.FindChild("LblMaxCount").GetComponent<UILabel>().text = intMax.ToString();

		this.sortTextUpdate();
	}

	/// <summary>パーツ詳細表示
	/// \~japanese
	/// <para>SUMMARY</para>パーツ詳細の表示設定</summary>
	private void setPartsDetail()
	{
		// Fills the detail page for _customNowParts. The costume section or the goods section is
		// shown according to the opened slot's kind.
		ItemUtility.CreateImage(this._gobjPartsDetail.transform.FindChild("RootLargeIcon"), _customNowParts.CustomItem.GetItemBase());
		ItemUtility.CreateThumbnail(this._gobjPartsDetail.transform.FindChild("RootRight/RootSmallIcon"), _customNowParts.CustomItem.GetItemBase());

		this._gobjPartsDetail.transform.FindChild("RootEquip/LblName").GetComponent<UILabel>().text = this._customNowParts.CustomItem.GetItemBase().Name;

		GameObject gobjCostume = this._gobjPartsDetail.transform.FindChild("RootRight/RootCostume").gameObject;
		GameObject gobjGoods = this._gobjPartsDetail.transform.FindChild("RootRight/RootGoods").gameObject;

		if (this._customNowEquip.CustomItem.IsCostume())
		{	//コスチュームの場合
			gobjCostume.SetActive(true);
			gobjGoods.SetActive(false);

			gobjCostume.transform.FindChild("LblStatus").GetComponent<UILabel>().text = this._customNowParts.CustomItem.MasterCostume.ValueParameter.ToString();
			gobjCostume.transform.FindChild("LblStatusName").GetComponent<UILabel>().text = this._customNowParts.CustomItem.GetItemBase().MasterMusicAttributeData.NameMusicAttribute;
			gobjCostume.transform.FindChild("SprStatusIcon").GetComponent<UISprite>().spriteName = this._customNowParts.CustomItem.GetItemBase().MasterMusicAttributeData.IconMusicAttribute;
		}
		else
		{
			gobjCostume.SetActive(false);
			gobjGoods.SetActive(true);

			gobjGoods.transform.FindChild("LblCharaName").GetComponent<UILabel>().text = this._customNowParts.CustomItem.MasterCharacter.FullName;
			gobjGoods.transform.FindChild("SprRare").GetComponent<UISprite>().spriteName = this._customNowParts.CustomItem.MasterGoods.RareImage;
		}

		// The favourite button shows the remove sprite when the item is already a favourite, since
		// ClickDoFavorite toggles it on this page.
		string stName = "DoFavorite";
		if (this._customNowParts.CustomItem.IsFavorite())
		{
			stName = "DoFavOff";
		}
		this._gobjPartsDetail.transform.FindChild("RootButton/SprDoFavorite").GetComponent<CustomButton>().SetSpriteName(stName);
		// Grade-up is offered only for costumes and enabled when the item allows it. Sell is
		// disabled for equipped or favourite items.
		this._gobjPartsDetail.transform.FindChild("RootButton/SprGradeUp").gameObject.SetActive(this._customNowParts.CustomItem.IsCostume());
		this._gobjPartsDetail.transform.FindChild("RootButton/SprGradeUp").GetComponent<CustomButton>().SetEnable(this._customNowParts.CustomItem.AllowGradeUp());
		this._gobjPartsDetail.transform.FindChild("RootButton/SprDoSell").GetComponent<CustomButton>().SetEnable(!this._customNowParts.CustomItem.IsEquip(0) && !this._customNowParts.CustomItem.IsFavorite());

		// A costume that is already equipped on the current unit cannot be equipped again. A goods
		// item that is already equipped keeps the button enabled but labels it as remove, matching
		// ClickDoEquip sending 0 for that slot.
		stName = "DoEquip";
		bool enable = true;
		if (this._customNowParts.CustomItem.IsCostume())
		{
			enable = !this._customNowParts.CustomItem.IsEquip(this._intUnitIndex);
		}
		else
		{
			if (this._customNowParts.CustomItem.IsEquip(0))
			{
				stName = "DoGoodsRemove";
			}
		}
		this._gobjPartsDetail.transform.FindChild("RootButton/SprDoEquip").GetComponent<CustomButton>().SetSpriteName(stName);
		this._gobjPartsDetail.transform.FindChild("RootButton/SprDoEquip").GetComponent<CustomButton>().SetEnable(enable);
	}

	/// <summary>アイテムボックスのアイテム一覧を表示
	/// \~japanese
	/// <para>SUMMARY</para>アイテムボックスの設定項目を一覧表で表示</summary>
	private void setGoods()
	{
		// Besides the slot grid, each equipped goods slot has a child named "RootItem" plus its
		// slot number that shows the item image. The child is hidden when its slot is empty, and
		// slots without such a child are skipped.
		Transform tranGrid = this._gobjGoods.transform.FindChild("RootLeft/GrdEquip");
		base.StartCoroutine(this.addGoods(tranGrid));

		for (int idx = ContentData.GOODS_PARTS_START; idx < ContentData.GOODS_PARTS_NUM + ContentData.GOODS_PARTS_START; idx++)
		{
			Transform trans = this._gobjGoods.transform.FindChild("RootItem" + idx);
			if (trans != null)
			{
				UserItemData item = DataManager.GetUserGoodsEquipmentData().GetUnit(1).ItemData((short)idx);
				if (item != null)
				{
					trans.gameObject.SetActive(true);
					ItemUtility.CreateImage(trans, item.GetItemBase());
				}
				else
				{
					trans.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>グレードアップ素材一覧
	/// \~japanese
	/// <para>SUMMARY</para>グレードアップ素材枠を作り直します</summary>
	private void setGradeUpList()
	{
		// Destroys the old material cells and creates five empty ones; see addGradeUpItem.
		Transform tranGrid = this._gobjGradeUp.transform.FindChild("GrdParts");
		base.StartCoroutine(this.gridClear(tranGrid));
		base.StartCoroutine(this.addGradeUpItem(tranGrid));
	}

	/// <summary>グレードアップ選択画面パーツ一覧
	/// \~japanese
	/// </summary>
	private void setGradeUpPartsItem()
	{
		// setItemInfo runs after dispGradeUpSelect has set the page, so the header detail uses the
		// SELECT layout. The OK button is enabled only in multi mode.
		Transform tranGrid = this._gobjGradeUpSelect.transform.FindChild("SrvParts/GrdParts");
		base.StartCoroutine(this.addGradeUpSelectItem(tranGrid));
		this.setItemInfo(_gobjGradeUpSelect.transform.FindChild("RootEquip"), _customNowParts.CustomItem);
		this.setGradeUpSelectMode();
		this.sortTextUpdate();
	}

	/// <summary>キャラ名・ステータスを表示
	/// \~japanese
	/// <para>SUMMARY</para>キャラステータス</summary>
	private void setCharaInfo()
	{
		// Shows the attribute icon and value of the selected character in the current unit.
		Transform tranChara = this._gobjMember.transform.FindChild("RootChara");
		tranChara.FindChild("SprIcon").GetComponent<UISprite>().spriteName = DataManager.GetCharacterEquipmentData().GetChara(this._intUnitIndex, this._intSelectCharaId).MasterMusicAttributeData.IconMusicAttribute;
		tranChara.FindChild("LblStatus").GetComponent<UILabel>().text = DataManager.GetCharacterEquipmentData().GetChara(this._intUnitIndex, this._intSelectCharaId).TypeItemValue.ToString();
	}

	/// <summary>アイテムのステータスを表示
	/// \~japanese
	/// <para>SUMMARY</para>アイテムのステータスを表示</summary>
	/// <param name="tran">
	/// \~japanese
	/// <para>PARAM</para>Transform型で参照する</param>
	/// <param name="item">
	/// \~japanese
	/// <para>PARAM</para>UserItemData型で参照する</param>
	private void setItemInfo(Transform tran, UserItemData item)
	{
		// The detail widget is created on first use under the given root and reused after that.
		// Its layout is SELECT only on the material selection page.
		PartsItemDetail detail = tran.GetComponentInChildren<PartsItemDetail>();
		if (detail == null)
		{
			GameObject gobjDetail = Instantiate(Resources.Load(PREFAB_PARTSDETAIL)) as GameObject;
			gobjDetail.transform.parent = tran;
			gobjDetail.transform.localScale = Vector3.one;
			gobjDetail.transform.localPosition = Vector3.zero;
			detail = gobjDetail.transform.GetComponent<PartsItemDetail>();
		}

		PartsItemDetail.DETAIL_TYPE type = PartsItemDetail.DETAIL_TYPE.EQUIP;
		if (this._customNowPage == PAGE_TYPE.GRADEUPSELECT)
		{
			type = PartsItemDetail.DETAIL_TYPE.SELECT;
		}

		detail.SetData(item, type);
	}

	/// <summary>キャラ一覧を生成
	/// \~japanese
	/// <para>SUMMARY</para>キャラアイコンを並べ、ユニット情報を表示します</summary>
	/// <param name="grid">
	/// \~japanese
	/// <para>PARAM</para>キャラ一覧のGridを参照する変数</param>
	private IEnumerator addCharacter(Transform grid)
	{
		// Adds one icon for each main character, numbered from 1. The one-frame wait lets the
		// objects destroyed by gridClear disappear, since Unity destroys them at the end of the
		// frame, so Reposition lays out only the new icons. The unit panel and unit indicator are
		// updated after the layout.
		int idx = 1;
		while (idx < ContentData.MAIN_CHARACTOR_NUM + 1)
		{
			this.addCharacterObject(grid, idx);
			idx++;
		}

		yield return null;

		grid.GetComponent<UIGrid>().Reposition();

		Transform tranRoot = this._gobjCollection.transform.FindChild("RootHeadInfo");
		LiveUnit unit = tranRoot.GetComponentInChildren<LiveUnit>();
		if (unit == null)
		{
			GameObject gobjUnit = Instantiate(Resources.Load(PREFAB_UNIT)) as GameObject;
			gobjUnit.transform.parent = tranRoot;
			gobjUnit.transform.localScale = Vector3.one;
			gobjUnit.transform.localPosition = Vector3.zero;
			unit = gobjUnit.transform.GetComponent<LiveUnit>();
		}
		unit.SetData(this._intUnitIndex, 0.0f, null, null);
		this.setSelection();

		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
		DisplayChanger.SetChangeStart();
	}

	/// <summary>キャラアイコンを1つ生成
	/// \~japanese
	/// </summary>
	/// <param name="grid">
	/// \~japanese
	/// <para>PARAM</para>キャラ一覧のGridを参照する変数</param>
	/// <param name="idx">
	/// \~japanese
	/// <para>PARAM</para>キャラ番号</param>
	private void addCharacterObject(Transform grid, int idx)
	{
		// The click delegate captures this icon, so clickCharacter receives the icon that was
		// tapped.
		GameObject gobj = GameObject.Instantiate(Resources.Load(PREFAB_COLLECTIONCHARAICON)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		CollectionCharaIcon customIcon = gobj.transform.GetComponent<CollectionCharaIcon>();
		EventDelegate ed = new EventDelegate(() =>
		{
			this.clickCharacter(customIcon);
		});

		customIcon.SetData(this._intUnitIndex, idx, ed);
	}

	/// <summary>装備パーツ一覧を表示
	/// \~japanese
	/// <para>SUMMARY</para>装備パーツを生成、または更新します</summary>
	/// <param name="grid">
	/// \~japanese
	/// <para>PARAM</para>パーツ一覧を表示するGridを参照する変数</param>
	private IEnumerator addEquip(Transform grid)
	{
		// The first call creates COSTUME_PARTS_NUM cells, with the first cell mapped to the last
		// slot id. With four parts the order is 4, 1, 2, 3. Later calls keep the cells and refresh
		// them for the current unit and character.
		if (grid.childCount == 0)
		{
			int idx = 0;
			while (idx < ContentData.COSTUME_PARTS_NUM)
			{
				int intIdx = idx;
				if (idx == 0)
				{
					intIdx = ContentData.COSTUME_PARTS_NUM;
				}
				this.addEquipObject(grid, intIdx);
				idx++;
			}
		}
		else
		{
			CollectionEquipItem[] items = grid.GetComponentsInChildren<CollectionEquipItem>();
			int idx = 0;
			while (idx < items.Length)
			{
				items[idx].UpdateData(this._intUnitIndex, this._intSelectCharaId);
				idx++;
			}
		}

		grid.GetComponent<UIGrid>().Reposition();

		yield return null;

		DisplayChanger.SetChangeStart();
	}

	private void addEquipObject(Transform grid, int idx)
	{
		GameObject gobj = Instantiate(Resources.Load(PREFAB_EQUIP)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		CollectionEquipItem customEquip = gobj.transform.GetComponent<CollectionEquipItem>();
		EventDelegate ed = new EventDelegate(() =>
		{
			this.clickParts(customEquip);
		});

		customEquip.SetData(this._intUnitIndex, this._intSelectCharaId, idx, ed);
	}

	/// <summary>キャラアイコン一覧を生成
	/// \~japanese
	/// </summary>
	/// <param name="grid">
	/// \~japanese
	/// <para>PARAM</para>キャラアイコンを並べるGrid</param>
	private IEnumerator addCharaIcon(Transform grid)
	{
		// The wrap component is switched off for one frame before the icons are added and switched
		// on again afterwards.
		grid.GetComponent<UIWrapContent>().enabled = false;

		yield return null;

		grid.GetComponent<UIWrapContent>().enabled = true;

		// The cell height is passed to each icon and later used by setCharaPosition for the scroll
		// offset.
		float fltGridHeight = grid.GetComponent<UIGrid>().cellHeight;
		int idx = 1;

		while (idx < ContentData.MAIN_CHARACTOR_NUM + 1)
		{
			this.addCharaIconObject(grid, idx, fltGridHeight);
			idx++;
		}
		this.StartCoroutine(setCharaPosition(grid));
	}

	/// <summary>
	/// Resets the scroll view, then shifts it by (id - 3) cells. For example, with a cell height of
	/// 100 and character 5 selected, the clip offset moves by -200 and the view by +200.
	/// Re-enabling UICenterOnChild makes it run its enable logic again against the shifted view.
	/// </summary>
	private IEnumerator setCharaPosition(Transform grid)
	{
		float fltGridHeight = grid.GetComponent<UIGrid>().cellHeight;

		grid.GetComponent<UIGrid>().Reposition();
		UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
		srvScroll.ResetPosition();
		srvScroll.panel.clipOffset += new Vector2(0.0f, fltGridHeight * (3 - _intSelectCharaId));
		srvScroll.transform.localPosition += new Vector3(0.0f, fltGridHeight * (_intSelectCharaId - 3), 0.0f);

		grid.GetComponent<UICenterOnChild>().enabled = false;
		grid.GetComponent<UICenterOnChild>().enabled = true;

		yield return null;

		DisplayChanger.SetChangeStart();
	}

	/// <summary>
	/// The cursor is reset to -1 so the first SetCharaEquip call after a rebuild plays no scroll
	/// sound. Each icon's delegate captures its own character number.
	/// </summary>
	private void addCharaIconObject(Transform grid, int idx, float fltGridHeight)
	{
		GameObject gobj = GameObject.Instantiate(Resources.Load(PREFAB_CHARAICON)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		this._intCursorSrvChara = -1;
		CharaIcon customIcon = gobj.transform.GetComponent<CharaIcon>();
		customIcon.SetData(idx, fltGridHeight,
		() =>
		{
			SetCharaEquip(idx);
		}, null);
	}

	/// <summary>
	/// Waits one frame first so that cleared objects are gone. The first call creates
	/// GOODS_PARTS_NUM slots starting at GOODS_PARTS_START for unit 0; later calls refresh the
	/// existing slots in place.
	/// </summary>
	private IEnumerator addGoods(Transform grid)
	{
		yield return null;

		if (grid.childCount == 0)
		{
			int idx = ContentData.GOODS_PARTS_START;
			while (idx < ContentData.GOODS_PARTS_NUM + ContentData.GOODS_PARTS_START)
			{
				this.addGoodsObject(grid, idx);
				idx++;
			}
		}
		else
		{
			CollectionEquipItem[] items = grid.GetComponentsInChildren<CollectionEquipItem>();
			int idx = 0;
			while (idx < items.Length)
			{
				items[idx].UpdateData(0, this._intSelectCharaId);
				idx++;
			}
		}

		grid.GetComponent<UIGrid>().Reposition();

		yield return null;

		DisplayChanger.SetChangeStart();
	}

	private void addGoodsObject(Transform grid, int idx)
	{
		GameObject gobj = Instantiate(Resources.Load(PREFAB_EQUIP)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		CollectionEquipItem customEquip = gobj.transform.GetComponent<CollectionEquipItem>();
		EventDelegate ed = new EventDelegate(() =>
		{
			this.clickParts(customEquip);
		});

		customEquip.SetData(0, this._intSelectCharaId, idx, ed);
	}

	/// <summary>パーツ一覧を生成
	/// \~japanese
	/// </summary>
	/// <param name="grid">
	/// \~japanese
	/// <para>PARAM</para>パーツを並べるGrid</param>
	private IEnumerator addPartsItem(Transform grid)
	{
		// Sorts the relevant item list, then makes the grid hold exactly as many cells as the
		// capacity. If the cell count differs, the grid is rebuilt. If it matches, the cells are
		// reused: the current multi-selection is saved by item number, the data is refilled, and
		// matching items are selected again. Cells beyond the owned count are emptied. For
		// example, a capacity of 50 with 12 owned fills cells 0–11 and clears cells 12–49.
		int intCount = 0;
		if (this._customNowEquip.CustomItem.IsCostume())
		{
			DataManager.GetUserItemData().DoSort(ContentData.SortOrderKind.COSTUME);
			intCount = DataManager.GetUserStatusData().MaxCostume;
		}
		else
		{
			DataManager.GetUserItemData().DoSort(ContentData.SortOrderKind.GOODS);
			intCount = DataManager.GetUserStatusData().MaxGoods;
		}

		CollectionPartsItem[] customItems = grid.GetComponentsInChildren<CollectionPartsItem>();

		//個数が所持上限数と同じ場合は情報のみクリアで新規作成はしない
		if (customItems.Length != intCount)
		{
			// The clear is not awaited. The yield that follows lets the destroyed cells go before
			// the new ones are laid out.
			this.StartCoroutine(this.gridClear(grid));

			yield return null;

			int idx = 0;
			while (idx < intCount)
			{
				this.addPartsItemObject(grid, idx);
				idx++;
			}
			grid.GetComponent<UIGrid>().Reposition();
			UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
			srvScroll.ResetPosition();
		}
		else
		{	//選択項目を保存
			int[] selectList = this.getSelectList();
			this.clearSelectList();

			//情報を入れ直し
			int idx = 0;
			while (idx < customItems.Length)
			{
				customItems[idx].SelectOff();
				if (DataManager.GetUserItemData().GetEquipCount((short)this._intSelectCharaId, (short)this._customNowEquip.IntPid) > idx)
				{
					customItems[idx].SetData(DataManager.GetUserItemData().GetItemList((short)this._intSelectCharaId, (short)this._customNowEquip.IntPid)[idx], this._intUnitIndex);

					//元の項目が選択中なら再度選ぶ
					for (int idxs = 0; idxs < selectList.Length; idxs++)
					{
						if (selectList[idxs] == customItems[idx].CustomItem.ItemGetNumber)
						{
							customItems[idx].SelectOn();
							this._lstSelectGradeUp.Add(customItems[idx]);
							break;
						}
					}
				}
				else
				{
					customItems[idx].PointClear();
				}
				idx++;
			}
		}

		yield return null;

		DisplayChanger.SetChangeStart();
	}

	/// <summary>
	/// Each cell gets a tap delegate and a long-press delegate bound to itself. Cells at or beyond
	/// the owned count are created empty.
	/// </summary>
	private void addPartsItemObject(Transform grid, int idx)
	{
		GameObject gobj = GameObject.Instantiate(Resources.Load(PREFAB_PARTS)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		CollectionPartsItem customParts = gobj.transform.GetComponent<CollectionPartsItem>();
		EventDelegate ed = new EventDelegate(() =>
		{
			this.clickPartsItem(customParts);
		});
		EventDelegate edl = new EventDelegate(() =>
		{
			this.clickPartsItemLong(customParts);
		});

		if (DataManager.GetUserItemData().GetEquipCount((short)this._intSelectCharaId, (short)this._customNowEquip.IntPid) > idx)
		{
			customParts.SetData(DataManager.GetUserItemData().GetItemList((short)this._intSelectCharaId, (short)this._customNowEquip.IntPid)[idx], this._intUnitIndex);
		}
		else
		{
			customParts.PointClear();
		}
		customParts.SetEvent(ed, edl);
	}

	/// <summary>グレードアップのリスト
	/// \~japanese
	/// <para>SUMMARY</para>素材リスト</summary>
	private IEnumerator addGradeUpItem(Transform grid)
	{
		// A new five-slot array is assigned before the first yield, so any slot references held by
		// callers are replaced.
		this._customGradeUpParts = new CollectionPartsItem[5];

		yield return null;

		int idx = 0;
		while (idx < MULTI_SELECT_MAX)
		{
			this.addGradeUpItemObject(grid, idx);
			idx++;
		}
		grid.GetComponent<UIGrid>().Reposition();

		yield return null;

		DisplayChanger.SetChangeStart();
	}

	/// <summary>
	/// idx is captured so each slot's tap opens selection for its own position.
	/// </summary>
	private void addGradeUpItemObject(Transform grid, int idx)
	{
		GameObject gobj = GameObject.Instantiate(Resources.Load(PREFAB_PARTS)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		CollectionPartsItem customParts = gobj.transform.GetComponent<CollectionPartsItem>();
		EventDelegate ed = new EventDelegate(() =>
		{
			this.clickGradeUpParts(customParts, idx);
		});
		EventDelegate edRe = new EventDelegate(() =>
		{
			this.clickRemove(customParts);
		});

		customParts.PointClear();
		customParts.SetEvent(ed, null);
		customParts.SetRemoveClick(edRe);

		this._customGradeUpParts[idx] = customParts;
	}

	///	<summary>グレードアップ素材選択画面のパーツ一覧を表示
	/// \~japanese
	/// </summary>
	/// <param name="grid">
	/// \~japanese
	/// <para>PARAM</para>素材一覧を表示するGridを参照する変数</param>
	private IEnumerator addGradeUpSelectItem(Transform grid)
	{
		// Makes the cell count match GetGoodsCount(0) in the same way as addPartsItem. Here the
		// selection is saved straight from _lstSelectGradeUp, not through getSelectList, so slots
		// put into the list in single mode are still marked as selected.
		yield return null;

		DataManager.GetUserItemData().DoSort(ContentData.SortOrderKind.GRADEUP);
		CollectionPartsItem[] customItems = grid.GetComponentsInChildren<CollectionPartsItem>();

		//個数が所持数と同じ場合は情報のみクリアで新規作成はしない
		if (customItems.Length != DataManager.GetUserItemData().GetGoodsCount(0))
		{
			base.StartCoroutine(this.gridClear(grid));

			yield return null;

			int idx = 0;
			while (idx < DataManager.GetUserItemData().GetGoodsCount(0))
			{
				this.addGradeUpSelectItemObject(grid, idx);
				idx++;
			}
			grid.GetComponent<UIGrid>().Reposition();
			UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
			srvScroll.ResetPosition();
		}
		else
		{	//選択項目を保存
			int[] selectList = new int[this._lstSelectGradeUp.size];
			for (int idx = 0; idx < this._lstSelectGradeUp.size; idx++)
			{
				selectList[idx] = this._lstSelectGradeUp[idx].CustomItem.ItemGetNumber;
			}
			this.clearSelectList();

			//情報を入れ直し
			for (int idx = 0; idx < customItems.Length; idx++)
			{
				customItems[idx].SelectOff();
				// Cell idx takes the goods list entry idx, in the order just applied by DoSort.
				customItems[idx].SetData(DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemGoods)[idx], 0);
				//元の項目が選択中なら再度選ぶ
				for (int idxs = 0; idxs < selectList.Length; idxs++)
				{
					if (selectList[idxs] == customItems[idx].CustomItem.ItemGetNumber)
					{
						customItems[idx].SelectOn();
						this._lstSelectGradeUp.Add(customItems[idx]);
						break;
					}
				}
			}
		}
		yield return null;

		DisplayChanger.SetChangeStart();
	}

	private void addGradeUpSelectItemObject(Transform grid, int idx)
	{
		GameObject gobj = GameObject.Instantiate(Resources.Load(PREFAB_PARTS)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;

		CollectionPartsItem customParts = gobj.transform.GetComponent<CollectionPartsItem>();
		EventDelegate ed = new EventDelegate(() =>
		{
			this.clickGradeUpSelectParts(customParts);
		});

		customParts.SetData(DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemGoods)[idx], 0);
		customParts.SetEvent(ed, null);
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays the same during the loop
	/// and every child is visited. Deactivating each one hides it at once.
	/// </summary>
	private IEnumerator gridClear(Transform grid)
	{
		int idx = 0;
		while (idx < grid.childCount)
		{
			GameObject gobj = grid.GetChild(idx).gameObject;
			gobj.SetActive(false);
			GameObject.Destroy(gobj);
			idx++;
		}
		yield return null;
	}

	/// <summary>
	/// Enabled only after ClickCopy has stored a unit index above 0.
	/// </summary>
	private void setPasteButton()
	{
		this._gobjCollection.transform.FindChild("SprPaste").GetComponent<CustomButton>().SetEnable(this._intSelectCopyUnit > 0);
	}

	/// <summary>
	/// Favourite and sell on the list page act only on a multi-selection, so they are enabled only
	/// in multi mode.
	/// </summary>
	private void setPartsMode()
	{
		this._gobjParts.transform.FindChild("RootButton/SprDoFavorite").GetComponent<CustomButton>().SetEnable(this._blnMultiMode);
		this._gobjParts.transform.FindChild("RootButton/SprDoSell").GetComponent<CustomButton>().SetEnable(this._blnMultiMode);
	}

	private void setGradeUpSelectMode()
	{
		this._gobjGradeUpSelect.transform.FindChild("RootButton/SprDoOK").GetComponent<CustomButton>().SetEnable(this._blnMultiMode);
	}

	/// <summary>
	/// Refreshes every icon's selection mark and the unit panel after the recommended character
	/// changes.
	/// </summary>
	private void resetRecommendChara()
	{
		CollectionCharaIcon[] faceIcons = this._gobjCollection.transform.FindChild("PnlUnit/RootCharaList/GrdUnit").GetComponentsInChildren<CollectionCharaIcon>();
		if (faceIcons != null)
		{
			foreach (CollectionCharaIcon icon in faceIcons)
			{
				icon.SetSelectCid();
			}
		}

		Transform tranRoot = this._gobjCollection.transform.FindChild("RootHeadInfo");
		LiveUnit unit = tranRoot.GetComponentInChildren<LiveUnit>();
		if (unit != null)
		{
			unit.SetData(this._intUnitIndex, 0.0f, null, null);
		}
	}

	/// <summary>
	/// Each icon calls this with its own number as the list scrolls. The scroll sound plays when
	/// the reported icon changes, but not on the first report after a rebuild or while a page
	/// change is running. The model and stats switch only after the spring or drag has stopped and
	/// the centred character differs from the selected one.
	/// </summary>
	public void SetCharaEquip(int idx)
	{
		if (this._intCursorSrvChara != idx)
		{
			if (this._intCursorSrvChara >= 0 && !DisplayChanger.BlnChanging && this.scrollAudio != null)
			{
				Singleton<SoundManager>.Instance.PlaySEOnlyOne(this.scrollAudio);
			}
			this._intCursorSrvChara = idx;
		}

		if (this.enableSpring())
		{
			return;
		}

		if (this._intSelectCharaId != idx)
		{
			this._intSelectCharaId = idx;
			this.changeModel();
			this.setCharaInfo();
			this.setEquip();
		}
	}

	/// <summary>
	/// Sums, for every filled material slot, its point value and its heart cost against the open
	/// costume. For example, materials worth 30 and 50 show 80. The heart total is kept in
	/// _intHeart for the affordability check in ClickDoGradeUp, and the button is enabled only when
	/// at least one slot is filled.
	/// </summary>
	public void setGradeUpExp()
	{
		bool blnParts = false;

		UILabel lblExpGet = this._gobjGradeUp.transform.FindChild("RootHeadInfo/LblGetExp").GetComponent<UILabel>();
		UILabel lblExpNext = this._gobjGradeUp.transform.FindChild("RootHeadInfo/LblNextExp").GetComponent<UILabel>();
		UILabel lblHeart = this._gobjGradeUp.transform.FindChild("RootHeadInfo/LblHeart").GetComponent<UILabel>();

		//Exp、Heart設定
		int intGetEXP = 0;
		this._intHeart = 0;
		for (int idx = 0; idx < this._customGradeUpParts.Length; idx++)
		{
			if (this._customGradeUpParts[idx] != null && this._customGradeUpParts[idx].CustomItem != null)
			{
				intGetEXP += this._customGradeUpParts[idx].CustomItem.MasterGoods.PointUpValue;
				this._intHeart += this._customGradeUpParts[idx].CustomItem.MasterGoods.GradeUpConsumptionSmile(this._customNowParts.CustomItem.MasterCostume);
				blnParts = true;
			}
		}
		lblExpGet.text = intGetEXP.ToString();
		lblExpNext.text = this._customNowParts.CustomItem.IntNextExp().ToString();
		lblHeart.text = this._intHeart.ToString();

		this._gobjGradeUp.transform.FindChild("SprDoGradeUp").GetComponent<CustomButton>().SetEnable(blnParts);
	}

	/// <summary>
	/// With isGoods true, the collection back button slides out and the goods one slides in; with
	/// false, the reverse happens.
	/// </summary>
	public void setBack(bool isGoods)
	{
		GameObject gobjBackColl = base.transform.FindChild("SprBack").gameObject;
		GameObject gobjBackGood = base.transform.FindChild("SprBackGoods").gameObject;
		GameObject start, stop;
		if (isGoods)
		{
			start = gobjBackColl;
			stop = gobjBackGood;
		}
		else
		{
			start = gobjBackGood;
			stop = gobjBackColl;
		}

		base.StartCoroutine(DisplayChanger.ObjectChange(start, stop, isGoods, isGoods, null, 0.0f, false, true));
	}

	/// <summary>
	/// The unit indicator is created on first use with the unit count and current unit; after that
	/// it only marks the current unit.
	/// </summary>
	public void setSelection()
	{
		Transform tranRoot = this._gobjCollection.transform.FindChild("RootPoint");
		SelectionPoint point = tranRoot.GetComponentInChildren<SelectionPoint>();

		if (point == null)
		{
			GameObject gobjPoint = Instantiate(Resources.Load(PREFAB_SELECTION)) as GameObject;
			gobjPoint.transform.parent = tranRoot;
			gobjPoint.transform.localScale = Vector3.one;
			gobjPoint.transform.localPosition = Vector3.zero;
			point = gobjPoint.transform.GetComponent<SelectionPoint>();
			point.SetInit(ContentData.COSTUME_UNIT_NUM, this._intUnitIndex);
		}
		else
		{
			point.SetOn(this._intUnitIndex);
		}
	}

	/// <summary>
	/// True while the character list is still springing into place or being dragged, so
	/// SetCharaEquip does not switch characters mid-scroll.
	/// </summary>
	private bool enableSpring()
	{
		SpringPanel sprP = this._gobjMember.transform.FindChild("SrvChara").GetComponent<SpringPanel>();
		if (sprP != null && sprP.enabled)
		{
			return true;
		}

		UIScrollView srv = this._gobjMember.transform.FindChild("SrvChara").GetComponent<UIScrollView>();
		if (srv != null && srv.isDragging)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates one resource holder for each distinct small icon asset among owned costumes and
	/// goods. ContainsKey skips assets seen before, and the load callback does nothing. The holders
	/// live until OnDestroy disposes them.
	/// </summary>
	public void SetItemAsset()
	{
		string asset = string.Empty;

		List<UserItemData> costumeList = DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemCostume);
		foreach(UserItemData uid in costumeList)
		{
			asset = uid.GetItemBase().SmallIconAsset;
			if(!this._AtlasList.ContainsKey(asset))
			{
				this._AtlasList[asset] = new TResourceAutoPtr<AssetBundleResourceObject>();
				this._AtlasList[asset].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(asset, (arg) =>
				{
					return;
				}));
			}
		}

		List<UserItemData> goodList = DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemGoods);
		foreach (UserItemData uid in goodList)
		{
			asset = uid.GetItemBase().SmallIconAsset;
			if (!this._AtlasList.ContainsKey(asset))
			{
				this._AtlasList[asset] = new TResourceAutoPtr<AssetBundleResourceObject>();
				this._AtlasList[asset].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(asset, (arg) =>
				{
					return;
				}));
			}
		}
	}

	/// <summary>
	/// Tells the loader which character is selected and asks it to switch models; nothing happens
	/// without a loader.
	/// </summary>
	private void changeModel()
	{
		if (this._customModelLoader != null)
		{
			this._customModelLoader.IntSelectCharaId = this._intSelectCharaId;
			this._customModelLoader.CharaChange();
		}
	}

	/// <summary>
	/// Keeps both the current page and the target page active, so the transition can animate
	/// between them, and deactivates every other page. For example, going from MEMBER to PARTS
	/// leaves only those two active.
	/// </summary>
	private void changePage(PAGE_TYPE type)
	{
		this._gobjCollection.SetActive(this._customNowPage == PAGE_TYPE.COLLECTION || type == PAGE_TYPE.COLLECTION);
		this._gobjMember.SetActive(this._customNowPage == PAGE_TYPE.MEMBER || type == PAGE_TYPE.MEMBER);
		this._gobjParts.SetActive(this._customNowPage == PAGE_TYPE.PARTS || type == PAGE_TYPE.PARTS);
		this._gobjPartsDetail.SetActive(this._customNowPage == PAGE_TYPE.PARTSDETAIL || type == PAGE_TYPE.PARTSDETAIL);
		this._gobjGradeUp.SetActive(this._customNowPage == PAGE_TYPE.GRADEUP || type == PAGE_TYPE.GRADEUP);
		this._gobjGradeUpSelect.SetActive(this._customNowPage == PAGE_TYPE.GRADEUPSELECT || type == PAGE_TYPE.GRADEUPSELECT);
		this._gobjGoods.SetActive(this._customNowPage == PAGE_TYPE.GOODS || type == PAGE_TYPE.GOODS);
		this._gobjPartsLevelUp.SetActive(this._customNowPage == PAGE_TYPE.PARTSLEVELUP || type == PAGE_TYPE.PARTSLEVELUP);

		this.changeModel();

		// The back buttons are hidden on the character page. Leaving that page shows the
		// collection back button again; the goods back button is handled by setBack.
		if (type == PAGE_TYPE.MEMBER)
		{
			GameObject gobjBackCollection = base.transform.FindChild("SprBack").gameObject;
			if (gobjBackCollection != null)
			{
				gobjBackCollection.SetActive(false);
			}

			GameObject gobjBackGoods = base.transform.FindChild("SprBackGoods").gameObject;
			if(gobjBackGoods != null)
			{
				gobjBackGoods.SetActive(false);
			}
		}
		else if (this._customNowPage == PAGE_TYPE.MEMBER)
		{
			GameObject gobjBackCollection = base.transform.FindChild("SprBack").gameObject;
			if (gobjBackCollection != null)
			{
				gobjBackCollection.SetActive(true);
			}
		}

		// From here on _customNowPage is the new page.
		this._customNowPage = type;

		if(type != PAGE_TYPE.PARTSLEVELUP)
		{
			int nonType = (int)type;
			int nonData = -1;
			int nonSub = -1;
			// The header gets the page's own number, except that PARTS and PARTSDETAIL both send 3
			// with the slot's Pid and the character id (0 for goods), and GRADEUPSELECT sends 5,
			// the value of GRADEUP. The level-up page leaves the header unchanged.
			if (type == PAGE_TYPE.PARTS || type == PAGE_TYPE.PARTSDETAIL)
			{
				nonType = 3;
				nonData = this._customNowEquip.CustomItem.Pid;
				if (this._customNowEquip.CustomItem.IsCostume())
				{
					nonSub = this._intSelectCharaId;
				}
				else
				{
					nonSub = 0;
				}
			}
			else if(type == PAGE_TYPE.GRADEUPSELECT)
			{
				nonType = 5;
			}
			MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID, nonType, nonSub, nonData);
		}

		if (this._customModelLoader != null)
		{
			// Model prefab loading is active only while the character page is shown.
			_customModelLoader.SetPrefabLoadingActive(type == PAGE_TYPE.MEMBER);
		}
	}

	#endregion

}
