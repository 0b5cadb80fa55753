using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class contains all relelvant region for an Game Entry in an More Games application suite
/// </summary>
public class SWGameEntry : MonoBehaviour {

	public string googleBundleIdentifier ="<de.prinoro.somegame>";
	public string amazonBundleIdentifier ="<de.prinoro.somegame>";
	public string appleStoreId ="<123456789>";

	// Use this for initialization
	void Start () { }
	
	// Update is called once per frame
	void Update () { }

	/// <summary>
	/// Opens the store link.
	/// </summary>
	public void OpenStoreLink()
	{
		string url =  "https://play.google.com/store/apps/details?id="+googleBundleIdentifier;
		
		#if UNITY_ANDROID
		if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			url =  "amzn://apps/android?p="+amazonBundleIdentifier;
		#endif

		#if UNITY_ANDROID
		string bundleIdentifier = (SWProjectSettings.androidVersion == AndroidVersion.Amazon) ? amazonBundleIdentifier : googleBundleIdentifier;
		AndroidJavaClass clsUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = clsUnity.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject objIntent = null;
		bool hasException = false; 
		try {
			objIntent =objPackageManager.Call < AndroidJavaObject > ("getLaunchIntentForPackage", bundleIdentifier);
		} catch (System.Exception e) {
			hasException = true;
		}
		// A game that is not installed has no launch intent, so its store page opens instead.
		if (hasException || objIntent == null) {
			TrackLink();
			SWDebug.Log("OPEN URL:"+url);
			Application.OpenURL (url);
		} else {
			objActivity.Call ("startActivity", objIntent);
		}
		#endif

	}

	void TrackLink()
	{
		Dictionary<string,string> dict = new Dictionary<string, string> ();
		dict.Add ("Game", name);
		SWFlurryHelper.LogEvent ("swMoreGames.ButtonTouched", dict);
	}


}
