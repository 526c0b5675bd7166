// The collection's requests (319, 314, 310, 307, 308, 309, 356, 357) through the Connect classes and DataManager.
using System.Linq;
using Xunit;

/// <summary>
/// Each test runs in a Device.Run with a new folder, so Backend.Login registers a new player each
/// time. The server is kept in AppDomain data and shared by every run, so server-side setup goes
/// through FindPlayer and only reaches the client after a 201 reload.
/// </summary>
public class CollectionTests
{
	// Puts an item in the player's box on the server (test setup); the next 201 brings it to the client.
	static int Give(string uid, int cid, int pid, int idItem, int flagStatus = 1)
	{
		// This edits the server's record of the player directly. The client's DataManager does not
		// see the change until Reload.
		Player p = Backend.Server.FindPlayer(uid);
		// The post-increment hands out the current number and then advances it, so every item
		// given to one player gets its own item_get_number.
		int n = p.NextItem++;
		// flag_status defaults to 1. The grade-up refusal test passes 2 for the material it names
		// favourite. Each item starts at costume level 1 with 0 experience.
		p.Items.Add(new Rec { ["item_get_number"] = n, ["cid"] = cid, ["pid"] = pid, ["id_item"] = idItem, ["flag_status"] = flagStatus,
			["level_costume"] = 1, ["experience_point_costume"] = 0 });
		// The key is the three numbers joined by commas; for example, cid 2, pid 1 and item 21
		// give "2,1,21".
		p.Got.Add(cid + "," + pid + "," + idItem);
		return n;
	}

	/// <summary>
	/// This must follow any Give or server-side status change before the client's data is read,
	/// because the tests read DataManager and not the server.
	/// </summary>
	static void Reload() { Backend.Call(done => Connect201ReceiveUserInfos.StartConnection(done)); }

	// Collection.ClickDoEquip for a costume: the tapped part takes the item, the others keep what the unit holds.
	static bool EquipCostume(int unit, int cid, int pid, int item)
	{
		int[] parts = new int[4];
		// Parts 1 to 4 go to slots 0 to 3. For example, pid 2 with the skirt sends the unit's
		// current parts 1, 3 and 4 around the skirt in slot 1.
		for (int idx = 1; idx <= 4; idx++)
			parts[idx - 1] = idx == pid ? item : DataManager.GetCharacterEquipmentData().GetChara(unit, cid).ItemGetNumber((short)idx);
		Backend.Call(done => Connect319UpdateEquipCostume.StartConnection((short)unit, (short)cid, parts[0], parts[1], parts[2], parts[3], done));
		// The check reads the result of the 319 that just finished, and it is false when the
		// server refused the item.
		return ConnectErrorCheckUtility.Check319Error();
	}

	// Collection.ClickDoEquip for goods: unit 1; tapping the item the part already holds sends 0 (takes it off).
	static void EquipGoods(int pid, int item)
	{
		UserGoodsEquipmentData unit = DataManager.GetUserGoodsEquipmentData().GetUnit(1);
		int[] parts = new int[4];
		// Goods use part numbers 11 to 14, so slot idx - 11 runs from 0 to 3.
		for (int idx = 11; idx <= 14; idx++)
			parts[idx - 11] = idx == pid ? (unit.ItemGetNumber((short)idx) != item ? item : 0) : unit.ItemGetNumber((short)idx);
		Backend.Call(done => Connect310UpdateEquipGoods.StartConnection(1, parts[0], parts[1], parts[2], parts[3], done));
	}

	[Fact]
	public void ACostumeIsWornByTheUnitAndTheUnitIsCopied()
	{
		// These locals are captured by the body and copied back out by Device.Copy after the run,
		// so the asserts below can read them after the load context is unloaded.
		int top = 0, skirt = 0, worn1 = 0, worn2 = 0, copied1 = 0, copied2 = 0;
		bool ok1 = false, ok2 = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Dresser", 2);
			top = Give(Backend.Uid, 2, 1, 21);
			skirt = Give(Backend.Uid, 2, 2, 22);
			Reload();
			ok1 = EquipCostume(1, 2, 1, top);
			// The second call reads part 1 back from the client. The top stays on only if the
			// first 319's result has reached DataManager.
			ok2 = EquipCostume(1, 2, 2, skirt);
			worn1 = DataManager.GetCharacterEquipmentData().GetChara(1, 2).ItemGetNumber(1);
			worn2 = DataManager.GetCharacterEquipmentData().GetChara(1, 2).ItemGetNumber(2);
			// Collection.doPaste: from the copied unit to the unit shown.
			Backend.Call(done => Connect314UpdateCostumeUnitCopy.StartConnection(1, 3, done));
			// Unit 3 was never equipped directly, so any items on it here came from the copy.
			copied1 = DataManager.GetCharacterEquipmentData().GetChara(3, 2).ItemGetNumber(1);
			copied2 = DataManager.GetCharacterEquipmentData().GetChara(3, 2).ItemGetNumber(2);
		});
		Assert.True(ok1 && ok2);
		Assert.Equal(new[] { top, skirt }, new[] { worn1, worn2 });
		Assert.Equal(new[] { top, skirt }, new[] { copied1, copied2 });
	}

	[Fact]
	public void ACostumeOfAnotherPartOrMemberIsNotWorn()
	{
		// These start true so that only a refusal reported by the error check can make them false.
		bool otherPart = true, otherMember = true;
		int worn = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Misfit", 2);
			// The shoes belong to cid 2 but to part 3, and the hat belongs to cid 4. Both are then
			// offered to part 1 of cid 2's unit 1.
			int shoes = Give(Backend.Uid, 2, 3, 23), hat = Give(Backend.Uid, 4, 1, 41);
			Reload();
			otherPart = EquipCostume(1, 2, 1, shoes);
			otherMember = EquipCostume(1, 2, 1, hat);
			worn = DataManager.GetCharacterEquipmentData().GetChara(1, 2).ItemGetNumber(1);
		});
		Assert.False(otherPart);
		Assert.False(otherMember);
		// A value of 0 shows that part 1 stayed empty after both refusals.
		Assert.Equal(0, worn);
	}

	[Fact]
	public void GoodsAreEquippedAndASecondTapTakesThemOff()
	{
		int goods = 0, on = -1, off = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Fan");
			goods = Give(Backend.Uid, 3, 12, 312);
			Reload();
			EquipGoods(12, goods);
			on = DataManager.GetUserGoodsEquipmentData().GetUnit(1).ItemGetNumber(12);
			// This is the same call again; the helper sees the part already holding the goods and
			// sends 0.
			EquipGoods(12, goods);
			off = DataManager.GetUserGoodsEquipmentData().GetUnit(1).ItemGetNumber(12);
		});
		Assert.Equal(goods, on);
		Assert.Equal(0, off);
	}

	[Fact]
	public void FavouriteAndEquippedItemsAreNotSoldAndAPlainOneSellsForSmile()
	{
		int smileBefore = 0, smileAfter = 0;
		// The sold flags start true so that a false can only come from Check308Error.
		bool favourite = false, soldFavourite = true, soldEquipped = true, soldPlain = false, kept = false, gone = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Seller");
			// Item a is goods for part 11 and b for part 13. Both stay plain until the steps below
			// mark a favourite and equip b.
			int a = Give(Backend.Uid, 1, 11, 111), b = Give(Backend.Uid, 1, 13, 113);
			Reload();
			UserItemData items = DataManager.GetUserItemData();
			Backend.Call(done => Connect307UpdateFavoriteCostume.StartConnection(new[] { a }, (int)ContentData.EnumItemStatusFlag.StatusFavorite, done));
			favourite = items.GetItem(a).IsFavorite();
			Backend.Call(done => Connect308UpdateSellItem.StartConnection(new[] { a }, done));
			soldFavourite = ConnectErrorCheckUtility.Check308Error();
			// Item b is equipped to part 13 of unit 1 before it is offered for sale.
			EquipGoods(13, b);
			Backend.Call(done => Connect308UpdateSellItem.StartConnection(new[] { b }, done));
			soldEquipped = ConnectErrorCheckUtility.Check308Error();
			// Both items are still present after the two refused sales.
			kept = items.GetItem(a) != null && items.GetItem(b) != null;
			// The detail page's toggle takes the favourite off (StatusKeep), then the item sells.
			Backend.Call(done => Connect307UpdateFavoriteCostume.StartConnection(new[] { a }, (int)ContentData.EnumItemStatusFlag.StatusKeep, done));
			// Smile is read just before the plain sale, so the difference below counts only that
			// sale.
			smileBefore = DataManager.GetUserStatusData().Possession_smile;
			Backend.Call(done => Connect308UpdateSellItem.StartConnection(new[] { a }, done));
			soldPlain = ConnectErrorCheckUtility.Check308Error();
			smileAfter = DataManager.GetUserStatusData().Possession_smile;
			gone = items.GetItem(a) == null;
		});
		Assert.True(favourite);
		Assert.False(soldFavourite);
		Assert.False(soldEquipped);
		Assert.True(kept);
		Assert.True(soldPlain);
		Assert.True(gone);
		Assert.Equal(smileBefore + 30, smileAfter);
	}

	[Fact]
	public void GradeUpSpendsTheGoodsAndSmileAndRaisesTheLevel()
	{
		int costume = 0, first = 0, level = 0, exp = 0, smileSpent = 0, goodsLeft = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Tailor");
			costume = Give(Backend.Uid, 5, 2, 52);
			// This gives eleven separate goods items of the same kind, each with its own item
			// number, and all of them are used as the grade-up material.
			int[] goods = Enumerable.Range(0, 11).Select(i => Give(Backend.Uid, 6, 11, 611)).ToArray();
			Reload();
			// Smile is read after the reload, so the amount spent is a difference that does not
			// depend on the new player's starting smile.
			int smile = DataManager.GetUserStatusData().Possession_smile;
			Backend.Call(done => Connect309UpdateCostumeUpgrade.StartConnection(costume, goods, done));
			Assert.True(ConnectErrorCheckUtility.Check309Error());
			// Collection.gradeUpComplete reads the upgraded costume as the first new item.
			UserItemData item = DataManager.GetUserItemData().GetNewList()[0];
			first = item.ItemGetNumber;
			level = item.LevelCostume;
			exp = item.ExperiencePointCostume;
			smileSpent = smile - DataManager.GetUserStatusData().Possession_smile;
			// This counts how many materials the client still holds; 0 means all eleven were
			// consumed.
			goodsLeft = goods.Count(n => DataManager.GetUserItemData().GetItem(n) != null);
		});
		Assert.Equal(costume, first);
		Assert.Equal(2, level);
		Assert.Equal(110, exp);
		Assert.Equal(11 * 110, smileSpent);	// consumption_smile 100, x1.1 for a rare-2 costume
		Assert.Equal(0, goodsLeft);
	}

	[Fact]
	public void GradeUpRefusesAFavouriteMaterialATopLevelCostumeAndTooLittleSmile()
	{
		// Each array has one slot for each of the three refusals below, in call order.
		int[] codes = new int[3];
		bool[] passed = new bool[3];
		bool unchanged = false;
		int goodsKept = 0;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Refused");
			string uid = Backend.Uid;
			// The item named favourite is given with flag_status 2; the plain one keeps the
			// default of 1.
			int costume = Give(uid, 1, 1, 11), top = Give(uid, 1, 2, 12), favourite = Give(uid, 2, 11, 211, 2), plain = Give(uid, 2, 12, 212);
			// The level is raised on the server before Reload, so the client also sees the costume
			// at level 3.
			Backend.Server.FindPlayer(uid).Item(top)["level_costume"] = 3;
			Reload();
			// Each attempt stores its check result and the error code that DataManager holds right
			// after it.
			System.Action<int, int[], int> grade = (i, materials, target) =>
			{
				Backend.Call(done => Connect309UpdateCostumeUpgrade.StartConnection(target, materials, done));
				passed[i] = ConnectErrorCheckUtility.Check309Error();
				codes[i] = DataManager.GetUserErrorData().ErrorCode;
			};
			// The favourite material is offered together with the plain one; the expected code is
			// 30902.
			grade(0, new[] { favourite, plain }, costume);
			// Using the level-3 costume as the target is expected to give 30903.
			grade(1, new[] { plain }, top);
			// Smile is lowered only on the server, with no reload. The plain material is still
			// there because the two earlier attempts were refused, so only the smile can be the
			// cause of 30904.
			Backend.Server.FindPlayer(uid).Status["possession_smile"] = 50;
			grade(2, new[] { plain }, costume);
			UserItemData item = DataManager.GetUserItemData().GetItem(costume);
			// The costume must still be at the level 1 and experience 0 it was given with.
			unchanged = item.LevelCostume == 1 && item.ExperiencePointCostume == 0;
			goodsKept = new[] { favourite, plain }.Count(n => DataManager.GetUserItemData().GetItem(n) != null);
		});
		Assert.Equal(new[] { false, false, false }, passed);
		Assert.Equal(new[] { 30902, 30903, 30904 }, codes);
		Assert.True(unchanged);
		Assert.Equal(2, goodsKept);
	}

	[Fact]
	public void ACrystalWidensTheCostumeAndGoodsBoxes()
	{
		int costumes = 0, goods = 0, crystals = 0;
		int[] before = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Collector");
			UserStatusData status = DataManager.GetUserStatusData();
			// The costume box size, goods box size and crystal count are captured before either
			// expansion.
			before = new[] { status.MaxCostume, status.MaxGoods, status.PossessionCrystalSum };
			// DialogUtil.listExtensionOK: one crystal each, and the callbacks check their errors.
			Backend.Call(done => Connect356UpdateExpandCostumeBox.StartConnection(1, done));
			Assert.True(ConnectErrorCheckUtility.Check356Error());
			Backend.Call(done => Connect357UpdateExpandGoodsBox.StartConnection(1, done));
			Assert.True(ConnectErrorCheckUtility.Check357Error());
			status = DataManager.GetUserStatusData();
			costumes = status.MaxCostume;
			goods = status.MaxGoods;
			crystals = status.PossessionCrystalSum;
		});
		// With a count of 1 each, the costume box grows by 3 and the goods box by 10, and the two
		// requests together cost 2 crystals.
		Assert.Equal(before[0] + 3, costumes);
		Assert.Equal(before[1] + 10, goods);
		Assert.Equal(before[2] - 2, crystals);
	}

	[Fact]
	public void WideningWithoutCrystalsOnTheServerIsRefused()
	{
		bool costumeOk = true, goodsOk = true;
		int[] before = null, after = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Broke");
			// The client still shows its crystals (listExtensionOK's IsExistCrystal passes); the server has none left.
			Backend.Server.FindPlayer(Backend.Uid).Status["possession_crystal"] = 0;
			// The client's own check still passes, so the refusals below come from the server.
			Assert.True(DataManager.GetUserStatusData().IsExistCrystal());
			UserStatusData status = DataManager.GetUserStatusData();
			before = new[] { status.MaxCostume, status.MaxGoods };
			Backend.Call(done => Connect356UpdateExpandCostumeBox.StartConnection(1, done));
			costumeOk = ConnectErrorCheckUtility.Check356Error();
			Backend.Call(done => Connect357UpdateExpandGoodsBox.StartConnection(1, done));
			goodsOk = ConnectErrorCheckUtility.Check357Error();
			status = DataManager.GetUserStatusData();
			after = new[] { status.MaxCostume, status.MaxGoods };
		});
		Assert.False(costumeOk);
		Assert.False(goodsOk);
		// Neither box size changed, on top of both checks failing.
		Assert.Equal(before, after);
	}
}
