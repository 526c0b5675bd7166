// The home screen's mail box (212, 301, 302), events (205, 320) and ranking entry (203, 303).
using System.Linq;
using UnityEngine;
using Xunit;
using static PrefabParts;

/// <summary>
/// Each test runs its steps inside Device.Run on a fresh folder, copies what it observes into
/// locals captured by the lambda, and asserts them only after Device.Run returns.
/// </summary>
public class HomeTests
{
	/// <summary>
	/// These are the status flags passed as the int argument of the 301 and 302 connections: one
	/// marks entries read, the other deletes them.
	/// </summary>
	const int Read = (int)ContentData.EnumMailStatusFlag.StatusRead, Delete = (int)ContentData.EnumMailStatusFlag.StatusDelete;

	[Fact]
	public void ReceivingAllMailAndInfoClearsTheUnreadCountsAndGivesThePresents()
	{
		// The "after" and "left" counts start at -1, so an assertion of 0 fails if the lambda
		// never reaches the step that sets them.
		int mailBefore = 0, infoBefore = 0, mailReceived = 0, infoReceived = 0, mailAfter = -1, infoAfter = -1, gained = 0, mailLeft = -1, serverMails = -1;
		bool infoChecked = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Mailer");
			Backend.Server.AddMail(Backend.Uid, 2);	// 5 crystals
			Backend.Server.AddMail(Backend.Uid, 1);	// a notice
			Backend.Server.AddInfo(Backend.Uid, "Gift", "Three crystals.", 0, 0, 2, 3);
			// The crystal count is taken before any present is received, so the difference at the
			// end covers both the mail and the info present.
			int crystals = DataManager.GetUserStatusData().PossessionCrystalSum;
			// Backend.Call hands the connection a done callback, and the DataManager reads that
			// follow depend on the reply already having been applied.
			Backend.Call(done => Connect212ReceiveInfoMail.StartConnection(done));	// Home.getMail
			// Both mails added above are unread here (asserted 2), and the one info entry is
			// unread too (asserted 1).
			mailBefore = DataManager.GetUserMailData().GetUnreadDataNum();
			infoBefore = DataManager.GetUserInfoData().GetUnreadDataNum();
			// Home.ClickAllReceive on the mail tab, then on the info tab.
			Backend.Call(done => Connect301UpdateMailStatus.StartConnection(DataManager.GetUserMailData().GetNoReadMailList(), Read, done));
			mailReceived = DataManager.GetUserMailData().GetReceiveNum();
			Backend.Call(done => Connect302UpdateInfoStatus.StartConnection(DataManager.GetUserInfoData().GetNoReadInfoList(), Read, done));
			// The 302 error state is checked straight after the 302 call, before any later call
			// can replace it.
			infoChecked = ConnectErrorCheckUtility.Check302Error();
			infoReceived = DataManager.GetUserInfoData().GetReceiveNum();
			mailAfter = DataManager.GetUserMailData().GetUnreadDataNum();
			infoAfter = DataManager.GetUserInfoData().GetUnreadDataNum();
			// Worked example: 5 crystals from mail 2 plus 3 from the info present give 8, the
			// value asserted below.
			gained = DataManager.GetUserStatusData().PossessionCrystalSum - crystals;
			// Home.ClickAllDelete on the mail tab: only read mail is sent.
			Backend.Call(done => Connect301UpdateMailStatus.StartConnection(DataManager.GetUserMailData().GetReadMailList(), Delete, done));
			// The client's list and the server player's mail list must both come out empty, so the
			// delete has to reach the server as well as the local data.
			mailLeft = DataManager.GetUserMailData().GetList().Count;
			serverMails = Backend.Server.FindPlayer(Backend.Uid).Mails.Count;
		});
		Assert.Equal(2, mailBefore);
		Assert.Equal(1, infoBefore);
		Assert.Equal(2, mailReceived);
		Assert.True(infoChecked);
		Assert.Equal(1, infoReceived);
		Assert.Equal(0, mailAfter);
		Assert.Equal(0, infoAfter);
		Assert.Equal(8, gained);
		Assert.Equal(0, mailLeft);
		Assert.Equal(0, serverMails);
	}

	// What the home page's prefab holds for Home's Start and mail page, and the mail row and mail
	// dialog prefabs.
	static void CreateHomePrefabs()
	{
		// These three paths name the home scene prefab, the mail row prefab and the mail dialog
		// prefab that the parts below attach to.
		const string home = "ScenePrefabs/PrefabHome", row = "Prefabs/Home/Mail", dialog = "Prefabs/Home/MailDialog";
		Dialogs();
		Prefab(home, typeof(Home));
		Part(home, "RootMain/SrvView", typeof(UIPanel));
		Part(home, "RootMain/SrvView/TexThumbnail", typeof(UITexture));
		// Child paths are slash-separated under the prefab root, and Rows finds
		// RootMail/SrvMail/GrdMail by the same string, so a change to one path has to be made in
		// both places.
		foreach (string s in new[] { "SprDefaultThumbnail", "SprBgHome" }) Part(home, "RootMain/SrvView/" + s, typeof(UISprite));
		Part(home, "RootMain/PnlMail/SprMailNoRead");
		foreach (string side in new[] { "RootLeft", "RootRight" })
			foreach (string s in new[] { "SprL", "SprM", "SprS" }) Part(home, "RootMain/PnlCircle/" + side + "/" + s, typeof(UISprite));
		Part(home, "RootEvent");
		Part(home, "RootRanking");
		Part(home, "RootMail/SrvMail", typeof(UIPanel), typeof(UIScrollView));
		Part(home, "RootMail/SrvMail/GrdMail", typeof(UIGrid));
		Part(home, "RootMail/RootNewsFrame");
		Prefab(row, typeof(Mail));
		foreach (string s in new[] { "LblTitle", "LblDate", "LblDesc" }) Part(row, s, typeof(UILabel));
		foreach (string s in new[] { "SprGenre", "SprStatus" }) Part(row, s, typeof(UISprite));
		Part(row, "SprDetail", typeof(UISprite), typeof(CustomButton));
		Prefab(dialog, typeof(MailDialog));
		Part(dialog, "SrvMail", typeof(UIPanel), typeof(UIScrollView));
		Part(dialog, "SrvMail/TblBody", typeof(UITable));
		foreach (string s in new[] { "LblTitle", "LblDate" }) Part(dialog, "SrvMail/" + s, typeof(UILabel));
		Part(dialog, "SrvMail/SprGenre", typeof(UISprite));
		Part("Prefabs/Home/DetailLabel", "LblDesc", typeof(UILabel));
		Prefab("Prefabs/Home/DetailLabel", typeof(DetailLabel));
		Prefab("Prefabs/Menu/SoundObject", typeof(SoundObject));
	}

	// The shown rows of the mail page.
	static Mail[] Rows(Home home)
	{
		// Rows keeps only rows whose own GameObject is active, so Length counts the rows shown
		// now. FindChild returns null if the grid path is absent, and the next call would then
		// throw.
		return home.transform.FindChild("RootMail/SrvMail/GrdMail").GetComponentsInChildren<Mail>().Where(m => m.gameObject.activeSelf).ToArray();
	}

	[Fact]
	public void TheNewsTabNamesTheCurrencyAndTheMemberTabOpensAMailWhosePresentIsReceived()
	{
		// news stays null unless the mail page shows a row, so the string assertion fails on a
		// page that never filled.
		string news = null;
		int gained = 0;
		bool read = false, listed = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Home");
			Backend.Server.AddMail(Backend.Uid, 2);	// 5 crystals
			Backend.Server.AddInfo(Backend.Uid, "Gift", "You get $item$.", 0, 0, 2, 5);
			CreateHomePrefabs();
			MenuTests.CreateMenuScene();
			// RunUntil waits up to 600 frames and returns false on timeout; the test continues
			// only once Home exists and the full-screen lock is off.
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<Home>() != null && !ScreenLockAll.IsActive, 600));
			Home home = Object.FindObjectOfType<Home>();
			home.ClickMail();
			Assert.True(EngineHost.RunUntil(() => Rows(home).Length == 1 && !ScreenLockAll.IsActive, 600));
			// The row's LblDesc text is the info body "You get $item$." with the placeholder
			// replaced by the present's name and count.
			news = Rows(home)[0].transform.FindChild("LblDesc").GetComponent<UILabel>().text;

			home.ClickMember();
			// The wait also requires the row's _CustomMail to be set, because that mail is read on
			// the next line and its NoMail is used at the end.
			listed = EngineHost.RunUntil(() => Rows(home).Length == 1 && Rows(home)[0]._CustomMail != null && !ScreenLockAll.IsActive, 600);
			UserMailData mail = Rows(home)[0]._CustomMail;
			int crystals = DataManager.GetUserStatusData().PossessionCrystalSum;
			// SprDetail's onClick delegates are run directly through EventDelegate.Execute rather
			// than by a tap.
			EventDelegate.Execute(Rows(home)[0].transform.FindChild("SprDetail").GetComponent<CustomButton>().onClick);
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MailDialog>() != null, 120));
			// The dialog gets 30 frames to run before its right button is tapped.
			EngineHost.RunFrames(30);
			Tap(Object.FindObjectOfType<MailDialog>(), DialogButtonPosition.Right);
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<MailDialog>() == null, 600));
			gained = DataManager.GetUserStatusData().PossessionCrystalSum - crystals;
			// The mail is looked up again by NoMail in DataManager's current mail data, so the
			// read flag reflects the state after the dialog closed.
			read = DataManager.GetUserMailData().GetMail(mail.NoMail).IsRead;
		});
		Assert.Equal("You get Crystal 5 個.", news);
		Assert.True(listed);
		Assert.Equal(5, gained);
		Assert.True(read);
	}

	// MailDialog's centre button keeps a new mail (after checking its item can be taken, as for
	// receiving) and shows it as read; pressed again it makes the kept mail read.
	[Fact]
	public void KeepingANewMailReceivesItsPresentOnce()
	{
		// Both flags start at the opposite of their expected values, so an unreached step fails
		// its assertion.
		bool kept = false, unreadAfterKeep = true;
		int onKeep = 0, onUnkeep = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Keeper");
			Backend.Server.AddMail(Backend.Uid, 2);	// 5 crystals
			Backend.Call(done => Connect212ReceiveInfoMail.StartConnection(done));
			UserMailData mails = DataManager.GetUserMailData();
			// Only one mail was added, so entry 0 is that mail; its number is reused for both 301
			// calls below.
			int no = mails.GetList()[0].NoMail, crystals = DataManager.GetUserStatusData().PossessionCrystalSum;
			Backend.Call(done => Connect301UpdateMailStatus.StartConnection(new[] { no }, (int)ContentData.EnumMailStatusFlag.StatusKeep, done));
			kept = ConnectErrorCheckUtility.Check302Error() && mails.GetMail(no).IsKeep && mails.GetMail(no).IsRead;	// MailDialog.mailCallback
			unreadAfterKeep = mails.GetUnreadDataNum() > 0;
			// Keeping the mail already hands over its 5 crystals (asserted), before the mail is
			// ever marked read.
			onKeep = DataManager.GetUserStatusData().PossessionCrystalSum - crystals;
			// The baseline is reset so that the next difference measures only the Read call.
			crystals = DataManager.GetUserStatusData().PossessionCrystalSum;
			// Marking the kept mail read must give 0 crystals, which is how the test shows the
			// present was received only once.
			Backend.Call(done => Connect301UpdateMailStatus.StartConnection(new[] { no }, Read, done));
			onUnkeep = DataManager.GetUserStatusData().PossessionCrystalSum - crystals;
		});
		Assert.True(kept);
		Assert.False(unreadAfterKeep);
		Assert.Equal(5, onKeep);
		Assert.Equal(0, onUnkeep);
	}

	[Fact]
	public void AStaminaPresentWhileStaminaIsFullIsRefusedAndStaysUnread()
	{
		// ok starts true because the test expects Check302Error to return false.
		bool ok = true;
		int code = 0, unread = 0;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Full");
			Backend.Server.AddInfo(Backend.Uid, "Stamina", "Ten stamina.", 0, 0, 0, 10);
			Backend.Call(done => Connect212ReceiveInfoMail.StartConnection(done));
			Backend.Call(done => Connect302UpdateInfoStatus.StartConnection(DataManager.GetUserInfoData().GetNoReadInfoList(), Read, done));
			// The error code is read from DataManager's error data before Check302Error runs.
			code = DataManager.GetUserErrorData().ErrorCode;
			ok = ConnectErrorCheckUtility.Check302Error();
			// The refused entry keeps its unread state: 1 remains, the same as before the 302
			// call.
			unread = DataManager.GetUserInfoData().GetUnreadDataNum();
		});
		Assert.False(ok);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._302_STAMINA_MAX, code);
		Assert.Equal(1, unread);
	}

	[Fact]
	public void ReadingAnEventClearsItsNewMark()
	{
		bool newBefore = false, newAfter = true;
		int unreadBefore = 0, unreadAfter = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Reader");
			Backend.Call(done => Connect205ReceiveEvent.StartConnection(done));	// Home.getEvent
			UserEventData events = DataManager.GetUserEventData();
			// First throws if the 205 reply brought no events, so the test needs at least one
			// event to exist after login.
			int no = (int)events.GetList().First().NoEvent;
			newBefore = events.GetEvent(no).IsNew;
			unreadBefore = events.GetUnreadNum();
			// EventDialog.doAPI, then eventCallback reads the event again.
			Backend.Call(done => Connect320UpdateEvent.StartConnection(new[] { no }, (int)ContentData.EnumEventStatusFlag.StatusRead, done));
			newAfter = DataManager.GetUserEventData().GetEvent(no).IsNew;
			unreadAfter = DataManager.GetUserEventData().GetUnreadNum();
		});
		Assert.True(newBefore);
		Assert.True(unreadBefore > 0);
		Assert.False(newAfter);
		// Reading one event must lower the unread count by exactly one, not reset it.
		Assert.Equal(unreadBefore - 1, unreadAfter);
	}

	[Fact]
	public void TheRankingEntryTakesTheMemberOnceAndClosesTheEntry()
	{
		bool openBefore = false, openAfter = true, first = false, second = true;
		int chosen = 0, status = 0, code = 0;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Ranker");
			DataManager.GetUserRankingData().Clear();	// Home.getRanking
			Backend.Call(done => Connect203ReceiveRanking.StartConnection(done));
			openBefore = DataManager.GetUserRankingData().IsExistEntry();
			// RankingSelectConfirmDialog, right button.
			int no = DataManager.GetUserRankingData().GetRanking(0).NoRanking;
			// Member 4 is chosen for the ranking entry; the 303 error check and the entry state
			// are read straight after.
			Backend.Call(done => Connect303UpdateRankingMember.StartConnection(no, 4, done));
			first = ConnectErrorCheckUtility.Check303Error();
			openAfter = DataManager.GetUserRankingData().IsExistEntry();
			// Both the ranking entry's SelectCidRanking and the user status record must hold the
			// chosen member 4.
			chosen = DataManager.GetUserRankingData().GetRanking(0).SelectCidRanking;
			status = DataManager.GetUserStatusData().SelectCidRanking;
			// A second choice (member 5) for the same ranking is refused with
			// _303_RANKING_ALREADY_SELECT, and the first choice stands.
			Backend.Call(done => Connect303UpdateRankingMember.StartConnection(no, 5, done));
			code = DataManager.GetUserErrorData().ErrorCode;
			second = ConnectErrorCheckUtility.Check303Error();
		});
		Assert.True(openBefore);
		Assert.True(first);
		Assert.False(openAfter);
		Assert.Equal(4, chosen);
		Assert.Equal(4, status);
		Assert.False(second);
		Assert.Equal((int)ContentData.EnumConnectionErrorCode._303_RANKING_ALREADY_SELECT, code);
	}
}
