// Stand-in for the Soomla store (billing), profile (social sign-in) and highway: no market can be paid and no account
// is signed in on this machine; only a test's own call gives a balance (StoreInventory.GiveItem) or signs an account in
// (SoomlaProfile.accounts). Only the members the game uses.
using System;
using System.Collections.Generic;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;

namespace Soomla
{
	public abstract class Reward
	{
		public string ID, Name;
		protected Reward(string id, string name) { ID = id; Name = name; }
		internal abstract void Give();
	}
}

namespace Soomla.Highway
{
	public static class SoomlaHighway
	{
		/// <summary>
		/// Empty in this stub; the real Highway initialization connects to Soomla's service.
		/// </summary>
		public static void Initialize() { }
	}
}

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public class VirtualCurrency { }
	public class VirtualCurrencyPack { }
	public class VirtualCategory { }
	public class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId;
		public double Price;
		public PurchaseWithMarket(string productId, double price) { ProductId = productId; Price = price; }
	}

	public class PurchasableVirtualItem
	{
		public string Name, Description, ItemId;
		public PurchaseType PurchaseType;
		public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
		{
			Name = name; Description = description; ItemId = itemId; PurchaseType = purchaseType;
		}
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualItemReward : Reward
	{
		public string AssociatedItemId;
		public int Amount;
		public VirtualItemReward(string id, string name, string associatedItemId, int amount) : base(id, name) { AssociatedItemId = associatedItemId; Amount = amount; }
		internal override void Give() => StoreInventory.GiveItem(AssociatedItemId, Amount);
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized;
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

		static StoreEvents()
		{
			Host.reset += () => { OnSoomlaStoreInitialized = null; OnGoodBalanceChanged = null; OnMarketPurchaseCancelled = null; };
		}
	}

	public static class SoomlaStore
	{
		public static void Initialize(IStoreAssets storeAssets)
		{
			foreach (VirtualGood good in storeAssets.GetGoods())
				StoreInventory.goods[good.ItemId] = good;
			// Fires the initialized event before Initialize returns, unlike the store, which
			// reports it later from the native side.
			StoreEvents.OnSoomlaStoreInitialized?.Invoke();
		}
	}

	public static class StoreInventory
	{
		internal static Dictionary<string, VirtualGood> goods = new Dictionary<string, VirtualGood>();
		static Dictionary<string, int> balances = new Dictionary<string, int>();

		static StoreInventory() { Host.reset += () => { goods.Clear(); balances.Clear(); }; }

		public static int GetItemBalance(string itemId) => balances.TryGetValue(itemId, out int balance) ? balance : 0;

		// No market can be paid here: the purchase is cancelled and nothing is given.
		public static void BuyItem(string itemId) => StoreEvents.OnMarketPurchaseCancelled?.Invoke(goods[itemId]);

		/// <summary>
		/// Balances are held only in memory and cleared on Host.reset, unlike Soomla, which stores
		/// them on the device.
		/// </summary>
		public static void GiveItem(string itemId, int amount)
		{
			balances[itemId] = GetItemBalance(itemId) + amount;
			StoreEvents.OnGoodBalanceChanged?.Invoke(goods[itemId], balances[itemId], amount);
		}
	}
}

namespace Soomla.Profile
{
	public enum Provider { FACEBOOK, TWITTER }
	public enum SocialActionType { UPDATE_STORY, UPLOAD_IMAGE }

	public class UserProfile
	{
		public Provider Provider { get; }
		public UserProfile(Provider provider) { Provider = provider; }
	}

	public static class ProfileEvents
	{
		public static Action OnSoomlaProfileInitialized;
		public static Action<Provider, string> OnLoginStarted, OnLoginCancelled;
		public static Action<UserProfile, string> OnLoginFinished;
		public static Action<Provider, string, string> OnLoginFailed;
		public static Action<Provider, SocialActionType, string> OnSocialActionFinished, OnSocialActionCancelled;
		public static Action<Provider, SocialActionType, string, string> OnSocialActionFailed;

		static ProfileEvents()
		{
			Host.reset += () =>
			{
				OnSoomlaProfileInitialized = null; OnLoginStarted = OnLoginCancelled = null; OnLoginFinished = null;
				OnLoginFailed = null; OnSocialActionFinished = OnSocialActionCancelled = null; OnSocialActionFailed = null;
			};
		}
	}

	public static class SoomlaProfile
	{
		// Accounts signed in on this machine: none, unless a test signs one in.
		internal static Dictionary<Provider, UserProfile> accounts = new Dictionary<Provider, UserProfile>();

		static SoomlaProfile() { Host.reset += accounts.Clear; }

		public static void Initialize() => ProfileEvents.OnSoomlaProfileInitialized?.Invoke();

		/// <summary>
		/// Events fire at once within the call; the real login reports through native callbacks
		/// later.
		/// </summary>
		public static void Login(Provider provider, string payload = "")
		{
			ProfileEvents.OnLoginStarted?.Invoke(provider, payload);
			if (accounts.TryGetValue(provider, out UserProfile user))
				ProfileEvents.OnLoginFinished?.Invoke(user, payload);
			else
				ProfileEvents.OnLoginFailed?.Invoke(provider, "no account on this machine", payload);
		}

		public static void UpdateStory(Provider provider, string message, string name, string caption, string description,
			string link, string picture, string payload, Reward reward) => SocialAction(provider, SocialActionType.UPDATE_STORY, payload, reward);

		public static void UploadImage(Provider provider, string message, string fileName, byte[] imageBytes, int jpegQuality,
			string payload, Reward reward) => SocialAction(provider, SocialActionType.UPLOAD_IMAGE, payload, reward);

		/// <summary>
		/// Message, link, picture and image bytes are ignored here; only a signed-in account
		/// decides the result, and any reward is given at once without posting anything.
		/// </summary>
		static void SocialAction(Provider provider, SocialActionType action, string payload, Reward reward)
		{
			if (!accounts.ContainsKey(provider))
			{
				ProfileEvents.OnSocialActionFailed?.Invoke(provider, action, "not logged in", payload);
				return;
			}
			reward?.Give();
			ProfileEvents.OnSocialActionFinished?.Invoke(provider, action, payload);
		}
	}
}
