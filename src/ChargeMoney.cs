/*
 * Unity component that runs the crystal purchase flow on the Soomla store. BuyCrystal takes a
 * screen lock, registers the accounting entry with the server, and then asks the store to buy the
 * item. OnMarketPurchase builds a "|"-joined key from the item id, the integer price, the stored
 * account data and the platform order token, hands it to AccountUtility, and closes the dialog and
 * lock from the check callback. Start must have run on an instance before BuyCrystal, because the
 * static gobjThis used for locking is set there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;

public class ChargeMoney : MonoBehaviour
{
	const string	DELIMITER			= "|";
	/// <summary>
	/// The screen-lock owner shared by the static methods; the most recently started instance
	/// overwrites it.
	/// </summary>
	static GameObject gobjThis;

	void Start()
	{
		// The store setup and event subscriptions are guarded by IsInitialized, so they happen
		// once; later instances only replace gobjThis.
		if (!SoomlaStore.IsInitialized) {
			SoomlaStore.Initialize(new CrystalStoreAsset());
			StoreEvents.OnUnexpectedErrorInStore += OnError;
			StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
			StoreEvents.OnMarketPurchase += OnMarketPurchase;
			StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancel;
		}
		gobjThis = this.gameObject;
	}

	private static BuyCrystalDialog _customDialog = null;

	public static void BuyCrystal(VirtualCurrencyPack vc, BuyCrystalDialog dialog)
	{
		ScreenLockAll.Begin(gobjThis);

		_customDialog = dialog;
		Connect321UpdateAccountingEntry.StartConnection (vc.ItemId, () => {
			buyCrystalMain( vc.ItemId );
		}, false );
	}

	static void buyCrystalMain(string itemid) {
		if (!ConnectErrorCheckUtility.Check321Error()) {
			closeDialog();
			return;
		}

		StoreInventory.BuyItem( itemid );
	}
	
	public void OnSoomlaStoreInitialized() {
		SoomlaStore.StartIabServiceInBg();
	}
	
	void OnDestroy() {
		SoomlaStore.StopIabServiceInBg();
	}

	public void OnMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> payload)
	{
		string userAccountData = DataManager.GetUserAccountData();
		// openError's dialog releases every screen lock, the one taken in BuyCrystal included.
		if (string.IsNullOrEmpty(userAccountData)) {	// nullの場合は再度エラー表示して通り抜け
			openError();
			return;
		}

		string d = string.Empty;	// product id
		d += pvi.ItemId + DELIMITER;
		// The market price is truncated to an int, so 120.0 becomes "120" and 119.9 would become
		// "119".
		d += (int)((PurchaseWithMarket)pvi.PurchaseType).MarketItem.Price + DELIMITER;
		d += userAccountData + DELIMITER;

		string p = string.Empty;
		string ps = string.Empty;
		// The payload key depends on the platform. On any other platform ps stays empty, p stays
		// empty, and the purchase ends in openError.
		if (Application.platform == RuntimePlatform.Android) {
			ps = "orderId";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			ps = "token";
		}
		if (!string.Empty.Equals(ps) && payload.ContainsKey(ps)) {
			p = payload[ps];
		}

		if (string.Empty.Equals(p)) {
			openError();
			return;
		}

		d += p;	// productToken
		AccountUtility.SetKey(d);
		AccountUtility.CheckKey(
			() => {
				closeDialog();
			}
		);
	}

	// 購入キャンセル時に通る。
	public void OnMarketPurchaseCancel(PurchasableVirtualItem pvi)
	{
		// Cancelling releases the lock and also deletes the stored account data that
		// OnMarketPurchase would otherwise have read.
		ScreenLockAll.End(gobjThis);			// ロック解除
		DataManager.DeleteUserAccountData();	// アカウント情報削除
	}
		
	public void OnError(string error)
	{
		// Matched by exact text, so any other wording from the store takes the generic error path.
		if ("Error purchasing item IAB helper is not set up. Can't perform operation: launchPurchaseFlow".Equals(error)) {
				DialogUtil.OpenDefaultDialogError ("エラー", "Googleアカウントが設定されておりません。\n設定後、アプリの再起動をお願いします。", null);
		}
		else {
				openError();
		}
	}

	private void openError()
	{
		DialogUtil.OpenDefaultDialogError ("エラー", "クリスタル購入時にエラーが発生しました。\nお手数ですが、再度ご購入手続きをお願いします。", null);
	}

	private static void closeDialog()
	{
		if( _customDialog != null ) _customDialog.CloseDialog();
		ScreenLockAll.End(gobjThis);			// ロック解除
	}
}
