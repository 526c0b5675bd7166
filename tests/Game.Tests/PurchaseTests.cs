// The crystal purchase: the age question, 321, the store (billing stand-in: unpaid), and the receipt kept and sent with 355.
using System.Linq;
using PlayerPrefsWrapper;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// ChargeMoney is placed in the scene, a pack is bought through it, and the test checks the server
/// requests sent, the stored receipt and the crystal counts.
/// </summary>
public class PurchaseTests
{
	// The scene's ChargeMoney: its Start initialises the store and hooks the store's events.
	static void PlaceChargeMoney()
	{
		new GameObject("ChargeMoney").AddComponent<ChargeMoney>();
		// A Step lets ChargeMoney's Start run before any purchase.
		EngineHost.Step();
	}

	// BuyCrystalDialog.clickCrystal on a pack (no dialog: ChargeMoney closes one only when given),
	// then frames until the screen lock that BuyCrystal takes is released.
	static void Buy(int pack)
	{
		ChargeMoney.BuyCrystal(CrystalStoreAsset.GetCurrencyPacksList()[pack], null);
		// The lock may take up to 3600 frames to be released.
		Assert.True(EngineHost.RunUntil(() => !ScreenLockAll.IsActive, 60 * 60), "the purchase lock is released");
	}

	/// <summary>
	/// A receipt counts only if the CRYPT entry exists and is not empty.
	/// </summary>
	static bool HasReceipt { get { bool has; string v = WrapPPrefs.GetString(EnumCryptography.CRYPT, out has); return has && !string.IsNullOrEmpty(v); } }

	[Fact]
	public void TheAgeQuestionComesFirstAndAnUnpaidPurchaseLeavesNoReceiptAndNoCrystals()
	{
		bool asked = false, consentKept = true, receipt = true, ticketKept = true;
		int before = 0, after = -1, requests = 0;
		int[] sent = null;
		string uid = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Window");
			uid = Backend.Uid;
			// DialogUtil.OpenDialogCrystalBuy: no answer stored, so the question opens instead of the shop; No closes it.
			DialogUtil.OpenDialogCrystalBuy(null);
			DefaultDialog age = GameObject.Find("gobjAge").GetComponent<DefaultDialog>();
			asked = age != null && Object.FindObjectOfType(typeof(BuyCrystalDialog)) == null;
			// The handler is called directly with Left, the No button.
			age.m_actButtonClick(age, null, DialogButtonPosition.Left);
			bool has;
			// Consent counts as kept only if 1 was stored. The test asserts it was not kept.
			consentKept = WrapPPrefs.GetInt(EnumShop.AGE_VERIFICATION, out has) == 1 && has;
			PlaceChargeMoney();
			before = DataManager.GetUserStatusData().PossessionCrystalSum;
			requests = Backend.Server.Requests.Count;
			Buy(0);
			// Only the requests made during this purchase are kept: just 321, with no 355.
			sent = Backend.Server.Requests.Skip(requests).ToArray();
			receipt = HasReceipt;
			// Account data equal to the empty string means nothing was kept for the purchase.
			ticketKept = DataManager.GetUserAccountData() != string.Empty;
			after = DataManager.GetUserStatusData().PossessionCrystalSum;
		});
		Assert.True(asked);
		Assert.False(consentKept);
		Assert.Equal(new[] { 321 }, sent);
		Assert.False(receipt);
		Assert.False(ticketKept);
		Assert.Equal(before, after);
		Assert.Equal(before, Backend.Server.FindPlayer(uid).Crystals);
	}

	[Fact]
	public void ACompletedPurchaseIsSentWith355AndCreditedOnce()
	{
		int[] sent = null;
		int charge = -1, free = -1;
		bool receipt = true;
		string paid = null;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Buyer");
			PlaceChargeMoney();
			UserStatusData status = DataManager.GetUserStatusData();
			int charge0 = status.PossessionCrystalCharge, free0 = status.PossessionCrystal, requests = Backend.Server.Requests.Count;
			// This is called before Buy, so the purchase that follows completes; the 355 among the
			// requests shows it.
			StoreInventory.TestCompletePurchase("GPA.0001");
			Buy(1);
			sent = Backend.Server.Requests.Skip(requests).ToArray();
			status = DataManager.GetUserStatusData();
			// The paid and free crystal counts are compared with the values before the purchase.
			charge = status.PossessionCrystalCharge - charge0;
			free = status.PossessionCrystal - free0;
			receipt = HasReceipt;
			// The last Partytrack message must report the payment for crystal0002.
			paid = Partytrack.Sent.LastOrDefault();
		});
		Assert.Equal(new[] { 321, 355 }, sent);
		Assert.Equal(5, charge);	// crystal0002: 5 paid and 1 free
		Assert.Equal(1, free);
		Assert.False(receipt);
		Assert.Equal("sendPayment crystal0002 1 JPY 500", paid);
	}

	[Fact]
	public void AtTheCrystalLimitThe321IsRefusedAndTheStoreIsNotAsked()
	{
		bool receipt = true;
		int[] sent = null;
		int code = 0, storeEvents = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Full");
			// The server-side crystal limit is lowered to 10 so that the 321 request is refused.
			Backend.Server.FindPlayer(Backend.Uid).Status["max_crystal"] = 10;
			PlaceChargeMoney();
			int events = 0, requests = Backend.Server.Requests.Count;
			StoreEvents.OnMarketPurchase += (item, token, payload) => events++;
			// Any purchase or cancel event from the store would show that the store was asked
			// after the refusal.
			StoreEvents.OnMarketPurchaseCancelled += item => events++;
			Buy(0);
			sent = Backend.Server.Requests.Skip(requests).ToArray();
			code = DataManager.GetUserErrorData().ErrorCode;
			receipt = HasReceipt;
			storeEvents = events;
		});
		Assert.Equal(new[] { 321 }, sent);
		Assert.Equal(32101, code);
		Assert.Equal(0, storeEvents);
		Assert.False(receipt);
	}

	[Fact]
	public void AReceiptWhose355FailedIsKeptAndSentAtTheNextStart()
	{
		string dir = Device.NewFolder(), uid = null;
		bool kept = false, dialog = false;
		int crystals = 0;
		Device.Run(dir, () =>
		{
			Backend.Login("Dropped");
			uid = Backend.Uid;
			crystals = Backend.Server.FindPlayer(uid).Crystals;
			// The connection drops as the store reports the payment: every try of the 355 fails.
			StoreEvents.OnMarketPurchase += (item, token, payload) => Backend.Server.FailNextRequests(3);
			PlaceChargeMoney();
			StoreInventory.TestCompletePurchase("GPA.0003");
			ChargeMoney.BuyCrystal(CrystalStoreAsset.GetCurrencyPacksList()[0], null);
			// The run waits up to 3600 frames for the connection error dialog.
			dialog = EngineHost.RunUntil(() => GameObject.Find("gobjConnectionError") != null, 60 * 60);
			kept = HasReceipt;
		});
		Assert.True(dialog);
		Assert.True(kept);
		// The server has not credited anything while the receipt is still held on the device.
		Assert.Equal(crystals, Backend.Server.FindPlayer(uid).Crystals);
		int before = Backend.Server.Requests.Count, charge = 0;
		bool receipt = true;
		Device.Run(dir, () =>
		{
			TitleSequence.CreateSceneObjects();
			Assert.True(TitleSequence.CheckInfo());
			charge = DataManager.GetUserStatusData().PossessionCrystalCharge;
			receipt = HasReceipt;
		});
		// Reopening the title sends 101 and 201 and then the held 355. This credits exactly one
		// crystal and clears the stored receipt.
		Assert.Equal(new[] { 101, 201, 355 }, Backend.Server.Requests.Skip(before).ToArray());
		Assert.Equal(1, charge);
		Assert.False(receipt);
		Assert.Equal(crystals + 1, Backend.Server.FindPlayer(uid).Crystals);
	}
}
