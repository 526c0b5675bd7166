// The options' name change (351), favourite member (358), serial code (404) and inviting code (405).
using Xunit;

/// <summary>
/// Each test calls the connection classes directly through Backend.Call and then reads the error
/// helpers, DataManager and the server's copy of the player.
/// </summary>
public class OptionTests
{
	[Fact]
	public void TheNameChangesOnceInThirtyDaysAndTheFavouriteMemberChanges()
	{
		bool renamed = false, again = true;
		int code = 0, cid = 0;
		string name = null, kept = null, onServer = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Before", 1);
			// NameChangeDialog, right button, then apiChangeCallback.
			Backend.Call(done => Connect351UpdateChangeName.StartConnection("After", done));
			// Check351Error returns true after a successful rename.
			renamed = ConnectErrorCheckUtility.Check351Error();
			name = DataManager.GetUserStatusData().Uname;
			// A second rename straight after the first must be refused with _351_NOT_CHANGE_TERM.
			// The name stays "After" both on the device and in the server's "uname".
			Backend.Call(done => Connect351UpdateChangeName.StartConnection("Again", done));
			code = DataManager.GetUserErrorData().ErrorCode;
			again = ConnectErrorCheckUtility.Check351Error();
			kept = DataManager.GetUserStatusData().Uname;
			onServer = Backend.Server.FindPlayer(Backend.Uid).Status.S("uname");
			// RecommendChange, right button after the tutorial.
			Backend.Call(done => Connect358UpdateFavoriteMember.StartConnection(5, done));
			// After 358, the favourite member id 5 is stored as SelectCid.
			cid = DataManager.GetUserStatusData().SelectCid;
		});
		Assert.True(renamed);
		Assert.Equal("After", name);
		Assert.False(again);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._351_NOT_CHANGE_TERM, code);
		Assert.Equal("After", kept);
		Assert.Equal("After", onServer);
		Assert.Equal(5, cid);
	}

	[Fact]
	public void ASerialCodeGivesItsPresentOnce()
	{
		bool ok = false, again = true;
		int code = 0, item = 0, num = 0;
		string title = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Serial");
			// SerialCodeDialog, right button, then apiCallback shows GetNewList()[0].
			Backend.Call(done => Connect404SignifyConfirmGiftCode.StartConnection("SERIAL0001", done));
			ok = ConnectErrorCheckUtility.Check404Error();
			// The present the serial gives is the first new info entry: item 2, quantity 5, with
			// its title.
			UserInfoData present = DataManager.GetUserInfoData().GetNewList()[0];
			title = present.Title;
			item = present.IdItem;
			num = present.Num;
			// The same code again must fail with _404_SERIAL_ALREADY_GET and add nothing.
			Backend.Call(done => Connect404SignifyConfirmGiftCode.StartConnection("SERIAL0001", done));
			code = DataManager.GetUserErrorData().ErrorCode;
			again = ConnectErrorCheckUtility.Check404Error();
		});
		Assert.True(ok);
		Assert.Equal("Serial code present", title);
		Assert.Equal(2, item);
		Assert.Equal(5, num);
		Assert.False(again);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._404_SERIAL_ALREADY_GET, code);
	}

	[Fact]
	public void AnotherPlayersInvitingCodeGivesBothAPresentOnce()
	{
		string inviter = null, invitingCode = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Inviter");
			// The inviter's uid and inviting code are kept for the second device, which uses a new
			// folder and so a new player.
			inviter = Backend.Uid;
			invitingCode = DataManager.GetUserBasicSimpleData().InvitingCode;	// shown by InviteCodeDialog
		});
		// This baseline is read between the runs, from the server's copy of the inviter.
		int inviterInfos = Backend.Server.FindPlayer(inviter).Infos.Count;
		bool ok = false, again = true;
		int code = 0, item = 0, num = 0;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Invited");
			// InviteCodeDialog, right button, then apiCallback shows GetNewList()[0].
			Backend.Call(done => Connect405SignifyConfirmInvitingCode.StartConnection(invitingCode, done));
			ok = ConnectErrorCheckUtility.Check405Error();
			UserInfoData present = DataManager.GetUserInfoData().GetNewList()[0];
			item = present.IdItem;
			num = present.Num;
			// Using the code a second time is refused with _405_SERIAL_ALREADY_COMP.
			Backend.Call(done => Connect405SignifyConfirmInvitingCode.StartConnection(invitingCode, done));
			code = DataManager.GetUserErrorData().ErrorCode;
			again = ConnectErrorCheckUtility.Check405Error();
		});
		Assert.False(string.IsNullOrEmpty(invitingCode));
		Assert.True(ok);
		Assert.Equal(2, item);
		Assert.Equal(5, num);
		// The inviter gains exactly one info entry, the present that the one accepted use sends.
		Assert.Equal(inviterInfos + 1, Backend.Server.FindPlayer(inviter).Infos.Count);
		Assert.False(again);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._405_SERIAL_ALREADY_COMP, code);
	}
}
