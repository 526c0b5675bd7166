// Login bonus and weekly-mission bonus: LoginUtility's chain, LoginBonus, WMLoginBonus and their data from 201.
using System;
using UnityEngine;
using Xunit;
using static PrefabParts;

public class LoginBonusTests
{
	// What the login prefabs hold: the bonus dialog's grid, each day's item with its stamp, the
	// weekly reward dialog, and the sound object the dialog's voice plays on.
	static void CreatePrefabs()
	{
		Dialogs();
		Prefab("Prefabs/Login/LoginBonus", typeof(LoginBonus));
		Part("Prefabs/Login/LoginBonus", "PnlBonus/GrdBonus", typeof(UIGrid));
		Prefab("Prefabs/Login/LoginBonusItem", typeof(LoginBonusItem));
		foreach (string s in new[] { "SprIcon", "SprDay" }) Part("Prefabs/Login/LoginBonusItem", s, typeof(UISprite));
		Part("Prefabs/Login/LoginBonusItem", "LblCount", typeof(UILabel));
		Clips(Part("Prefabs/Login/LoginBonusItem", "SprGet"), 0.5f, "LoginBonusStamp");
		Prefab("Prefabs/Login/WMLoginBonus", typeof(WMLoginBonus));
		Prefab("Prefabs/Menu/SoundObject", typeof(SoundObject));
	}

	// The days of the open bonus dialog: "Day<n>:<count>:<stamped>".
	static string Days()
	{
		Transform grid = UnityEngine.Object.FindObjectOfType<LoginBonus>().transform.FindChild("DialogBase/PnlBonus/GrdBonus");
		string days = "";
		foreach (Transform item in grid)
			days += " " + item.FindChild("SprDay").GetComponent<UISprite>().spriteName + ":" + item.FindChild("LblCount").GetComponent<UILabel>().text
				+ ":" + (item.FindChild("SprGet").gameObject.activeSelf ? 1 : 0);
		return days.Trim();
	}

	[Fact]
	public void EachNewDayShowsTheBonusDaysWithTodayStampedThenLastWeeksRewardThenGoesOn()
	{
		string dir = Device.NewFolder(), uid = null, firstDays = null, nextDays = null, className = null;
		int firstNum = 0, nextNum = 0, reward = 0, afterFirst = -1, afterNext = -1, newsNum = 0, received = 0;
		bool firstDone = false, nextDone = false, weeklyShown = false, sameDayNone = false;
		Device.Run(dir, () =>
		{
			Backend.Login("Bonus");
			uid = Backend.Uid;
			firstNum = DataManager.GetUserLoginBonusData().LoginBonusNum();
			CreatePrefabs();
			LoginUtility.CheckAndOpenLoginBonus(new GameObject("Top").transform, () => firstDone = true);
			EngineHost.RunFrames(2);
			// The button does nothing until the stamp has been put on today.
			Tap(UnityEngine.Object.FindObjectOfType<LoginBonus>(), DialogButtonPosition.Center);
			EngineHost.RunFrames(2);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoginBonus>());
			EngineHost.RunFrames(180);
			firstDays = Days();
			Tap(UnityEngine.Object.FindObjectOfType<LoginBonus>(), DialogButtonPosition.Center);
			EngineHost.RunUntil(() => firstDone, 120);
			afterFirst = DataManager.GetUserLoginBonusData().GetList().Count;

			// A second 201 the same day brings no bonus: the callback comes at once.
			Backend.Call(done => Connect201ReceiveUserInfos.StartConnection(done));
			bool none = false;
			LoginUtility.CheckAndOpenLoginBonus(new GameObject("Top").transform, () => none = true);
			sameDayNone = none && UnityEngine.Object.FindObjectOfType<LoginBonus>() == null;
		});
		// A week later, after a week of lives: the second login day and last week's reward.
		GameServer server = Backend.Server;
		server.FindPlayer(uid).WeekPoint = 15;
		Func<long> clock = server.Clock;
		server.Clock = () => clock() + 8 * 86400000L;
		try
		{
			Device.Run(dir, () =>
			{
				TitleSequence.CreateSceneObjects();
				Assert.True(TitleSequence.CheckInfo());
				nextNum = DataManager.GetUserLoginBonusData().LoginBonusNum();
				UserWeekryMissionRemunerationData weekly = DataManager.GetUserWeekryMissionRemunerationData();
				reward = weekly.Num;
				className = weekly.GetClassName();
				CreatePrefabs();
				LoginUtility.CheckAndOpenLoginBonus(new GameObject("Top").transform, () => nextDone = true);
				EngineHost.RunFrames(180);
				nextDays = Days();
				Tap(UnityEngine.Object.FindObjectOfType<LoginBonus>(), DialogButtonPosition.Center);
				weeklyShown = EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<WMLoginBonus>() != null, 120) && !nextDone;
				EngineHost.RunFrames(30);
				Tap(UnityEngine.Object.FindObjectOfType<WMLoginBonus>(), DialogButtonPosition.Center);
				EngineHost.RunUntil(() => nextDone, 120);
				afterNext = DataManager.GetUserLoginBonusData().GetList().Count + (DataManager.GetUserWeekryMissionRemunerationData().IsExistLogin ? 1 : 0);

				// The reward waits in the news (お知らせ) as a smile notice, received with 302.
				UserInfoData news = DataManager.GetUserInfoData().GetList()[0];
				newsNum = news.IsItemGenre && news.GetDataType() == ContentData.EnumItemDataType.TypeItemSmileHeart ? news.Num : -1;
				int smile = DataManager.GetUserStatusData().Possession_smile;
				Backend.Call(done => Connect302UpdateInfoStatus.StartConnection(new[] { news.IdInfo }, (int)ContentData.EnumMailStatusFlag.StatusRead, done));
				received = DataManager.GetUserStatusData().Possession_smile - smile;
			});
		}
		finally { server.Clock = clock; }

		Assert.Equal(1, firstNum);
		Assert.Equal("Day1:×1000:1 Day2:×2000:0 Day3:×1:0 Day4:×3000:0 Day5:×10:0 Day6:×5000:0 Day7:×3:0", firstDays);
		Assert.True(firstDone);
		Assert.Equal(0, afterFirst);
		Assert.True(sameDayNone);
		Assert.Equal(2, nextNum);
		Assert.Equal("Day1:×1000:1 Day2:×2000:1 Day3:×1:0 Day4:×3000:0 Day5:×10:0 Day6:×5000:0 Day7:×3:0", nextDays);
		Assert.Equal(2000, reward);
		Assert.Equal("Class B", className);
		Assert.True(weeklyShown);
		Assert.True(nextDone);
		Assert.Equal(0, afterNext);
		Assert.Equal(2000, newsNum);
		Assert.Equal(2000, received);
	}
}
