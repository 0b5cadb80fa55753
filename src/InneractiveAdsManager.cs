/*
 * Keeps one persistent object that drives an Android ad plugin through JNI. Start looks up the
 * current Unity activity, requests an ad and stores the plugin instance, and the public methods
 * then set the ad type and display or close the ad on that instance.
 */
using UnityEngine;

public class InneractiveAdsManager : MonoBehaviour {

	public AndroidJavaClass jc;
	public AndroidJavaClass ia;
	public AndroidJavaObject currentActivity;
	public AndroidJavaObject iaInstance;

	void Awake ()
	{
		DontDestroyOnLoad(this);
		// The count includes this object, so any copy beyond the first destroys itself.
		if (FindObjectsOfType(GetType()).Length > 1) {
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () {
		AndroidJNI.AttachCurrentThread();
		jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
		ia = new AndroidJavaClass("com.inneractive.InneractiveAdPlugin");
		ia.CallStatic("requestInneractiveAd", currentActivity, "YOUR_INNERACTIVE_APP_ID");
		iaInstance = ia.CallStatic<AndroidJavaObject>("getInneractiveAdInstance");
	}

	public void ShowBannerAd()
	{
		iaInstance.Call("setAdType", 0);
		iaInstance.Call("setPosition", 0, 0);
		iaInstance.Call("setRefreshInterval", 60);
		iaInstance.Call("displayAd");
	}

	public void ShowInterstitial()
	{
		iaInstance.Call("setAdType", 2);
		iaInstance.Call("displayAd");
	}

	public void CloseBanner()
	{
		Debug.Log ("Close Banner");
		iaInstance.Call("killAd");
	}

	// Update is called once per frame
	void Update () {
	}
}
