/*
 * Keeps a persistent object that wires the Soomla store and profile events to the game's menu and
 * logs. Start subscribes the handlers and, unless a store was already initialised, starts Highway
 * and the store with SoomlaStoreAssets. Store initialisation then updates the menu's purchase
 * states, requests interstitial ads and may start the profile. Purchase, cancel and failure
 * handlers hide the loading overlay and refresh the menu or show its error window. A finished
 * login can post the promo story or image with the galaxy 3 reward.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Soomla.Store;
using Soomla.Profile;


public class SoomlaObject : MonoBehaviour {
	
	/// <summary>
	/// The static flags outlive scene loads; soomlaInitialised blocks a second store
	/// initialisation.
	/// </summary>
	public static bool soomlaInitialised = false;
	public static bool profileInitialised = false;
	
	void Start () {
		// The object survives scene loads so the subscribed handlers stay alive.
		DontDestroyOnLoad(gameObject);
				
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaInitialized;
		// Any balance change hides the overlay and lets the menu recheck purchases.
		StoreEvents.OnGoodBalanceChanged += (VirtualGood good, int balance, int amountAdded) => {
			HideSoomlaLoadingWindow();
			UpdateMainMenuStates();
		};
		
		StoreEvents.OnMarketPurchaseCancelled +=
			(PurchasableVirtualItem item) => {
				HideSoomlaLoadingWindow();
				GameOnLevel.VDebug("Market purchase cancelled");
			};

		ProfileEvents.OnLoginStarted += (Provider p, string st) => {
			GameOnLevel.VDebug("Login started. Provider:"+p);
		};

		ProfileEvents.OnLoginFinished += onLoginFinished;
		ProfileEvents.OnLoginCancelled += (Provider p, string st) => {
			HideSoomlaLoadingWindow();
			GameOnLevel.VDebug("Login cancelled. Provider:"+p);
		};
		ProfileEvents.OnLoginFailed += OnLoginFailed;
		ProfileEvents.OnSocialActionCancelled += (Provider p, SocialActionType action, string s) => {
			HideSoomlaLoadingWindow();
			GameOnLevel.VDebug("Social action cancelled. Provider:"+p);
		};
		ProfileEvents.OnSocialActionFailed += OnSocialActionFailed;
		ProfileEvents.OnSoomlaProfileInitialized += () => {
			GameOnLevel.VDebug("Soomla profile initialised.");
			profileInitialised = true;
		};
		ProfileEvents.OnSocialActionFinished += onSocialActionFinished;

		// The flag is set only in OnSoomlaInitialized, so a Start that runs after that callback
		// skips initialisation.
		if(!soomlaInitialised){
			Soomla.Highway.SoomlaHighway.Initialize();
			SoomlaStore.Initialize(new SoomlaStoreAssets());
		}
	}

	private void onSocialActionFinished (Provider p, SocialActionType t, string st) {
		try{
			// Any exception from analytics is swallowed so the handler returns normally.
			if(GoogleAnalyticsV3.getInstance()!=null){
				GoogleAnalyticsV3.getInstance().LogEvent("Social action",t.ToString(),string.Empty,1);
			}
		}
		catch{
		}
	}
	
	private void OnSoomlaInitialized () {
		soomlaInitialised = true;
		UpdateMainMenuStates ();
		// Ads are requested only when the no-ads item has a zero balance.
		if(StoreInventory.GetItemBalance(SoomlaStoreAssets.NO_ADS_LTVG.ItemId)==0){
			AdMobObject.instance.RequestInterstitial();
			ChartboostObject.instance.CashInterstitial();
		}
		// The profile starts only while the galaxy 2 item is unowned.
		if( StoreInventory.GetItemBalance(SoomlaStoreAssets.GALAXY2_LTVG.ItemId)==0)
			SoomlaProfile.Initialize ();
	}
	
	private void OnLoginFailed (Provider p, string st, string st2) {
		HideSoomlaLoadingWindow();
		GameOnLevel.VDebug("Login failed. Provider:"+p);
		// Menu lookups are guarded because no VulcanoMenu may be present.
		if(FindObjectOfType<VulcanoMenu>()!=null){
			FindObjectOfType<VulcanoMenu>().ShowErrorWindow();
		}
		Debug.Log("Login failed. Provider:"+p+";"+st);
	}
	
	private void OnSocialActionFailed (Provider p, SocialActionType action, string st, string st2) {
		HideSoomlaLoadingWindow();
		if(FindObjectOfType<VulcanoMenu>()!=null){
			FindObjectOfType<VulcanoMenu>().ShowErrorWindow();
		}
		Debug.Log("Social action failed. Provider:"+p+";"+st);
	}
	
	private void UpdateMainMenuStates () {
		if(FindObjectOfType<VulcanoMenu>()!=null){
			FindObjectOfType<VulcanoMenu>().CheckMarketPurchases();
		}
	}
	
	private void HideSoomlaLoadingWindow(){
		// Find sees only active objects, so an overlay that is already hidden is left as is.
		if(GameObject.Find("grp_Soomla_Bgr")!=null)
			GameObject.Find("grp_Soomla_Bgr").SetActive(false);
	}

	private static string promoMessage = "Help Volcano to protect his home planet! Don't let them kill the nature! http://www.volcano-game.example/volcano";
	private static string promoMessageTwitter = "Help Volcano to protect his home planet! http://www.volcano-game.example/volcano";
	private static string Caption = "Volcano. Free mobile game for Android and iOS";
	public static void onLoginFinished(UserProfile userProfileJson, string payload) {
		// Posting happens only when the menu asked for it through uploadImage, which is cleared
		// afterwards so one request posts once.
		if(FindObjectOfType<VulcanoMenu>()!=null && FindObjectOfType<VulcanoMenu>().uploadImage){
			if(userProfileJson.Provider==Provider.FACEBOOK){
				SoomlaProfile.UpdateStory(
					userProfileJson.Provider, /* provider */
					promoMessage, /* message */
					Caption, /* name */
					"", /* caption */
					"Description", /* description */
					"http://www.volcano-game.example/volcano?from=facebook", /* link */
					"http://www.volcano-game.example/volcano.jpg",  /* image link */
					"", /* media source */
					SoomlaStoreAssets.g3Reward);
			}
			else{
				Texture2D tex = Resources.Load<Texture2D>("PromoImage");
				// Other providers get the PromoImage resource JPEG-encoded at quality 80.
				byte[] texBytes = tex.EncodeToJPG(80);
				SoomlaProfile.UploadImage(userProfileJson.Provider, 
					Caption+". "+promoMessageTwitter+"?from=twitter", 
				          "PromoImage.png",
				          texBytes,
				          80, 
				          "", 
				          SoomlaStoreAssets.g3Reward);
			}
			FindObjectOfType<VulcanoMenu>().uploadImage = false;
		}
	}
}
