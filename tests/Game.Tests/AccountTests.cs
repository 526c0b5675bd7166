// The title's start, a new player at the tutorial's end, and the account transfer,
// through the game's own classes against the server stand-in.
using System.IO;
using System.Linq;
using PlayerPrefsWrapper;
using UnityEngine;
using Xunit;

public class AccountTests
{
	[Fact]
	public void TheTitleLogsInDownloadsSendsAPendingReceiptPlaysTheOpeningAndGoesToTheMenu()
	{
		string dir = Device.NewFolder(), uid = null;
		Device.Run(dir, () =>
		{
			Backend.Login("Starter");
			uid = Backend.Uid;
			// A purchase whose receipt (355) did not reach the server before the app closed.
			Backend.Call(done => Connect321UpdateAccountingEntry.StartConnection("crystal0001", done, false));
			AccountUtility.SetKey("crystal0001|120|" + DataManager.GetUserAccountData() + "|order-start");
		});
		// The request count is taken before the second run, so only that run's requests are
		// compared below. They must be exactly 101, 201 and 355, in that order.
		int before = Backend.Server.Requests.Count, crystals = 0, pack = 0;
		bool launched = false, filesThere = false, opening = false, managersKept = false, sceneLeft = false;
		string level = null;
		Device.Run(dir, () =>
		{
			TitleSequence.CreateSceneObjects();
			launched = Partytrack.Sent.Contains("start 1 sample");
			Assert.True(TitleSequence.CheckInfo());
			filesThere = File.Exists(Application.persistentDataPath + "/50/00/md_001.smile") && FileDownloadUtility.BlnCheckVersion();
			crystals = DataManager.GetUserStatusData().PossessionCrystalCharge;
			pack = Soomla.Store.CrystalStoreAsset.GetCrystalCount(0, Soomla.Store.CrystalStoreAsset.CRYSTAL_TYPE.CHARGE);
			opening = TitleSequence.Opening() && File.Exists(ResourceManager.GetLocalPath(ContentData.FILENAME_OPENINGMOVIE + ContentData.FILENAME_EXTENSION));
			Application.LoadLevel("MenuScene");
			// The level name is read only after EngineHost.Step; the test depends on that step to
			// carry out the LoadLevel call.
			EngineHost.Step();
			level = Application.loadedLevelName;
			managersKept = Singleton<ResourceManager>.Instance != null && Singleton<SoundManager>.Instance != null && Singleton<FrameCaptureManager>.Instance != null;
			sceneLeft = GameObject.Find("launch") == null;
		});
		Assert.True(launched);
		Assert.Equal(new[] { 101, 201, 355 }, Backend.Server.Requests.Skip(before).ToArray());
		Assert.True(filesThere);
		Assert.Equal(pack, crystals);
		Assert.True(opening);
		Assert.Equal("MenuScene", level);
		Assert.True(managersKept);
		Assert.True(sceneLeft);
		// Looking up the uid from the first run must still give that same player.
		Assert.Equal(uid, Backend.Server.FindPlayer(uid).Uid);
	}

	[Fact]
	public void ANewPlayerIsRegisteredWithTheTutorialResultsAndLogsInAgain()
	{
		string dir = Device.NewFolder(), uid = null, name = null;
		int cid = 0, costume = 0, goods = 0, ownedGifts = 0;
		Device.Run(dir, () =>
		{
			// The 3 passed here comes back below as the selected cid.
			Backend.Login("Alice", 3, LiveRank.B);
			bool has;
			costume = WrapPPrefs.GetInt(EnumTutorialScore.COSTUME_ID, out has);
			goods = WrapPPrefs.GetInt(EnumTutorialScore.GOODS_ID_1, out has);
			UserStatusData status = DataManager.GetUserStatusData();
			uid = status.Uid;
			name = status.Uname;
			cid = status.SelectCid;
			var items = DataManager.GetUserItemData();
			// The count runs from 0 to 2. It adds one if the tutorial's costume is among the owned
			// costumes and one if its goods item is among the owned goods, so 2 means both were
			// granted.
			ownedGifts = (items.GetList(ContentData.EnumItemDataType.TypeItemCostume).Any(i => i.IdItem == costume) ? 1 : 0)
				+ (items.GetList(ContentData.EnumItemDataType.TypeItemGoods).Any(i => i.IdItem == goods) ? 1 : 0);
		});
		Assert.Equal("Alice", name);
		Assert.Equal(3, cid);
		Assert.Equal(2, ownedGifts);
		Assert.Equal("Alice", Backend.Server.FindPlayer(uid).Status.S("uname"));
		// Unlike the first test, 355 is not expected here, because no purchase was recorded for
		// this player.
		int before = Backend.Server.Requests.Count;
		string again = null;
		Device.Run(dir, () =>
		{
			TitleSequence.CreateSceneObjects();
			Assert.True(TitleSequence.CheckInfo());
			again = DataManager.GetUserStatusData().Uid + "/" + DataManager.GetUserStatusData().Uname;
		});
		Assert.Equal(uid + "/Alice", again);
		Assert.Equal(new[] { 101, 201 }, Backend.Server.Requests.Skip(before).ToArray());
	}

	[Fact]
	public void ATransferCodeMovesThePlayerToAnotherDevice()
	{
		string code = null, uid = null, moved = null, name = null;
		// Each run gets a new folder, so the second run stands for a different device that shares
		// nothing stored with the first.
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Mover");
			uid = Backend.Uid;
			Backend.Call(done => Connect403SignifyIssueKeepCode.StartConnection(done));
			code = DataManager.GetUserRestoreData().RestoreCode;
		});
		Assert.False(string.IsNullOrEmpty(code));
		Device.Run(Device.NewFolder(), () =>
		{
			TitleSequence.CreateSceneObjects();
			Assert.True(TitleSequence.CheckInfo());
			Backend.Call(done => Connect401SignifyRestoreCode.StartConnection(code, done));
			Assert.True(ConnectErrorCheckUtility.Check401Error());
			Assert.Equal(uid, DataManager.GetUserCreateData().OldUid);
			DataManager.AllClear();
			Backend.Call(done => Connect201ReceiveUserInfos.StartConnection(done));
			// The uid cookie this device saved after 201 must name a player the server knows. The
			// status name must be the one registered on the first device.
			moved = WrapPPrefs.GetPrefsDecode(EnumApiCookie.UNIQUE);
			name = DataManager.GetUserStatusData().Uname;
		});
		Assert.Equal("Mover", name);
		Assert.NotNull(Backend.Server.FindPlayer(moved));
	}
}
