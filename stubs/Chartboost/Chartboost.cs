// Stand-in for the Chartboost SDK (ads): it reaches no ad network, so every interstitial asked for fails to load,
// answered on the next frame as the SDK's callbacks would be. Only the members the game uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { InternetUnavailable }
	public enum CBClickError { Internal }

	public sealed class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() => name;
	}

	public class Chartboost : MonoBehaviour
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadMoreApps, didFailToLoadRewardedVideo, didFailToLoadInPlay;
		public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial, didCacheInterstitial, didDisplayInterstitial,
			didDismissMoreApps, didCloseMoreApps, didClickMoreApps, didCacheMoreApps, didDisplayMoreApps,
			didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo, didCacheRewardedVideo, didDisplayRewardedVideo, didCacheInPlay, willDisplayVideo;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial, shouldDisplayMoreApps, shouldDisplayRewardedVideo;
		public static event Action<CBLocation, CBClickError> didFailToRecordClick;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action didPauseClickForConfirmation;

		internal static bool shouldPauseClickForConfirmation, autoCacheAds;
		static List<CBLocation> requests = new List<CBLocation>();

		static Chartboost() { Host.reset += requests.Clear; }

		public static void setShouldPauseClickForConfirmation(bool shouldPause) => shouldPauseClickForConfirmation = shouldPause;
		public static void setAutoCacheAds(bool autoCache) => autoCacheAds = autoCache;
		/// <summary>
		/// Always false in this stub, unlike the SDK, which reports whether an ad is cached at the
		/// location.
		/// </summary>
		public static bool hasInterstitial(CBLocation location) => false;
		public static void cacheInterstitial(CBLocation location) => requests.Add(location);
		/// <summary>
		/// Only queues a request that Update answers with a failure; the SDK would display an ad.
		/// </summary>
		public static void showInterstitial(CBLocation location) => requests.Add(location);

		void Update()
		{
			foreach (CBLocation location in requests.ToList())
			{
				requests.Remove(location);
				didFailToLoadInterstitial?.Invoke(location, CBImpressionError.InternetUnavailable);
			}
		}
	}
}
