// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: an interstitial request is logged; no ad is loaded.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) => Debug.Log("AdMob: interstitial requested for " + adUnitId);
	}
}
