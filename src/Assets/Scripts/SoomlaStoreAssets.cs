/*
 * Declares the store catalogue passed to SoomlaStore.Initialize: three lifetime goods, each bought
 * through a market product id at 0.99, and no currencies, packs or categories. The item ids here
 * are the keys SoomlaObject uses to check balances.
 */
using UnityEngine;
using Soomla;
using Soomla.Store;

public class SoomlaStoreAssets : IStoreAssets {
	public const string GALAXY2_LIFETIME_PRODUCT_ID = "galaxy_2";
	public const string GALAXY3_LIFETIME_PRODUCT_ID = "galaxy_3";
	public const string NO_ADS_LIFETIME_PRODUCT_ID = "no_ads";

	public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
								"No Ads", 						// name
								"Disable advertising!", 				// description
								"no_adsVG", 						// item id
								new PurchaseWithMarket(NO_ADS_LIFETIME_PRODUCT_ID, 0.99));

	public static VirtualGood GALAXY2_LTVG = new LifetimeVG(
		"Galaxy 2", 						// name
		"Purchase galaxy 2!", 				// description
		"galaxy_2VG", 						// item id
		new PurchaseWithMarket(GALAXY2_LIFETIME_PRODUCT_ID, 0.99));

	public static VirtualGood GALAXY3_LTVG = new LifetimeVG(
		"Galaxy 3", 						// name
		"Purchase galaxy 3!", 				// description
		"galaxy_3VG", 						// item id
		new PurchaseWithMarket(GALAXY3_LIFETIME_PRODUCT_ID, 0.99));

	/// <summary>
	/// Grants one galaxy_3VG, the same item id as GALAXY3_LTVG, so earning this reward gives the
	/// galaxy 3 good.
	/// </summary>
	public static Reward g3Reward = new VirtualItemReward(
		"g3Reward",			// reward id
		"Galxy 3 reward",			// name
		"galaxy_3VG",	// item id
		1);					// amount
	
	
	public int GetVersion() {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}
	
	/// <summary>
	/// Only these goods are registered; the static reward is used by the profile calls, not listed
	/// here.
	/// </summary>
	public VirtualGood[] GetGoods() {
		return new VirtualGood[] {NO_ADS_LTVG, GALAXY2_LTVG, GALAXY3_LTVG};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
}
