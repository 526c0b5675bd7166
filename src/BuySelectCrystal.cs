/*
 * Fills one row of the crystal shop from the pack at a given index in CrystalStoreAsset's list. It
 * shows the charge and no-charge counts, the amount and the market price. It replaces the frame
 * button's click handlers with the supplied delegate and keeps the pack so BuyCrystalDialog can
 * read it through CustomCur when the row is tapped.
 */
using UnityEngine;
using Soomla.Store;

public class BuySelectCrystal : MonoBehaviour
{
	private VirtualCurrencyPack 		_customCur;

	public VirtualCurrencyPack CustomCur
	{
		get { return _customCur; }
	}
	
	/// <summary>
	/// クリスタル購入選択画面
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="onclick"></param>
	public void SetData(int idx, EventDelegate onclick)
	{ 
		VirtualCurrencyPack cur = CrystalStoreAsset.GetCurrencyPacksList()[idx];
		
		UILabel lblCrystalCharge	= transform.FindChild("LblCrystalCharge").GetComponent<UILabel>();
		UILabel lblCrystalNoCharge	= transform.FindChild("LblCrystalNoCharge").GetComponent<UILabel>();
		UILabel lblCrystal	= transform.FindChild("LblCrystal").GetComponent<UILabel>();
		UILabel lblCost		= transform.FindChild("LblCost").GetComponent<UILabel>();
		CustomButton		btnClick = transform.FindChild("SprFrame").GetComponent<CustomButton>();
		
		// This is a direct cast, so the pack's PurchaseType must be a PurchaseWithMarket; any
		// other type throws InvalidCastException.
		PurchaseWithMarket purchase = (PurchaseWithMarket)cur.PurchaseType;
		
		// The "#,0" format adds group separators and drops decimals; for example, 12000 becomes
		// "12,000" in a culture that uses commas.
		lblCrystalCharge.text	= CrystalStoreAsset.GetCrystalCount(idx, CrystalStoreAsset.CRYSTAL_TYPE.CHARGE).ToString("#,0");
		lblCrystalNoCharge.text	= CrystalStoreAsset.GetCrystalCount(idx, CrystalStoreAsset.CRYSTAL_TYPE.NOCHARGE).ToString("#,0");
		lblCrystal.text = cur.CurrencyAmount.ToString("#,0");
		lblCost.text	= "￥" + purchase.MarketItem.Price.ToString("#,0");

		// Clearing first keeps a reused row from stacking handlers. A null delegate leaves the
		// button with no handler.
		btnClick.onClick.Clear();
		if (onclick != null)
			btnClick.onClick.Add(onclick);

		_customCur = cur;
	}
}
