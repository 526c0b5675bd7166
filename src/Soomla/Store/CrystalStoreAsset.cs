//  CrystalStoreAsset.cs

using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store {

	/// <summary>
    /// This class holds our game's specific information.
    /// IStoreAssets is an interface that define how game storefront will be
	///  look like and how it will behave.
	///  
	/// Our definition includes a virtual currency, virtual currency packs
	///  and a category holding the packs.
	///  
	/// Pay attention! When you change things in this class update it's global
	///  version.
    /// </summary>
	public class CrystalStoreAsset : IStoreAssets {

		public const string	CRYSTAL_CURRENCY_ITEM_ID	= "currency_crystal";

		public const string	CRYSTAL_01_PACK_PRODUCT_ID	= "crystal0001";
		public const string	CRYSTAL_02_PACK_PRODUCT_ID	= "crystal0002";
		public const string	CRYSTAL_03_PACK_PRODUCT_ID	= "crystal0003";
		public const string	CRYSTAL_04_PACK_PRODUCT_ID	= "crystal0004";
		public const string	CRYSTAL_05_PACK_PRODUCT_ID	= "crystal0005";
		public const string	CRYSTAL_06_PACK_PRODUCT_ID	= "crystal0006";
		
		/// <summary>
		/// Item ids equal the product ids, so either constant names the same store item.
		/// </summary>
		public const string	CRYSTAL_01_ITEM_ID			= "crystal0001";
		public const string	CRYSTAL_02_ITEM_ID			= "crystal0002";
		public const string	CRYSTAL_03_ITEM_ID			= "crystal0003";
		public const string	CRYSTAL_04_ITEM_ID			= "crystal0004";
		public const string	CRYSTAL_05_ITEM_ID			= "crystal0005";
		public const string	CRYSTAL_06_ITEM_ID			= "crystal0006";

		public enum CRYSTAL_TYPE {		// クリスタルの種類
			CHARGE,		// 課金
			NOCHARGE,	// 無課金
			ALL,		// 全て
		};

		/// <summary>
		/// Each row is the charged count then the free count, in the same order as the packs, so
		/// row 3 gives 44 + 6 = 50 crystals in total.
		/// </summary>
		static private readonly int[][]	CRYSTAL_COUNT		= {
			new []{	 1,	0 },	// クリスタル1	無課金クリスタル=0
			new []{	 5,	1 },	// クリスタル6	無課金クリスタル=1
			new []{	12,	2 },	// クリスタル15	無課金クリスタル=2
			new []{	44,	6 },	// クリスタル40	無課金クリスタル=6
			new []{	89,	11 },	// クリスタル75	無課金クリスタル=11
			new []{	135,	15 },	// クリスタル150	無課金クリスタル=15
		};

		public static VirtualCurrency CRYSTAL_CURRENCY			 = new VirtualCurrency (
			"Crystal", 									// item name
			"",											// description
			CRYSTAL_CURRENCY_ITEM_ID					// item id
		);
		
		/// <summary>
		/// The pack grants GetCrystalCount(0, ALL), which is 1 + 0 = 1, for a market price of 120.
		/// </summary>
		public static VirtualCurrencyPack CRYSTAL_01			= new VirtualCurrencyPack (
			"Crystal 1",		          					// item name
			"Crystal 1",									// description
			CRYSTAL_01_PACK_PRODUCT_ID, 				// item id
			GetCrystalCount(0, CRYSTAL_TYPE.ALL),				// number of currencies in the pack
			CRYSTAL_CURRENCY_ITEM_ID, 					// the currency associated with this pack
			new PurchaseWithMarket(CRYSTAL_01_PACK_PRODUCT_ID, 120 )	// the cost of the pack, in real money
		);
		
		public static VirtualCurrencyPack CRYSTAL_02			= new VirtualCurrencyPack (
			"Crystal 6",		          						// item name
			"Crystal 6",									// description
			CRYSTAL_02_PACK_PRODUCT_ID, 				// item id
			GetCrystalCount(1, CRYSTAL_TYPE.ALL),			// number of currencies in the pack
			CRYSTAL_CURRENCY_ITEM_ID, 					// the currency associated with this pack
			new PurchaseWithMarket(CRYSTAL_02_PACK_PRODUCT_ID, 500 )	// the cost of the pack, in real money
		);
		
		public static VirtualCurrencyPack CRYSTAL_03			= new VirtualCurrencyPack (
			"Crystal 15",		          						// item name
			"Crystal 15",									// description
			CRYSTAL_03_PACK_PRODUCT_ID, 				// item id
			GetCrystalCount(2, CRYSTAL_TYPE.ALL),			// number of currencies in the pack
			CRYSTAL_CURRENCY_ITEM_ID, 					// the currency associated with this pack
			new PurchaseWithMarket(CRYSTAL_03_PACK_PRODUCT_ID, 1080 )	// the cost of the pack, in real money
		);
		
		public static VirtualCurrencyPack CRYSTAL_04			= new VirtualCurrencyPack (
			"Crystal 40",		          						// item name
			"Crystal 40",									// description
			CRYSTAL_04_PACK_PRODUCT_ID, 				// item id
			GetCrystalCount(3, CRYSTAL_TYPE.ALL),			// number of currencies in the pack
			CRYSTAL_CURRENCY_ITEM_ID, 					// the currency associated with this pack
			new PurchaseWithMarket(CRYSTAL_04_PACK_PRODUCT_ID, 3200 )	// the cost of the pack, in real money
		);
		
		public static VirtualCurrencyPack CRYSTAL_05			= new VirtualCurrencyPack (
			"Crystal 75",		          						// item name
			"Crystal 75",									// description
			CRYSTAL_05_PACK_PRODUCT_ID, 				// item id
			GetCrystalCount(4, CRYSTAL_TYPE.ALL),			// number of currencies in the pack
			CRYSTAL_CURRENCY_ITEM_ID, 					// the currency associated with this pack
			new PurchaseWithMarket(CRYSTAL_05_PACK_PRODUCT_ID, 5800 )	// the cost of the pack, in real money
		);
		
		public static VirtualCurrencyPack CRYSTAL_06			= new VirtualCurrencyPack (
			"Crystal 150",		          						// item name
			"Crystal 150",									// description
			CRYSTAL_06_PACK_PRODUCT_ID, 				// item id
			GetCrystalCount(5, CRYSTAL_TYPE.ALL),			// number of currencies in the pack
			CRYSTAL_CURRENCY_ITEM_ID, 					// the currency associated with this pack
			new PurchaseWithMarket(CRYSTAL_06_PACK_PRODUCT_ID, 7800 )	// the cost of the pack, in real money
		);

		/** CATEGORY **/

		public static VirtualCategory GENERAL_CATEGORY			= new VirtualCategory
		(
			"Crystal", new List<string>( new string[] {
				CRYSTAL_01_PACK_PRODUCT_ID,
				CRYSTAL_02_PACK_PRODUCT_ID,
				CRYSTAL_03_PACK_PRODUCT_ID,
				CRYSTAL_04_PACK_PRODUCT_ID,
				CRYSTAL_05_PACK_PRODUCT_ID,
				CRYSTAL_06_PACK_PRODUCT_ID,
			})
		);
		
		/// <summary>
		///  see parent
		/// </summary>
		public int GetVersion() {
			// Soomla compares this version to detect asset changes, so it must rise when the packs
			// change.
			return 0;
		}
		
		/// <summary>
		///  see parent
		/// </summary>
		public VirtualCurrency[] GetCurrencies() {
			return new VirtualCurrency[]{CRYSTAL_CURRENCY};
		}
		
		/// <summary>
		///  see parent
		/// </summary>
		public VirtualGood[] GetGoods() {
			// There are no goods; only currency packs are sold.
			return new VirtualGood[0];
		}
		
		/// <summary>
		///  see parent
		/// </summary>
		public VirtualCurrencyPack[] GetCurrencyPacks() {
			return GetCurrencyPacksList();
		}

		static public VirtualCurrencyPack[] GetCurrencyPacksList() {
			return new VirtualCurrencyPack[]{CRYSTAL_01, CRYSTAL_02, CRYSTAL_03, CRYSTAL_04, CRYSTAL_05, CRYSTAL_06};
		}
	
		/// <summary>
		///  see parent
		/// </summary>
		public VirtualCategory[] GetCategories() {
			return new VirtualCategory[]{GENERAL_CATEGORY};
		}

		// idxはクリスタルのidx(0以始まり)
		static public int GetCrystalCount(int idx, CRYSTAL_TYPE type)
		{
			// With ALL the two columns are added; CHARGE reads column 0 and NOCHARGE column 1. idx
			// must be 0 to 5 or the array lookup throws.
			if (type == CRYSTAL_TYPE.ALL) {
				return CRYSTAL_COUNT[idx][0]+CRYSTAL_COUNT[idx][1];
			}
			else {
				return CRYSTAL_COUNT[idx][(int)type];
			}
		}
	}
}
