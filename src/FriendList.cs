/*
 * Runs a friend list screen and a friend detail screen, which live under two child roots found in
 * Start; SetFriendInit needs those roots and supplies the parent Option that callbacks notify.
 * setFriend fills a grid with FriendIcon instances from DataManager's friend data, rebuilding or
 * rebinding them in a coroutine. A tap opens one friend's detail view. A long tap enters
 * multi-select mode, in which tapped icons collect in _lstSelectFriend. Delete, favorite and agree
 * send server requests with the chosen uids, and their callbacks switch back to the list root and
 * redraw it.
 */
using UnityEngine;
using System.Collections;

public class FriendList : MonoBehaviour
{
	private const string ROOT_NAME_FRIENDLIST = "RootFriendList";
	private const string ROOT_NAME_FRIENDDETAIL = "RootFriendDetail";
	private const string PREFAB_FRIEND = "Prefabs/Option/FriendIcon";

	private enum SORT_TYPE {
		AGREE,
		CHARACTER,
		FAVORITE,
	}

	/// <summary>
	/// True while multi-select is on; getSelectList returns an empty array whenever it is false,
	/// even if icons are still listed.
	/// </summary>
	private bool _blnMultiMode = false;
	private GameObject _gobjFriend = null;
	private GameObject _gobjFriDetail = null;
	private Option _customParent = null;
	/// <summary>
	/// The friend opened by a single tap; single-mode delete, favorite and agree all read its uid.
	/// </summary>
	private FriendIcon _customSelectFriend = null;
	private BetterList<FriendIcon> _lstSelectFriend = new BetterList<FriendIcon>();

	/// <summary>
	/// Download of the detail view's large icon, separate from each FriendIcon's own download.
	/// </summary>
	private TResourceAutoPtr<DownloadResourceObject> _resTex = new TResourceAutoPtr<DownloadResourceObject>();

	private void Start()
	{
		_gobjFriend = transform.FindChild(ROOT_NAME_FRIENDLIST).gameObject;
		_gobjFriDetail = transform.FindChild(ROOT_NAME_FRIENDDETAIL).gameObject;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Returns selected uids in selection order, so selecting A then C gives {A, C}.
	/// </summary>
	private string[] getSelectList()
	{
		string[] res = new string[0];
		if (!_blnMultiMode) { return res; }

		res = new string[_lstSelectFriend.size];
		for (int i=0; i<_lstSelectFriend.size; ++i) {
			res[i] = _lstSelectFriend[i].CustomFriend.UidFriend;
		}
		return res;
	}
	private void clearSelectList()
	{
		// Only swaps in a new list; the SprSelect flags on the icons are left for the caller to
		// reset.
		_lstSelectFriend = new BetterList<FriendIcon>();
	}

	public void ClickSort()
	{
		// Moves to the next sort order; addFriend then applies it through DoSort before rebinding
		// the icons.
		DataManager.GetUserFriendData().SortNext();
		setFriend();
	}
	public void ClickDoDelete()
	{
		string[] strList;
		if (_blnMultiMode) {
			strList = getSelectList();
			// Multi mode with nothing selected sends nothing.
			if (strList.Length < 1) { return; }
		}
		else {
			strList = new string[]{_customSelectFriend.CustomFriend.UidFriend};
		}

		// The request goes out only after the user confirms, and the lambda captures strList as
		// built here.
		DialogUtil.OpenDefaultDialogConfirm("削除確認", "\n\n削除してもよろしいですか？", () => {
			doDelete(strList);
		});

	}
	private void doDelete(string[] strList)
	{
		Connect312UpdateFriendDelete.StartConnection(strList, deleteCallback);
	}
	/// <summary>
	/// Back to the list root, out of multi mode, selection dropped, then the grid is redrawn so
	/// deleted entries vanish.
	/// </summary>
	private void deleteCallback()
	{
		_customParent.DispFriend();
		StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(_gobjFriDetail, _gobjFriend));
		_blnMultiMode = false;
		clearSelectList();
		setFriend();
	}

	public void ClickDoFavorite()
	{
		string[] strList;
		// Multi mode always sends the favorite status. In single mode it toggles: a friend already
		// favorite is sent StatusFriend instead.
		ContentData.EnumFriendStatusFlag status = ContentData.EnumFriendStatusFlag.StatusFavorite;
		if (_blnMultiMode) {
			strList = getSelectList();
			if (strList.Length < 1) { return; }
		}
		else {
			strList = new string[]{_customSelectFriend.CustomFriend.UidFriend};
			if (_customSelectFriend.CustomFriend.IsFavorite()) {
				status = ContentData.EnumFriendStatusFlag.StatusFriend;
			}
		}

		Connect317UpdateFriendFavorite.StartConnection(strList, (int)status, favoriteCallback);
	}
	private void favoriteCallback()
	{
		// If the error check fails, the screen is left as it is.
		if (!ConnectErrorCheckUtility.Check317Error()) { return; }

		_customParent.DispFriend();
		StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(_gobjFriDetail, _gobjFriend));
		_blnMultiMode = false;
		clearSelectList();
		setFriend();
	}

	public void ClickDoAgree()
	{
		// Agree always acts on the single friend opened in the detail view.
		Connect313UpdateFriendApply.StartConnection(new string[]{_customSelectFriend.CustomFriend.UidFriend}, agreeCallback);
	}
	private void agreeCallback()
	{
		if (!ConnectErrorCheckUtility.Check313Error()) { return; }

		_customParent.DispFriend();
		StartCoroutine(DisplayChanger.ObjectChangeNoAnimWait(_gobjFriDetail, _gobjFriend));
		setFriend();
	}

	private void clickFriend(FriendIcon friend)
	{
		// The sound type starts at None, and only branches that accept the tap set Decided, so an
		// ignored tap on a favorite in multi mode stays silent.
		friend.setSe(CustomButton.SEType.None);

		if (_blnMultiMode) {
			// Favorites can never join a multi-selection.
			if (friend.CustomFriend.IsFavorite()) { return; }
			if (friend.BlnIsSelect) {
				friend.setSe(CustomButton.SEType.Decided);
				friend.SelectOff();
				// Drops the list entry whose uid matches the icon just deselected.
				for (int i=0;i<_lstSelectFriend.size;++i) {
					if (_lstSelectFriend[i].CustomFriend.UidFriend == friend.CustomFriend.UidFriend) {
						_lstSelectFriend.RemoveAt(i);
					}
				}
				// Deselecting the last icon leaves multi mode and disables the bulk buttons.
				if (_lstSelectFriend.size == 0) {
					_blnMultiMode = false;
					setButtonMode();
				}
			}
			else {
				friend.setSe(CustomButton.SEType.Decided);
				friend.SelectOn();
				_lstSelectFriend.Add(friend);
			}
		}
		else {
			friend.setSe(CustomButton.SEType.Decided);
			_customSelectFriend = friend;
			// A friend still marked new is first sent a status update, StatusFriend for a mutual
			// friend and StatusFollower otherwise, and the detail view opens only after that reply
			// with isApi true.
			if (_customSelectFriend.CustomFriend.IsNew()) {
				ContentData.EnumFriendStatusFlag status = ContentData.EnumFriendStatusFlag.StatusFollower;
				if (_customSelectFriend.CustomFriend.IsFriend()) {
					status = ContentData.EnumFriendStatusFlag.StatusFriend;
				}
				Connect317UpdateFriendFavorite.StartConnection(new string[]{_customSelectFriend.CustomFriend.UidFriend}, (int)status, () => {
					friendDetailDisplay(true);
				});
			}
			else {
				friendDetailDisplay(false);
			}
		}
	}
	private void clickFriendLong(FriendIcon friend)
	{
		friend.setSe(CustomButton.SEType.None);

		// Long taps are ignored while already in multi mode and on favorites.
		if (_blnMultiMode) { return; }

		if (friend.CustomFriend.IsFavorite()) { return; }
		friend.setSe(CustomButton.SEType.Decided);
		// Turns multi mode on and then reuses clickFriend so the pressed icon becomes the first
		// selected entry.
		_blnMultiMode = true;
		setButtonMode();
		clickFriend(friend);
	}

	public void SetFriendInit(Option opt)
	{
		_customParent = opt;
		_blnMultiMode = false;
		setFriend();
	}
	private void setFriend()
	{
		Transform grid = _gobjFriend.transform.FindChild("SrvFriend/GrdFriend");
		// The grid fills over later frames in the coroutine, while the count labels and sort
		// sprite below update at once.
		StartCoroutine(addFriend(grid));
		_gobjFriend.transform.FindChild("LblCount").GetComponent<UILabel>().text = DataManager.GetUserFriendData().GetCount().ToString();
		_gobjFriend.transform.FindChild("LblMaxCount").GetComponent<UILabel>().text = DataManager.GetUserStatusData().MaxFriend.ToString();
		setButtonMode();
		_gobjFriend.transform.FindChild("SprNowSort").GetComponent<UISprite>().spriteName = DataManager.GetUserFriendData().SortImage();
	}
	private IEnumerator addFriend(Transform grid)
	{
		DataManager.GetUserFriendData().DoSort();
		FriendIcon[] friends = grid.GetComponentsInChildren<FriendIcon>();

		// When the icon count differs from the data count, every icon is destroyed and rebuilt.
		// Otherwise the icons are rebound by index. For example, a sort change keeps 10 icons for
		// 10 friends, while a deletion leaves 9 friends against 10 icons and forces a rebuild.
		if (friends.Length != DataManager.GetUserFriendData().GetCount()) {
			StartCoroutine(gridClear(grid));
			// Unity's Destroy takes effect at the end of the frame, so waiting one frame lets old
			// children leave the grid before new ones are added and repositioned.
			yield return null;
			for (int i = 0; i < DataManager.GetUserFriendData().GetCount(); ++i) {
				addFriendObject(grid, i);
			}
			grid.GetComponent<UIGrid>().Reposition();

			UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
			srvScroll.ResetPosition();
		}
		else {
			// The old uids are captured before clearing, so selection follows the same friends
			// after re-sorting; outside multi mode this array is empty.
			string[] oldList = getSelectList();
			clearSelectList();

			for (int i=0; i<friends.Length; ++i) {
				friends[i].SelectOff();
				// Icons are matched to list entries by their order from GetComponentsInChildren,
				// so icon i shows the i-th sorted friend.
				friends[i].SetFriendData(DataManager.GetUserFriendData().GetList()[i]);
				for (int j=0; j<oldList.Length; ++j) {
					if (oldList[j].Equals(friends[i].CustomFriend.UidFriend)) {
						friends[i].SelectOn();
						_lstSelectFriend.Add(friends[i]);
						break;
					}
				}
			}
		}

		yield return null;

		DisplayChanger.SetChangeStart();
	}
	private void addFriendObject(Transform grid, int idx)
	{
		GameObject gobj = Instantiate(Resources.Load(PREFAB_FRIEND)) as GameObject;
		gobj.transform.parent = grid;
		gobj.transform.localScale = Vector3.one;
		FriendIcon customfriend = gobj.transform.GetComponent<FriendIcon>();

		// Each lambda captures its own icon, so the shared handlers know which icon was tapped.
		EventDelegate eveClick = new EventDelegate(()=>{clickFriend(customfriend);});
		EventDelegate eventLong = new EventDelegate(()=>{clickFriendLong(customfriend);});
		customfriend.SetFriendData(DataManager.GetUserFriendData().GetList()[idx], eveClick);
		customfriend.SetIconLongTap(eventLong);
	}
	private IEnumerator gridClear(Transform grid)
	{
		// Index-based removal stays valid because Destroy is deferred; SetActive(false) hides each
		// child immediately.
		for (int i = 0; i < grid.childCount; ++i) {
			GameObject gobj = grid.GetChild(i).gameObject;
			gobj.SetActive(false);
			Destroy(gobj);
		}

		yield return null;
	}

	private void friendDetailDisplay(bool isApi)
	{
		// After a status update, an error stops here. On success the icon is rebound to the
		// refreshed record looked up by uid.
		if (isApi && !ConnectErrorCheckUtility.Check317Error()) { return; }

		if (isApi) {
			_customSelectFriend.SetFriendData(DataManager.GetUserFriendData().GetFriend(_customSelectFriend.CustomFriend.UidFriend));
		}
		StartCoroutine( DisplayChanger.ObjectChange(_gobjFriend, _gobjFriDetail, true, false, null, 0.0f, false, true) );
		setDetail();
		_customParent.DispFriendDetail();

		DisplayChanger.SetChangeStart();
	}
	private void setDetail()
	{
		_gobjFriDetail.transform.FindChild("LblRank").GetComponent<UILabel>().text = _customSelectFriend.CustomFriend.Rank.ToString();
		_gobjFriDetail.transform.FindChild("LblUserName").GetComponent<UILabel>().text = _customSelectFriend.CustomFriend.Uname;
		_gobjFriDetail.transform.FindChild("SprFrame").GetComponent<UISprite>().color = _customSelectFriend.CustomFriend.MasterCharactor.GetColor();
		
		setDetailButtonMode();

		UITexture texIcon = _gobjFriDetail.transform.FindChild("TexIcon").GetComponent<UITexture>();
		GameObject gobjDefaultIcon = _gobjFriDetail.transform.FindChild("SprDefaultIcon").gameObject;

		// The large-icon download shows the character's default image first and replaces it with
		// the texture only on a DownloadResourceObject result.
		_resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<DownloadResourceObject>(
			_customSelectFriend.CustomFriend.GetLargeIconImage(),
		(o) => {

			texIcon.gameObject.SetActive(false);
			gobjDefaultIcon.SetActive(true);
			gobjDefaultIcon.transform.GetComponent<UISprite>().spriteName = _customSelectFriend.CustomFriend.MasterCharactor.DefaultImage;
			if (o.IsFailed()) {
				_resTex.Reset();
				return;
			}

			DownloadResourceObject downloadRes = o as DownloadResourceObject;
			if (downloadRes != null) {
				texIcon.gameObject.SetActive(true);
				gobjDefaultIcon.SetActive(false);
				texIcon.mainTexture = downloadRes.GetTexture2D();
				return;
			}

			_resTex.Reset();
			return;
		}));
	}
	private void setButtonMode()
	{
		// The bulk favorite and delete buttons are usable only in multi mode.
		_gobjFriend.transform.FindChild("RootButton/SprDoFavorite").GetComponent<CustomButton>().SetEnable(_blnMultiMode);
		_gobjFriend.transform.FindChild("RootButton/SprDoDelete").GetComponent<CustomButton>().SetEnable(_blnMultiMode);
	}
	private void setDetailButtonMode()
	{
		// Agree is enabled only for non-friends and delete only for non-favorites. The favorite
		// button switches its sprite between add and remove and is enabled only for friends.
		_gobjFriDetail.transform.FindChild("RootButton/SprDoAgree").GetComponent<CustomButton>().SetEnable(!_customSelectFriend.CustomFriend.IsFriend());
		_gobjFriDetail.transform.FindChild("RootButton/SprDoDelete").GetComponent<CustomButton>().SetEnable(!_customSelectFriend.CustomFriend.IsFavorite());
		string favoriteImage = "DoFavorite";
		if (_customSelectFriend.CustomFriend.IsFavorite()) {
			favoriteImage = "DoFavOff";
		}
		_gobjFriDetail.transform.FindChild("RootButton/SprDoFavorite").transform.GetComponent<CustomButton>().SetSpriteName(favoriteImage);
		_gobjFriDetail.transform.FindChild("RootButton/SprDoFavorite").GetComponent<CustomButton>().SetEnable(_customSelectFriend.CustomFriend.IsFriend());
	}

	private void OnDestroy()
	{
		CommonLib.SafeDispose (ref _resTex);
	}
}
