// Friends: the apply after a live (306, 318), opening a new entry and accepting (317, 313), favourite (317), delete (312).
using System.Linq;
using Xunit;

/// <summary>
/// Each player gets a device folder of its own, while the server is shared by every run. Reusing a
/// folder in a later Device.Run brings back that player, because Login skips NewPlayer when the
/// device already holds an account.
/// </summary>
public class FriendTests
{
	// Registers a player on a device folder of its own and gives its uid.
	static string Register(string folder, string name)
	{
		// The uid is set inside the run and copied back out by Device.Copy.
		string uid = null;
		Device.Run(folder, () =>
		{
			Backend.Login(name);
			uid = Backend.Uid;
		});
		return uid;
	}

	// FriendApplyDialog's Right button: 306 with the live's supporter, then the first-friend flag (318) once.
	static bool Apply(string uidFriend)
	{
		Backend.Call(done => Connect306UpdateFriendPrefer.StartConnection(uidFriend, done));
		// On a refused 306 the helper returns before 318, so the first-friend flag stays unset.
		if (!ConnectErrorCheckUtility.Check306Error()) return false;
		// 318 is sent only while the flag is not yet set, so a second Apply sends only 306.
		if (!DataManager.GetUserFlagData().IsFirstFriendEnd) Backend.Call(done => Connect318UpdateUserFlag.StartConnection(4, 1, done, true));
		return true;
	}

	static void MakeFriends(string a, string b)
	{
		// Both sides are written at state 21 directly on the server. The client sees them only
		// after its next 210.
		Backend.Server.FindPlayer(a).Friends[b] = new Rec { ["state_friend"] = 21, ["create_date"] = 1L };
		Backend.Server.FindPlayer(b).Friends[a] = new Rec { ["state_friend"] = 21, ["create_date"] = 1L };
	}

	[Fact]
	public void AnApplyAfterALiveIsOpenedAndAcceptedByTheOtherPlayer()
	{
		// fb is kept so that Bea's second run below reuses her device and account.
		string fb = Device.NewFolder(), b = Register(fb, "Bea"), a = null;
		bool applied = false, firstFriend = false, hiddenWhileFollowing = false, opened = false, accepted = false;
		string[] seen = new string[3];
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Ann");
			a = Backend.Uid;
			applied = Apply(b);
			firstFriend = DataManager.GetUserFlagData().IsFirstFriendEnd;
			// Ann's client list does not show Bea right after the apply.
			hiddenWhileFollowing = DataManager.GetUserFriendData().GetFriend(b) == null;
		});
		Device.Run(fb, () =>
		{
			Backend.Login("Bea");
			UserFriendData f = DataManager.GetUserFriendData().GetFriend(a);
			// One slot is filled at each step: before opening, after opening and after accepting.
			seen[0] = f.StatusImage();
			// FriendList.clickFriend on a new entry: 317 keeping the follower state, then friendDetailDisplay's check.
			Backend.Call(done => Connect317UpdateFriendFavorite.StartConnection(new[] { a }, (int)ContentData.EnumFriendStatusFlag.StatusFollower, done));
			opened = ConnectErrorCheckUtility.Check317Error();
			f = DataManager.GetUserFriendData().GetFriend(a);
			// When the state is not the expected one, the string holds the state number, so the
			// assertion shows where it stopped.
			seen[1] = f.IsFollower() && !f.IsNew() ? "follower" : "state " + f.StateFriend;
			// FriendList.ClickDoAgree.
			Backend.Call(done => Connect313UpdateFriendApply.StartConnection(new[] { a }, done));
			accepted = ConnectErrorCheckUtility.Check313Error();
			f = DataManager.GetUserFriendData().GetFriend(a);
			seen[2] = f.IsFriend() && !f.IsNew() ? "friend" : "state " + f.StateFriend;
		});
		Assert.True(applied);
		Assert.True(firstFriend);
		Assert.True(hiddenWhileFollowing);
		Assert.Equal(new[] { "StatusWait", "follower", "friend" }, seen);
		Assert.True(opened);
		Assert.True(accepted);
		// Ann's record of Bea on the server ends at state 20, which is not the 21 that MakeFriends
		// writes.
		Assert.Equal(20, Backend.Server.FindPlayer(a).Friends[b].I("state_friend"));
	}

	[Fact]
	public void AFriendIsFavouredUnfavouredAndDeletedFromBothLists()
	{
		string b = Register(Device.NewFolder(), "Ben"), a = null;
		bool[] favourite = new bool[2];
		bool checks = true, deleted = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Amy");
			a = Backend.Uid;
			MakeFriends(a, b);
			// Option's friend page: 210.
			Backend.Call(done => Connect210ReceiveFriendCatalog.StartConnection(done));
			// FriendList.ClickDoFavorite on the detail page toggles.
			for (int i = 0; i < 2; i++)
			{
				// The target state is chosen from the current one: a favourite is sent
				// StatusFriend and anything else is sent StatusFavorite. The first round therefore
				// favours and the second unfavours.
				int state = (int)(DataManager.GetUserFriendData().GetFriend(b).IsFavorite() ? ContentData.EnumFriendStatusFlag.StatusFriend : ContentData.EnumFriendStatusFlag.StatusFavorite);
				Backend.Call(done => Connect317UpdateFriendFavorite.StartConnection(new[] { b }, state, done));
				// The &= keeps checks false once any round fails.
				checks &= ConnectErrorCheckUtility.Check317Error();
				favourite[i] = DataManager.GetUserFriendData().GetFriend(b).IsFavorite();
			}
			Backend.Call(done => Connect312UpdateFriendDelete.StartConnection(new[] { b }, done));
			deleted = DataManager.GetUserFriendData().GetFriend(b) == null;
		});
		Assert.True(checks);
		Assert.Equal(new[] { true, false }, favourite);
		Assert.True(deleted);
		// The delete also removes Amy from Ben's list on the server.
		Assert.False(Backend.Server.FindPlayer(b).Friends.ContainsKey(a));
	}

	[Fact]
	public void FullListsRefuseTheApplyAndTheAcceptAndAFollowerIsNotFavoured()
	{
		string fb = Device.NewFolder(), b = Register(fb, "Bo"), a = null;
		bool appliedWhenFull = true, firstFriend = true, accepted = true, favoured = true, stillFollower = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Al");
			a = Backend.Uid;
			Player me = Backend.Server.FindPlayer(a);
			// With max_friend at 0 on the server, the first apply is refused.
			me.Status["max_friend"] = 0;
			appliedWhenFull = Apply(b);
			// The refused apply returned before 318, so the flag is still false.
			firstFriend = DataManager.GetUserFlagData().IsFirstFriendEnd;
			// Raising the limit to 30 lets the second apply through, so Bo has Al as a follower.
			me.Status["max_friend"] = 30;
			Assert.True(Apply(b));
			// The limit is set back to 0 and left there for Bo's accept in the next run.
			me.Status["max_friend"] = 0;
		});
		Device.Run(fb, () =>
		{
			Backend.Login("Bo");
			Backend.Call(done => Connect313UpdateFriendApply.StartConnection(new[] { a }, done));
			accepted = ConnectErrorCheckUtility.Check313Error();
			// Multi-select favourite (FriendList.ClickDoFavorite) may hold a follower.
			Backend.Call(done => Connect317UpdateFriendFavorite.StartConnection(new[] { a }, (int)ContentData.EnumFriendStatusFlag.StatusFavorite, done));
			favoured = ConnectErrorCheckUtility.Check317Error();
			// The refused favour leaves Al in the follower state.
			stillFollower = DataManager.GetUserFriendData().GetFriend(a).IsFollower();
		});
		Assert.False(appliedWhenFull);
		Assert.False(firstFriend);
		Assert.False(accepted);
		Assert.False(favoured);
		Assert.True(stillFollower);
	}
}
