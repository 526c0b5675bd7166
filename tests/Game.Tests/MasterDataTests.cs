// The Master*Data records fill from the master database (md_001) built into persistent data.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using VG = ContentData.EnumVoiceGroup;

/// <summary>
/// Each test builds the master into a new folder's persistent data with SmileBuilder.BuildAll,
/// except the test that checks behaviour with no master file.
/// </summary>
public class MasterDataTests
{
	[Fact]
	public void RecordsFillFromTheBuiltMaster()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			var chara = new MasterCharacterData(3);
			// The values are compared as object arrays, so each element's boxed type must match as
			// well as its value: (short)3 does not equal an int 3.
			Assert.Equal(new object[] { (short)3, "Gamma", "Gin", "Likes running.", 16763904, 122 },
				new object[] { chara.Cid, chara.LastName, chara.FirstName, chara.Description2, chara.CharactorColor, chara.FaceY });
			var costume = new MasterCostumeData(2, 3, 23, 2);
			Assert.Equal(new object[] { 23, (short)2, 1, (short)3, 200, 100, "Costume 23", (short)3, "Cool" },
				new object[] { costume.IdItem, costume.levelItem, costume.FlagIndividual, costume.Rare, costume.ValueParameter, costume.ValueSell, costume.Name, costume.LevelMax, costume.MasterMusicAttributeData.NameMusicAttribute });
			// The level-pattern lookup uses the costume's own IdLevelPattern, so it depends on the
			// costume row having loaded.
			Assert.Equal(300, new MasterLevelPatternData(costume.IdLevelPattern, 2).NeedExpValue);
			Assert.Equal("Standard accessory", new MasterCostumeData(1, 4, 0, 1).Name);
			var goods = new MasterGoodsData(4, 13, 413, 1);
			Assert.Equal(new object[] { 413, (short)2, 10, 100, "Goods 413", 2 },
				new object[] { goods.IdItem, goods.Rare, goods.PointUpValue, goods.ConsumptionSmile, goods.Name, goods.IdLevelPattern });
			Assert.Equal(1, new MasterLevelPatternData(goods.IdLevelPattern, 1).Level);
			var song = new MasterMusicData(1, 4);
			Assert.Equal(new object[] { "First Song", 200000, 20, 80, "001", 12000, "Sweet", 16737945 },
				new object[] { song.Title, song.ClearScoreS, song.UseStamina, song.GetExpSuccessBase, song.Music, song.IntroMsec, song.MasterMusicAttributeData.NameMusicAttribute, song.MasterMusicAttributeData.ColorMusicAttribute });
			var rank = new MasterRankData(2);
			Assert.Equal(new object[] { (short)2, 300, 1, (short)3 }, new object[] { rank.Rank, rank.NeedExpValue, rank.UpValueStamina, rank.NumTakePhoto });
			var story = new MasterStoryData(999, 1);
			Assert.Equal(new[] { "Prologue", "The first day", "sjs_0999_0001" }, new[] { story.IndexTitle, story.StoryTitle, story.FilenameStory });
			Assert.Equal("Episode 1", new MasterStoryData(1, 1).IndexTitle);
			var byGroup = new MasterVoiceData(VG.LiveFullCombo, 5);
			Assert.Equal(new object[] { (short)5, "5004", (short)5004 }, new object[] { byGroup.Cid, byGroup.VoiceData, byGroup.VoiceGroup });
			var byChara = new MasterVoiceData(5, "5004");
			// Both lookups, one by group and character and one by character and voice data, must
			// reach the same row.
			Assert.Equal(byGroup.IdVoice, byChara.IdVoice);
			// The positive check stops two empty records, both holding IdVoice 0, from passing the
			// equality above.
			Assert.True(byChara.IdVoice > 0);
		});
	}

	[Fact]
	public void AKeyWithoutARowOrAnEmptyGroupListLeavesTheDefaults()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			// Level 4 is past the costume's levels; the attribute sub-record is looked up with the unloaded attribute 0 and stays empty too.
			var costume = new MasterCostumeData(1, 1, 11, 4);
			Assert.Equal(0, costume.IdItem);
			Assert.Null(costume.Name);
			Assert.Null(costume.MasterMusicAttributeData.NameMusicAttribute);
			// An empty group array yields a record with every field at its default.
			var voice = new MasterVoiceData(new VG[0], 1);
			Assert.Equal(0, voice.IdVoice);
			Assert.Null(voice.VoiceData);
		});
	}

	[Fact]
	public void WithoutAMasterFileRecordsStayEmpty()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			// No BuildAll runs here, so there is no master file: the rank record stays at 0 and
			// the asset list is empty.
			var rank = new MasterRankData(1);
			Assert.Equal(0, rank.NeedExpValue);
			Assert.Empty(BaseMasterItemData.GetItemAssetList());
		});
	}

	[Fact]
	public void RandomPicksStayInsideTheirGroupsCharacterAndRarity()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			var bgm = new HashSet<string>();
			// The picks are random, so each check is repeated 40 times to exercise many draws.
			for (int i = 0; i < 40; i++)
			{
				var menu = new MasterVoiceData(VG.MenuBGM);
				Assert.Equal((short)2101, menu.VoiceGroup);
				bgm.Add(menu.VoiceData);
				// The character filter applies to every group of the list, not only the last one.
				var live = new MasterVoiceData(new[] { VG.LiveEyecontact, VG.LiveFullCombo }, 2);
				Assert.Equal((short)2, live.Cid);
				Assert.Contains(live.VoiceGroup, new short[] { 5003, 5004 });
				var tutorial = new MasterCostumeData();
				Assert.Equal(new object[] { (short)4, (short)1, (short)1 }, new object[] { tutorial.Pid, tutorial.Rare, tutorial.levelItem });
				Assert.InRange(tutorial.IdItem, 14, 64);
				Assert.Equal((short)3, new MasterGoodsData(3).Rare);
			}
			// Across the 40 menu picks, each of 001, 002 and 004 must have been drawn at least
			// once.
			Assert.Subset(new HashSet<string> { "001", "002", "004" }, bgm);
		});
	}

	[Fact]
	public void VoiceListsHoldEveryRowOfTheGroups()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			// Rows are reduced to "cid/voice" strings and sorted, so the assertion does not depend
			// on the order GetVoiceList returns them in.
			List<string> menu = MasterVoiceData.GetVoiceList(new[] { VG.MenuBGM }).ConvertAll(v => v.Cid + "/" + v.VoiceData);
			menu.Sort();
			Assert.Equal(new[] { "0/001", "0/002", "0/004" }, menu);
			List<string> live = MasterVoiceData.GetVoiceList(new[] { VG.LiveEyecontact, VG.LiveFullCombo }).ConvertAll(v => v.Cid + "/" + v.VoiceGroup);
			var expected = new List<string>();
			// Six characters times two groups give 12 expected rows.
			for (int cid = 1; cid <= 6; cid++) expected.AddRange(new[] { cid + "/5003", cid + "/5004" });
			live.Sort();
			expected.Sort();
			Assert.Equal(expected, live);
		});
	}

	[Fact]
	public void ItemAssetListNamesEveryBundleUpToTheLargestId()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			SmileBuilder.BuildAll(Application.persistentDataPath);
			// The largest id_item is the goods 614 (cid 6, pid 14): ids 0, 10, ..., 610.
			List<string> list = BaseMasterItemData.GetItemAssetList();
			// Worked example: ids 0 to 610 in steps of 10 give 610 / 10 + 1 = 62 names.
			Assert.Equal(62, list.Count);
			// Names run from t_001 for id 0 to t_062 for id 610, one per index, counting from 1.
			Assert.Equal(new[] { "03/00/t_001", "03/00/t_002", "03/00/t_062" }, new[] { list[0], list[1], list[61] });
		});
	}
}
