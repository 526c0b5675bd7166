// The gacha: the entry (315) pays, the draw (311) gives a costume that UserItemData lists as new.
using System.Linq;
using Xunit;

public class GachaTests
{
	// Shop.startNoMinigame / startCountdown (315 and its check), then Shop.getCostume (311 and GetLiveCostume).
	static bool Draw(int kind, out MasterCostumeData shown)
	{
		shown = null;
		Backend.Call(done => Connect315UpdateGatyaEntry.StartConnection(kind, done));
		// A refused entry returns before 311 is sent, so shown stays null.
		if (!ConnectErrorCheckUtility.Check315Error()) return false;
		Backend.Call(done => Connect311UpdateGatyaDrawing.StartConnection(kind, 3, done));
		// The costume to show is read from the client's data once the draw's callback has come.
		shown = DataManager.GetUserItemData().GetLiveCostume();
		return true;
	}

	[Fact]
	public void AHeartGachaSpendsSmileAndGivesANewCostume()
	{
		int spent = 0, newItems = 0, level = 0, shownId = -1, itemId = 0;
		bool drawn = false, costume = false, isNew = false, owned = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Lucky");
			// Smile is read after login and before the entry, so spent counts only this draw.
			int smile = DataManager.GetUserStatusData().Possession_smile;
			MasterCostumeData shown;
			drawn = Draw(11, out shown);
			spent = smile - DataManager.GetUserStatusData().Possession_smile;
			var got = DataManager.GetUserItemData().GetNewList();
			newItems = got.Count;
			UserItemData item = got[0];
			costume = item.IsCostume();
			isNew = item.IsNew();
			level = item.LevelCostume;
			itemId = item.IdItem;
			shownId = shown.IdItem;
			// The drawn item must also appear in the costume list, not only in the new list.
			owned = DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemCostume).Any(i => i.ItemGetNumber == item.ItemGetNumber);
		});
		Assert.True(drawn);
		Assert.Equal(5000, spent);
		Assert.Equal(1, newItems);
		Assert.True(costume && isNew && owned);
		Assert.Equal(1, level);
		// The costume returned for showing has the same item id as the drawn item.
		Assert.Equal(itemId, shownId);
	}

	[Fact]
	public void WithoutHeartsOrCrystalsTheEntryIsRefusedAndNothingIsDrawn()
	{
		bool hearts = true, crystals = true;
		int[] codes = new int[2];
		int costumesBefore = 0, costumesAfter = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Unlucky");
			Player p = Backend.Server.FindPlayer(Backend.Uid);
			// Smile is one below the 5000 that the kind-11 entry spends. Only the server is
			// changed, with no reload, so the refusal comes from the server.
			p.Status["possession_smile"] = 4999;
			// With 4 crystals, the kind-3 entry is expected to be refused with 31501.
			p.Status["possession_crystal"] = 4;
			costumesBefore = DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemCostume).Count;
			MasterCostumeData shown;
			hearts = Draw(11, out shown);
			codes[0] = DataManager.GetUserErrorData().ErrorCode;
			crystals = Draw(3, out shown);
			codes[1] = DataManager.GetUserErrorData().ErrorCode;
			costumesAfter = DataManager.GetUserItemData().GetList(ContentData.EnumItemDataType.TypeItemCostume).Count;
		});
		Assert.False(hearts);
		Assert.False(crystals);
		// The codes follow the call order: kind 11 first, then kind 3.
		Assert.Equal(new[] { 31502, 31501 }, codes);
		Assert.Equal(costumesBefore, costumesAfter);
	}

	[Fact]
	public void WithAFullBoxTheDrawnCostumeComesAsAPresentAndIsStillShown()
	{
		int newItems = -1, presents = 0;
		bool shownFromPresent = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Hoarder");
			// With max_costume at 0 the box has no room, so the drawn costume is expected in the
			// info list as a new costume-type entry rather than in the item list.
			Backend.Server.FindPlayer(Backend.Uid).Status["max_costume"] = 0;
			MasterCostumeData shown;
			Assert.True(Draw(11, out shown));
			newItems = DataManager.GetUserItemData().GetNewList().Count;
			var infos = DataManager.GetUserInfoData().GetNewList();
			presents = infos.Count(i => i.IsNew && i.GetDataType() == ContentData.EnumItemDataType.TypeItemCostume);
			// The costume shown is matched to that entry by item id, cid and pid.
			shownFromPresent = shown != null && infos.Any(i => i.IdItem == shown.IdItem && i.Cid == shown.Cid && i.Pid == shown.Pid);
		});
		Assert.Equal(0, newItems);
		Assert.Equal(1, presents);
		Assert.True(shownFromPresent);
	}
}
