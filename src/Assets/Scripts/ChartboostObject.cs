/*
 * Wraps the Chartboost SDK for interstitial ads through a lazily created singleton. Start
 * subscribes a handler to each SDK event listed there, and OnDestroy removes the same set. When an
 * interstitial is shown, shouldDisplayInterstitial hides a canvas and didDisplayInterstitial
 * pauses the AudioListener; didDismissInterstitial restores both. A failed interstitial load
 * schedules a new cache request after 20 seconds. Most other handlers only log.
 */
using UnityEngine;
using ChartboostSDK;

public class ChartboostObject : MonoBehaviour {

	static ChartboostObject _instance;
	/// <summary>
	/// Returns an existing scene instance if one exists. Otherwise it builds a "Chartboost"
	/// GameObject carrying both this component and the SDK component and keeps it across scene
	/// loads.
	/// </summary>
	public static ChartboostObject instance{
		get{
			if(_instance==null){
				_instance = FindObjectOfType<ChartboostObject>();
				// A found instance is returned as is, without adding a Chartboost component to it.
				if(_instance!=null) return _instance;
				GameObject go = new GameObject();
				go.name = "Chartboost";
				_instance = go.AddComponent<ChartboostObject>();
				go.AddComponent<Chartboost>();
				// Passing a component to DontDestroyOnLoad preserves its whole GameObject.
				DontDestroyOnLoad(_instance);
				return _instance;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// When failedToLoadAd is raised, stores the time; once Time.time is more than 40 seconds past
	/// it, requests one cache and resets failedTime to -1. Time.time is scaled, so this wait stops
	/// while timeScale is 0.
	/// </summary>
	void Update(){
		if(failedToLoadAd){
			failedToLoadAd = false;
			failedTime = Time.time;
		}else if(failedTime!=-1 && Time.time-failedTime>40){
			CashInterstitial();
			failedTime = -1;
		}
	}
	
	private Rect hackButtonRect;
	
	private bool failedToLoadAd = false;
	/// <summary>
	/// -1 means no retry is pending.
	/// </summary>
	private float failedTime = -1;
	
	void Start(){
		// Listen to all impression-related events
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += didDismissInterstitial;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
		Chartboost.didDismissMoreApps += didDismissMoreApps;
		Chartboost.didCloseMoreApps += didCloseMoreApps;
		Chartboost.didClickMoreApps += didClickMoreApps;
		Chartboost.didCacheMoreApps += didCacheMoreApps;
		Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
		Chartboost.didDisplayMoreApps += didDisplayMoreApps;
		Chartboost.didFailToRecordClick += didFailToRecordClick;
		Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
		Chartboost.didCacheInPlay += didCacheInPlay;
		Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
		Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
		Chartboost.willDisplayVideo += willDisplayVideo;

		// Set other params
		Chartboost.setShouldPauseClickForConfirmation(false);
		// Asks the SDK to cache ads automatically.
		Chartboost.setAutoCacheAds(true);
	}

	void OnDestroy() {
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial -= didDismissInterstitial;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCacheInterstitial -= didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
		Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
		Chartboost.didDismissMoreApps -= didDismissMoreApps;
		Chartboost.didCloseMoreApps -= didCloseMoreApps;
		Chartboost.didClickMoreApps -= didClickMoreApps;
		Chartboost.didCacheMoreApps -= didCacheMoreApps;
		Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
		Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
		Chartboost.didFailToRecordClick -= didFailToRecordClick;
		Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
		Chartboost.didCacheInPlay -= didCacheInPlay;
		Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
		Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
		Chartboost.willDisplayVideo -= willDisplayVideo;
	}
	
	/// <summary>
	/// Invoked by name from didFailToLoadInterstitial, so renaming it breaks that delayed retry.
	/// </summary>
	public void CashInterstitial(){
		Chartboost.cacheInterstitial(CBLocation.Default);
	}
	
	/// <summary>
	/// True when an interstitial is cached at the default location; check it before
	/// ShowInterstitial.
	/// </summary>
	public bool isReady(){
		return Chartboost.hasInterstitial(CBLocation.Default);
	}
	
	public void ShowInterstitial(){
		Chartboost.showInterstitial(CBLocation.Default);
	}
	
	/// <summary>
	/// The canvas hidden during an interstitial, kept so the dismiss handler can show it again.
	/// </summary>
	Canvas c;
	
	/// <summary>
	/// Retries caching after 20 seconds of scaled time via Invoke.
	/// </summary>
	void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
		Debug.Log(string.Format("ChartBoost: didFailToLoadInterstitial: {0} at location {1}", error, location));
		Invoke ("CashInterstitial", 20);
	}
	
	/// <summary>
	/// Undoes shouldDisplayInterstitial and didDisplayInterstitial. Sources under AudioMgr set
	/// ignoreListenerPause, so they were never paused.
	/// </summary>
	void didDismissInterstitial(CBLocation location) {
		if(c!=null)
			c.gameObject.SetActive(true);
		AudioListener.pause = false;
		Debug.Log("ChartBoost: didDismissInterstitial: " + location);
	}
	
	void didCloseInterstitial(CBLocation location) {
		Debug.Log("ChartBoost: didCloseInterstitial: " + location);
	}
	
	void didClickInterstitial(CBLocation location) {
		Debug.Log("ChartBoost: didClickInterstitial: " + location);
	}
	
	void didCacheInterstitial(CBLocation location) {
		Debug.Log("ChartBoost: didCacheInterstitial: " + location);
	}
	
	/// <summary>
	/// Only one active Canvas is found and hidden. Once it is destroyed, Unity's null check turns
	/// true and a new lookup runs. Returning true lets the SDK show the ad.
	/// </summary>
	bool shouldDisplayInterstitial(CBLocation location) {
		if(c==null)
			c = FindObjectOfType<Canvas>();
		if(c!=null)
			c.gameObject.SetActive(false);
		Debug.Log("ChartBoost: shouldDisplayInterstitial: " + location);
		return true;
	}
	
	/// <summary>
	/// Pauses every source that doesn't ignore listener pause while the ad is on screen.
	/// </summary>
	void didDisplayInterstitial(CBLocation location) {
		Debug.Log("ChartBoost: didDisplayInterstitial: " + location);
		AudioListener.pause = true;
	}
	
	/// <summary>
	/// The More Apps handlers only log; shouldDisplayMoreApps always allows display.
	/// </summary>
	void didFailToLoadMoreApps(CBLocation location, CBImpressionError error) {
		Debug.Log(string.Format("ChartBoost: didFailToLoadMoreApps: {0} at location: {1}", error, location));
	}
	
	void didDismissMoreApps(CBLocation location) {
		Debug.Log(string.Format("ChartBoost: didDismissMoreApps at location: {0}", location));
	}
	
	void didCloseMoreApps(CBLocation location) {
		Debug.Log(string.Format("ChartBoost: didCloseMoreApps at location: {0}", location));
	}
	
	void didClickMoreApps(CBLocation location) {
		Debug.Log(string.Format("ChartBoost: didClickMoreApps at location: {0}", location));
	}
	
	void didCacheMoreApps(CBLocation location) {
		Debug.Log(string.Format("ChartBoost: didCacheMoreApps at location: {0}", location));
	}
	
	bool shouldDisplayMoreApps(CBLocation location) {
		Debug.Log(string.Format("ChartBoost: shouldDisplayMoreApps at location: {0}", location));
		return true;
	}
	
	void didDisplayMoreApps(CBLocation location) {
		Debug.Log("ChartBoost: didDisplayMoreApps: " + location);
	}
	
	/// <summary>
	/// Logged without the "ChartBoost:" prefix the other handlers use.
	/// </summary>
	void didFailToRecordClick(CBLocation location, CBClickError error) {
		Debug.Log(string.Format("didFailToRecordClick: {0} at location: {1}", error, location));
	}
	
	/// <summary>
	/// The rewarded-video handlers only log; shouldDisplayRewardedVideo always allows display.
	/// </summary>
	void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
		Debug.Log(string.Format("ChartBoost: didFailToLoadRewardedVideo: {0} at location {1}", error, location));
	}
	
	void didDismissRewardedVideo(CBLocation location) {
		Debug.Log("ChartBoost: didDismissRewardedVideo: " + location);
	}
	
	void didCloseRewardedVideo(CBLocation location) {
		Debug.Log("ChartBoost: didCloseRewardedVideo: " + location);
	}
	
	void didClickRewardedVideo(CBLocation location) {
		Debug.Log("ChartBoost: didClickRewardedVideo: " + location);
	}
	
	void didCacheRewardedVideo(CBLocation location) {
		Debug.Log("ChartBoost: didCacheRewardedVideo: " + location);
	}
	
	bool shouldDisplayRewardedVideo(CBLocation location) {
		Debug.Log("ChartBoost: shouldDisplayRewardedVideo: " + location);
		return true;
	}
	
	/// <summary>
	/// The reward amount is only logged; nothing is granted here.
	/// </summary>
	void didCompleteRewardedVideo(CBLocation location, int reward) {
		Debug.Log(string.Format("ChartBoost: didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
	}
	
	void didDisplayRewardedVideo(CBLocation location) {
		Debug.Log("ChartBoost: didDisplayRewardedVideo: " + location);
	}
	
	/// <summary>
	/// In-play cache and load events are logged only.
	/// </summary>
	void didCacheInPlay(CBLocation location) {
		Debug.Log("ChartBoost: didCacheInPlay called: " + location);
	}
	
	void didFailToLoadInPlay(CBLocation location, CBImpressionError error) {
		Debug.Log(string.Format("ChartBoost: didFailToLoadInPlay: {0} at location: {1}", error, location));
	}
	
	/// <summary>
	/// Logs only; confirmation pausing is turned off in Start.
	/// </summary>
	void didPauseClickForConfirmation() {
		Debug.Log("ChartBoost: didPauseClickForConfirmation called");
	}
	
	/// <summary>
	/// Logs only; audio pausing is tied to the interstitial display handler instead.
	/// </summary>
	void willDisplayVideo(CBLocation location) {
		Debug.Log("ChartBoost: willDisplayVideo: " + location);
	}
}
