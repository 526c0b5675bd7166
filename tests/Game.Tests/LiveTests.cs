// A live's supporters (210, 207), its start (352) and score (305, 318), and the stamina
// and crystal shortfalls (352, 354).
using System.Linq;
using Xunit;

/// <summary>
/// SendScore and Stamina wrap the calls a live makes, so the tests can run the start, score and
/// stamina steps in the same order the game does.
/// </summary>
public class LiveTests
{
	// GameManager._UpdateClearEffect (rank as played) or the give-up path (rank Failed): 305, then
	// the music flag on a cleared play.
	static void SendScore(LiveRank rank, int score)
	{
		// PlayingMusic and its Support must be set before this runs, because Support's UidFriend
		// and IsFriend are read here.
		UserMusicStatusData playing = DataManager.GetUserMusicStatusData().PlayingMusic;
		UserSupportData support = playing.Support;
		// The rank is sent as a short, and the friend flag is 1 or 0 depending on IsFriend.
		Backend.Call(done => Connect305UpdateScoreInfo.StartConnection(playing.Mid, playing.ChallengeLevel, DataManager.GetUserStatusData().SelectCid,
			1, 2, 3, 40, 40, (short)rank, score, 0, support.UidFriend, support.IsFriend() ? (short)1 : (short)0, 0, done, false));
		ContentData.EnumUserFlag flag = ContentData.GetFlagTypeForMusic(playing.Mid);
		int value = DataManager.GetUserFlagData().GetNewValueForMusic(flag, playing.ChallengeLevel);
		// The 318 flag update is sent only for a play that was not Failed and only when
		// GetNewValueForMusic returns a positive value.
		if (rank != LiveRank.Failed && value > 0) Backend.Call(done => Connect318UpdateUserFlag.StartConnection((int)flag, value, done, false));
	}

	static long Stamina()
	{
		// UpdateStamina runs first, so NowStamina includes any recovery since it was last
		// computed.
		DataManager.GetUserParameterData().UpdateStamina();
		return DataManager.GetUserParameterData().NowStamina;
	}

	[Fact]
	public void ALivePicksAFriendAsSupporterSpendsStaminaAndRecordsTheScore()
	{
		bool friendFirst = false, started = false;
		// Counters that are expected to be 0 start at -1, so a step that never runs cannot pass by
		// accident.
		int supporters = 0, othersMarked = -1, scoreShown = 0, rankShown = 0, top = 0, topRank = 0, plays = 0, clearsA = 0, clearsS = -1, musicFlag = 0;
		long staminaBefore = 0, staminaAfter = 0, staminaEnd = 0;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Singer");
			Backend.Server.FindPlayer(Backend.Uid).Friends["9000000002"] = new Rec { ["state_friend"] = 21, ["create_date"] = 1L, ["uname"] = "Guest B", ["select_cid"] = 3, ["rank"] = 2 };
			// Live.ClickLevel: 210 then 207, and the tapped level becomes PlayingMusic.
			Backend.Call(done => Connect210ReceiveFriendCatalog.StartConnection(() => Connect207ReceiveSupportCalalog.StartConnection(done)));
			var list = DataManager.GetUserSupportData().GetList();
			supporters = list.Count;
			friendFirst = list[0].UidFriend == "9000000002" && list[0].IsFriend();
			// Of all the supporters, only the inserted friend may report IsFriend.
			othersMarked = list.Skip(1).Count(s => s.IsFriend());
			UserSupportData chosen = list[0];	// the FriendIcon tapped (Live.clickFriend) keeps the entry
			UserMusicStatusData music = DataManager.GetUserMusicStatusData();
			// Mid 1 at level 2 becomes the playing music; SendScore and the later status reads use
			// this entry.
			music.PlayingMusic = music.GetMusicData(1, 2);
			staminaBefore = Stamina();
			// Live.ClickStart and liveStart.
			Backend.Call(done => Connect352UpdateLiveStart.StartConnection(music.PlayingMusic.Mid, music.PlayingMusic.ChallengeLevel, done, true));
			started = ConnectErrorCheckUtility.Check352Error();
			// Support is set after the 352 start and before SendScore, which reads it.
			music.PlayingMusic.Support = chosen;
			staminaAfter = Stamina();
			SendScore(LiveRank.A, 45000);
			// A second play of the level, given up with a higher score: counted, not a clear.
			Backend.Call(done => Connect352UpdateLiveStart.StartConnection(music.PlayingMusic.Mid, music.PlayingMusic.ChallengeLevel, done, true));
			SendScore(LiveRank.Failed, 90000);
			// GetNewScore shows the latest play (90000, Failed), while TopScore and TopRank keep
			// the cleared 45000 at rank A.
			UserScoreData last = DataManager.GetUserScoreData().GetNewScore();
			scoreShown = last.Score;
			rankShown = last.Rank;
			UserMusicStatusData status = music.GetMusicData(1, 2);
			top = status.TopScore;
			topRank = status.TopRank;
			plays = status.CountPlay;
			clearsA = status.CountClearA;
			clearsS = status.CountClearS;
			// Only the first, cleared play sets Music01Clear; 2 is level 2's bit.
			musicFlag = DataManager.GetUserFlagData().GetValue((int)ContentData.EnumUserFlag.Music01Clear);
			staminaEnd = Stamina();
		});
		Assert.InRange(supporters, 2, 10);
		Assert.True(friendFirst);
		Assert.Equal(0, othersMarked);
		Assert.True(started);
		// One start lowers stamina by 10; two starts lower it by 20 by the end.
		Assert.Equal(staminaBefore - 10, staminaAfter);
		Assert.Equal(90000, scoreShown);
		Assert.Equal((int)LiveRank.Failed, rankShown);
		Assert.Equal(45000, top);
		Assert.Equal((int)LiveRank.A, topRank);
		Assert.Equal(2, plays);
		Assert.Equal(1, clearsA);
		Assert.Equal(0, clearsS);
		Assert.Equal(2, musicFlag);	// level 2's bit
		Assert.Equal(staminaBefore - 20, staminaEnd);
	}

	[Fact]
	public void TooLittleStaminaOrTooFewCrystalsAreRefused()
	{
		// second and refused start true because both checks are expected to fail.
		bool first = false, second = true, recovered = false, refused = true;
		int staminaCode = 0, crystalCode = 0, crystalsSpent = 0, crystalsKept = -1;
		long staminaLeft = -1, staminaFull = 0, max = 0;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Tired");
			// PauseDialog's retry: 352 without the client's own stamina check.
			Backend.Call(done => Connect352UpdateLiveStart.StartConnection(1, 3, done, false));
			first = ConnectErrorCheckUtility.Check352Error();
			Backend.Call(done => Connect352UpdateLiveStart.StartConnection(1, 3, done, false));
			staminaCode = DataManager.GetUserErrorData().ErrorCode;
			second = ConnectErrorCheckUtility.Check352Error();
			// 5 stamina remain after the first start (asserted), which the server finds too little
			// for a second start of the same level.
			staminaLeft = Stamina();
			// DialogUtil.OpenStaminaRecoveryDialog: one crystal for full stamina.
			int crystals = DataManager.GetUserStatusData().PossessionCrystalSum;
			Backend.Call(done => Connect354UpdateUseCristal.StartConnection(1, 1, done, true));
			recovered = ConnectErrorCheckUtility.Check354Error();
			// Worked example: the count before minus the count after gives 1 crystal spent.
			crystalsSpent = crystals - DataManager.GetUserStatusData().PossessionCrystalSum;
			staminaFull = Stamina();
			max = DataManager.GetUserParameterData().MaxStamina;
			// The crystals were spent elsewhere: the client still counts them, the server has none.
			var status = Backend.Server.FindPlayer(Backend.Uid).Status;
			// Only the server's crystal fields are zeroed; the client's status keeps its count.
			status["possession_crystal"] = 0;
			status["possession_crystal_charge"] = 0;
			crystals = DataManager.GetUserStatusData().PossessionCrystalSum;
			Backend.Call(done => Connect354UpdateUseCristal.StartConnection(1, 1, done, true));
			crystalCode = DataManager.GetUserErrorData().ErrorCode;
			refused = ConnectErrorCheckUtility.Check354Error();
			// After the refusal the client's crystal count is unchanged (0 difference).
			crystalsKept = DataManager.GetUserStatusData().PossessionCrystalSum - crystals;
		});
		Assert.True(first);
		Assert.False(second);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._352_STAMINA_NOT_ENOUGH, staminaCode);
		Assert.Equal(5, staminaLeft);
		Assert.True(recovered);
		Assert.Equal(1, crystalsSpent);
		Assert.Equal(max, staminaFull);
		Assert.False(refused);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._354_CRYSTAL_NOT_ENOUGH, crystalCode);
		Assert.Equal(0, crystalsKept);
	}
}
