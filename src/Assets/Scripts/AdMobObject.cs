/*
 * Keeps a single AdMob component: instance returns one found in the scene, or else creates an
 * "AdMob" object that is kept across scene loads. RequestInterstitial builds a new interstitial
 * for adUnitId on each call and asks it to load.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobObject : MonoBehaviour {

	static AdMobObject _instance;
	public static AdMobObject instance{
		get{
			if(_instance==null){
				_instance = FindObjectOfType<AdMobObject>();
				if(_instance!=null) return _instance;
				GameObject go = new GameObject();
				go.name = "AdMob";
				_instance = go.AddComponent<AdMobObject>();
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}
	}

	public string adUnitId = "ca-app-pub-3940256099942544/1033173712";//AdMob's test interstitial
	InterstitialAd interstitial;

	public void RequestInterstitial(){
		interstitial = new InterstitialAd(adUnitId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}
}
