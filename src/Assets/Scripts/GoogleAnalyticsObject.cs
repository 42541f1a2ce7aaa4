using UnityEngine;

public class GoogleAnalyticsObject : MonoBehaviour  {
	public GoogleAnalyticsV3 analytics;

	// Use this for initialization
	void Awake () {
		analytics.bundleVersion = CurrentBundle.version;
		//Set the values before instantiating the object with the values set
		
		GameObject gao = Instantiate(analytics.gameObject);
		gao.name = analytics.name;
		
		DontDestroyOnLoad(gao);
		
		gao.GetComponent<GoogleAnalyticsV3> ().bundleVersion = CurrentBundle.version;
		GoogleAnalyticsV3.instance = gao.GetComponent<GoogleAnalyticsV3>();
	}
}
