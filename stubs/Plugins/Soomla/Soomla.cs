// Stand-in for the Soomla store plug-in (in-app billing), written from the game's callers
// (ChargeMoney.cs, BuySelectCrystal.cs, Soomla/Store/CrystalStoreAsset.cs). No market is reached:
// BuyItem answers "cancelled" unless a test has called StoreInventory.TestCompletePurchase first.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// Mirrors the Soomla store types so callers compile and run without a market:
	/// SoomlaStore.Initialize keeps the assets and raises OnSoomlaStoreInitialized, and
	/// StoreInventory.BuyItem finds the item among those assets and then raises one of the error,
	/// cancelled or purchased events.
	/// </summary>
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class PurchaseType { }

	public class MarketItem
	{
		public string ProductId { get; }
		public double Price { get; }
		public MarketItem(string productId, double price) { ProductId = productId; Price = price; }
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem { get; }
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
	}

	public class VirtualCurrency
	{
		public string ItemId { get; }
		public VirtualCurrency(string name, string description, string itemId) { ItemId = itemId; }
	}

	public abstract class PurchasableVirtualItem
	{
		public string ItemId { get; }
		public PurchaseType PurchaseType { get; }
		protected PurchasableVirtualItem(string itemId, PurchaseType purchaseType) { ItemId = itemId; PurchaseType = purchaseType; }
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string itemId, PurchaseType purchaseType) : base(itemId, purchaseType) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount { get; }
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(itemId, purchaseType) { CurrencyAmount = currencyAmount; }
	}

	public class VirtualCategory
	{
		public VirtualCategory(string name, List<string> itemIds) { }
	}

	public static class StoreEvents
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<string> OnUnexpectedErrorInStore;

		internal static void Initialized() => OnSoomlaStoreInitialized?.Invoke();
		internal static void Purchased(PurchasableVirtualItem item, string token, Dictionary<string, string> payload) => OnMarketPurchase?.Invoke(item, token, payload);
		internal static void Cancelled(PurchasableVirtualItem item) => OnMarketPurchaseCancelled?.Invoke(item);
		internal static void Error(string message) => OnUnexpectedErrorInStore?.Invoke(message);
	}

	public static class SoomlaStore
	{
		internal static IStoreAssets Assets;
		public static bool IsInitialized => Assets != null;

		public static void Initialize(IStoreAssets assets)
		{
			Assets = assets;
			StoreEvents.Initialized();
		}

		/// <summary>
		/// Empty here, unlike Soomla, whose call starts the in-app billing service in the
		/// background.
		/// </summary>
		public static void StartIabServiceInBg() { }
		public static void StopIabServiceInBg() { }
	}

	public static class StoreInventory
	{
		static string nextOrderId;

		/// <summary>Test-only: the next BuyItem completes, raising OnMarketPurchase with this id
		/// as the token and as payload "orderId" and "token". Without it BuyItem cancels.</summary>
		public static void TestCompletePurchase(string orderId) => nextOrderId = orderId;

		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = null;
			if (SoomlaStore.Assets != null)
			{
				foreach (var p in SoomlaStore.Assets.GetCurrencyPacks()) if (p.ItemId == itemId) item = p;
				foreach (var g in SoomlaStore.Assets.GetGoods()) if (g.ItemId == itemId) item = g;
			}
			if (item == null)
			{
				StoreEvents.Error("Unknown item or store not initialized: " + itemId);
				return;
			}
			string orderId = nextOrderId;
			nextOrderId = null;
			if (orderId == null)
				StoreEvents.Cancelled(item);
			else
				StoreEvents.Purchased(item, orderId, new Dictionary<string, string> { { "orderId", orderId }, { "token", orderId } });
		}
	}
}
