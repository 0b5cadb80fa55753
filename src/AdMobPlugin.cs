using UnityEngine;

public class AdMobPlugin : MonoBehaviour {

	public delegate void ReceivedAd();
	/// <summary>
	/// Occurs when ad receive.
	/// </summary>
	public event ReceivedAd On_ReceivedAd;
	public delegate void FailedToReceiveAd(string message);
	/// <summary>
	/// Occurs when failed to receive ad.
	/// </summary>
	public event FailedToReceiveAd On_FailedToReceiveAd;
	public delegate void ShowingOverlay();
	/// <summary>
	/// Occurs when showing overlay.
	/// </summary>
	public event ShowingOverlay On_ShowingOverlay;
	public delegate void DismissedOverlay();
	/// <summary>
	/// Occurs when dismissed overlay.
	/// </summary>
	public event DismissedOverlay On_DismissedOverlay;
	public delegate void LeavingApplication();
	/// <summary>
	/// Occurs when leaving application.
	/// </summary>
	public event LeavingApplication On_LeavingApplication;
	
	/// <summary>
	/// Ad Size
	/// https://developers.google.com/mobile-ads-sdk/docs/admob/fundamentals
	/// </summary>
	public class AdSize
	{
		/// <summary>
		/// The constructor is private, so only the five static sizes below exist. ToString gives
		/// the string CreateBanner expects, and AdSize.SmartBanner.ToString() equals its default
		/// "SMART_BANNER".
		/// </summary>
		private string adSize;
		/// <summary>
		/// Initializes a new instance of the <see cref="AdMobPlugin.AdSize"/> class.
		/// </summary>
		/// <param name="value">Value.</param>
		AdSize (string value)
		{
			adSize = value;
		}

		/// Banner (320x50, Standard Banner for Phones and Tablets).
		public static AdSize Banner = new AdSize("BANNER");

		/// IAB Medium Rectangle (300x250, IAB Medium Rectangle for Tablets).
		public static AdSize MediumRectangle = new AdSize("IAB_MRECT");

		/// IAB Banner (468x60).
		public static AdSize IABBanner = new AdSize("IAB_BANNER");

		/// IAB Leaderboard (728x90).
		public static AdSize Leaderboard = new AdSize("IAB_LEADERBOARD");

		/// Smart Banner (Screen width x 32|50|90, Smart Banner for both Phones and Tablets).
		public static AdSize SmartBanner = new AdSize ("SMART_BANNER");

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AdMobPlugin.AdSize"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AdMobPlugin.AdSize"/>.</returns>
		public override string ToString ()
		{
			return adSize;
		}
	}
	//Google Admob
	private bool isTestMode = false;
	//banner view id
	private string currentBannerId;

	/// <summary>
	/// Gets the current.
	/// </summary>
	/// <value>The current.</value>
	public static AdMobPlugin current
	{
		// Searches the scene on every access and returns null when no instance is loaded. Cache it
		// where it is read often.
		get{ return FindObjectOfType<AdMobPlugin>(); }
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Runs before the Amazon check, so the object survives scene loads on every store. On
		// Amazon, Awake returns before the duplicate check and callback registration, so no
		// callback target is set.
		DontDestroyOnLoad(this);
		//its amazon store, aint no need admob
		if(SWProjectSettings.androidVersion == AndroidVersion.Amazon) return;

		// The count includes this instance, so more than one means an earlier copy already exists.
		// The new copy removes its whole GameObject and the first stays the callback target.
		if(FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
		}
		else
		{
			// The Java plugin receives this GameObject name as its callback target. It then calls
			// the public single-string methods below (OnReceiveAd, OnFailedToReceiveAd,
			// OnPresentScreen, OnDismissScreen, OnLeaveApplication). Renaming the object or those
			// methods stops events from arriving.
			SetCallbackHandlerName(gameObject.name);
		}
	}
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {}
	/// <summary>
	/// This function is called when the behaviour becomes enabled
	/// or active.
	/// </summary>
	void OnEnable(){}
	/// <summary>
	/// This function is called when the behaviour becomes disabled or inactive.
	/// </summary>
	void OnDisable(){}
	/// <summary>
	/// Shows the interstitial.
	/// </summary>
	/// <param name="interstitialId">Interstitial identifier.</param>
	public void ShowInterstitial(string interstitialId)
	{
		// Only null is rejected, so an empty id is still passed to the Java side.
		if(interstitialId == null)
		{
			Debug.LogError("ADMOB PLUGIN: interstitial id is null!");
		}
		else
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
			// Each call asks the Java plugin to create an interstitial for this id. Java method
			// names are matched by exact string, and this one starts with a capital letter unlike
			// the others.
			admobPlugin.CallStatic("CreateInterstitialAd", activity, interstitialId);
			SWDebug.Log("Show Interstitial:" + interstitialId);
		}
	}
	/// <summary>Called from AdMobPlugin Class latetime after AdLoader.build_object.
	/// The function is called by a Broadcast Receiver in Android when an ad for SmartAdBuilder has been successfully loaded.</summary>
	/// <param name="unusedMessage">Unused message.</param>
	public void OnReceiveAd(string unusedMessage)
	{
		SWDebug.Log("AdMobPlugIn:On Received Ad:" + unusedMessage);
		// Handlers are optional. With none attached, the callback only logs.
		if(On_ReceivedAd != null)
		{
			On_ReceivedAd();
		}
	}

	/// <summary>Called from AdMobPlugin Class latetime after AdLoader.build_object.
	/// The function is called by a Broadcast Receiver in Android when an ad for SmartAdBuilder has failed to load.</summary>
	/// <param name="message">code and message about the load failure.</param>
	public void OnFailedToReceiveAd(string message)
	{
		// Subscribers run before the log line.
		if(On_FailedToReceiveAd != null)
		{
			On_FailedToReceiveAd(message);
		}
		SWDebug.Log("OnFailedToReceiveAd:" + message);
	}

	/// <summary>Called from AdMobPlugin Class latetime after AdLoader.build_object.
	/// The function is called by a Broadcast Receiver in Android when an Ad 
	/// has created overlaying content on the screen and the user has received the from overlay.
	/// Usually after an ad is released, a workaround is to pause time via UnityEngine.Time.timeScale:
	/// example: Time.timeScale = 0.0f;</summary>
	/// <param name="unusedMessage">Unused message.</param>
	public void OnPresentScreen(string unusedMessage)
	{
		SWDebug.Log("OnPresentScreen:" + unusedMessage);
		if(On_ShowingOverlay != null)
		{
			On_ShowingOverlay();
		}
	}

	/// <summary>Called from AdMobPlugin Class latetime after AdLoader.build_object.
	/// The function is called by  Broadcast Receiver in Android when an Ad 
	/// has created overlaying content on the screen and the user has closed/hide the overlay.
	/// Usually after an ad is released, resuming time can be implemented like so e.g.:
	/// eample: Time.timeScale = 1.0f;</summary>
	/// <param name="unusedMessage">Unused message.</param>
	public void OnDismissScreen(string unusedMessage)
	{
		SWDebug.Log("OnDismissScreen:" + unusedMessage);
		if(On_DismissedOverlay != null)
		{
			On_DismissedOverlay();
		}
	}

	/// <summary>Called from AdMobPlugin Class latetime after AdLoader.build_object.
	/// The function is called by Broadcast Receiver in Android when an Ad has caused the user to leave the application.
	/// Examples of such are banner ads where the user clicks on the ad, thus leaving the application
	/// with an Intent to open the device’s default browser.</summary>
	/// <param name="unusedMessage">Unused message.</param>
	public void OnLeaveApplication(string unusedMessage)
	{
		SWDebug.Log("OnLeaveApplication:" + unusedMessage);
		if(On_LeavingApplication != null)
		{
			On_LeavingApplication();
		}
	}

	/// <summary>
	/// Hides the banner.
	/// </summary>
	public void HideBanner()
	{
		AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
		admobPlugin.CallStatic("hideBannerView");
	}
	/// <summary>Create a banner view. Be sure to destroy the banner view when coming back from another activity or scene.</summary>
	public void CreateBanner(string bannerId, bool createAndShow = true, string adSize = "SMART_BANNER")
	{
		if(bannerId == null)
		{
			Debug.LogError("ADMOB PLUGIN: banner id is null!");
		}
		else
		{
			SWDebug.Log("Show Banner:" + bannerId);
			//only show the existing banner, if already active
			if(currentBannerId == null || currentBannerId != bannerId)
			{
				// Only a different id creates a new view, and repeating the current id just
				// re-shows it. HideBanner leaves currentBannerId set, so after a hide,
				// CreateBanner with the same id shows the hidden view again.
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
				// The fourth argument is a bool here but the gravity int in
				// CreateBannerAtPosition, so the two calls reach different Java signatures.
				admobPlugin.CallStatic("createBannerView", activity, bannerId, adSize, true, createAndShow);
				currentBannerId = bannerId;
			}
			else
			{
				AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
				admobPlugin.CallStatic("showBannerView");
			}
		}
	}

	public void CreateBannerAtPosition(string bannerId, bool createAndShow = true, string adSize = "SMART_BANNER", AdMobGravity gravity = AdMobGravity.TOP)
	{
		if(bannerId == null)
		{
			Debug.LogError("ADMOB PLUGIN: banner id is null!");
		}
		else
		{
			SWDebug.Log("Show Banner:" + bannerId);
			//only show the existing banner, if already active
			if(currentBannerId == null || currentBannerId != bannerId)
			{
				AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
				// Gravity is sent as its enum integer value.
				admobPlugin.CallStatic("createBannerView", activity, bannerId, adSize, (int)gravity, createAndShow);
				currentBannerId = bannerId;
			}
			else
			{
				AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
				admobPlugin.CallStatic("showBannerView");
			}
		}
	}
	
	
	
	/// <summary>Shows the banner view.</summary>
	public void ShowBannerView()
	{
		AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
		admobPlugin.CallStatic("showBannerView");
	}
	//request ad
	public void RequestBannerAd(bool isTesting=false) 
	{
		AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
		admobPlugin.CallStatic ("requestBannerAd", isTesting);
	}
	
	/// <summary>
	/// Passes an extras string alongside the test flag, so the two-argument requestBannerAd on the
	/// Java side is used.
	/// </summary>
	public void RequestBannerAd(bool isTesting, string extras) 
	{
		AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
		admobPlugin.CallStatic ("requestBannerAd", isTesting, extras);
	}
	
	//set callback handler
	private void SetCallbackHandlerName(string callbackHandlerName)
	{
		Debug.Log("SetCallbackHandler:" + callbackHandlerName);
		AndroidJavaClass admobPlugin = new AndroidJavaClass("com.google.unity.AdMobPlugin");
		admobPlugin.CallStatic ("setCallbackHandlerName", callbackHandlerName);
	}
	
}
