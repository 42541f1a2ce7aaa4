/*
 * Runs the level-select menu: on Start, each galaxy's buttons get their level number, lock state,
 * stars and score from PlayerPrefs, and galaxies after the first stay locked unless their store
 * item has a balance. Picking an unlocked level stores it in GameOnLevel.curLevel before
 * GameOnLevel loads; buying and sharing show the wait window and pass on to the store or profile.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using Soomla.Profile;

public class VulcanoMenu : MonoBehaviour {
	public Transform[] galaxies;
	public GameObject soomlaLoadingWindow;
	public GameObject errorWindow;
	[HideInInspector]
	public bool uploadImage;

	void Start () {
		CheckMarketPurchases();
	}

	//levels are gNN: galaxy digit and level number; galaxies 2 and 3 open only when bought
	public void CheckMarketPurchases(){
		for(int g=0;g<galaxies.Length;g++){
			bool bought = g==0 || StoreInventory.GetItemBalance((g==1?SoomlaStoreAssets.GALAXY2_LTVG:SoomlaStoreAssets.GALAXY3_LTVG).ItemId)>0;
			for(int i=0;i<galaxies[g].childCount;i++){
				// Example: g = 1, i = 2 gives 203.
				int index = (g+1)*100+i+1;
				// The first level of a bought galaxy is always open; the others open only when
				// their prefs key holds "false".
				bool locked = !bought || (i>0 && PlayerPrefs.GetString("level_"+index+"_locked","true")!="false");
				LevelSelectButton button = galaxies[g].GetChild(i).GetComponent<LevelSelectButton>();
				button.name = button.name.Split('_')[0];//SetLevel appends the level number
				button.SetLevel(new LevelScores(index, locked, PlayerPrefs.GetInt("level_"+index+"_stars",0), PlayerPrefs.GetInt("level_"+index+"_scores",0)));
			}
		}
	}

	public void OnLevelSelect(LevelScores level){
		if(level.locked) return;
		GameOnLevel.curLevel = level;
		ShowLoadingScreen();
		Application.LoadLevel("GameOnLevel");
	}

	//over the current scene, until the next one replaces it
	public static void ShowLoadingScreen(){
		Text loading = new GameObject("LoadingScreen", typeof(RectTransform), typeof(Canvas), typeof(Text)).GetComponent<Text>();
		loading.text = "Loading...";
		loading.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
	}

	public void ShowErrorWindow(){
		errorWindow.SetActive(true);
	}

	public void BuyItem(string itemId){
		soomlaLoadingWindow.SetActive(true);
		StoreInventory.BuyItem(itemId);
	}

	public void ShareForGalaxy3(bool twitter){
		uploadImage = true;
		soomlaLoadingWindow.SetActive(true);
		SoomlaProfile.Login(twitter?Provider.TWITTER:Provider.FACEBOOK);
	}
}
