/*
 * Holds project-wide settings on a single ScriptableObject. Every public static property reads and
 * writes a serialized private field on the shared object returned by Instance. Instance loads that
 * object from Resources the first time it is needed, and creates a default one if no asset is
 * found. A few combined properties pick between store-specific fields by testing androidVersion.
 * Most setters call DirtyEditor after writing.
 */
using UnityEngine;

/// <summary>
/// Values live in the private [SerializeField] fields and are stored with the asset. The public
/// static properties only forward to those fields on Instance, so the first read of any property
/// triggers the load in Instance.
/// </summary>
public class SWProjectSettings : ScriptableObject
{
	/* File settings */
	private const string swSettingsAssetName = "FleetBattleSettings";
	private const string swSettingsPath = "Prinoro/BuildTools/Resources";
	private const string swSettingsAssetExtension = ".asset";
	/// <summary>
	/// Cached shared object. It stays null until the first Instance read sets it. Nothing in this
	/// class clears it afterwards, so every property keeps using that same object.
	/// </summary>
	private static SWProjectSettings instance;
	//Debug Log System----------------------------------
	[SerializeField] private bool _showDebugLog;
	/// <summary>
	/// As with the properties below, the getter goes through Instance, so the first call may load
	/// or create the settings object. The setter writes the field first and then calls DirtyEditor.
	/// </summary>
	public static bool showDebugLog
	{
		get { return Instance._showDebugLog; }
		set { Instance._showDebugLog = value; DirtyEditor();  }
	}
	//Use UNet instead of Tnet for uNetWifi and uNetBluetooth
	[SerializeField] private bool _useUNetAndCrossNet;
	public static bool useUNetAndCrossNet
	{
		get { return Instance._useUNetAndCrossNet; }
		set { Instance._useUNetAndCrossNet = value; DirtyEditor();  }
	}
	//ANDROID SHOP VERSION----------------------------------
	[SerializeField] private AndroidVersion _androidVersion;
	/// <summary>
	/// The store-dependent properties below (swmg_dataUrl, flurryApiKey, storeURL, moreGamesURL,
	/// appodealAppKey) test this value. Changing it switches which stored field they read and
	/// write. It does not copy values between those fields.
	/// </summary>
	public static AndroidVersion androidVersion
	{
		get { return Instance._androidVersion; }
		set { Instance._androidVersion = value; DirtyEditor();  }
	}
	//TNET SETTINGS - Sync Player Settings Window -----
	[SerializeField] private string _TNet_serverAddress = string.Empty;
	public static string TNet_serverAddress
	{
		get { return Instance._TNet_serverAddress; }
		set { Instance._TNet_serverAddress = value; DirtyEditor();  }
	}
	/// <summary>
	/// Field initializers supply the values an object gets when Instance has to create it: both
	/// TNet ports start at 5129, LocalLobbyPort at 25001 and Bluetooth_Port at 28000. For a loaded
	/// asset, the serialized values take their place.
	/// </summary>
	[SerializeField] private int _TNet_serverConnectPort = 5129;
	public static int TNet_serverConnectPort
	{
		get { return Instance._TNet_serverConnectPort; }
		set { Instance._TNet_serverConnectPort = value; DirtyEditor();  }
	}
	[SerializeField] private int _TNet_serverLobbyPort = 5129;
	public static int TNet_serverLobbyPort
	{
		get { return Instance._TNet_serverLobbyPort; }
		set { Instance._TNet_serverLobbyPort = value; DirtyEditor();  }
	}
	//WIFI NETWORK GAME PORT SETTINGS - Network Game Settings Window -----
	[SerializeField] private int _Wifi_Port = 25001;
	/// <summary>
	/// The public name differs from its backing field: LocalLobbyPort reads and writes _Wifi_Port.
	/// Unity stores the value under the field name, so renaming the field loses the stored value,
	/// but renaming the property does not.
	/// </summary>
	public static int LocalLobbyPort
	{
		get { return Instance._Wifi_Port; }
		set { Instance._Wifi_Port = value; DirtyEditor();  }
	}
	//Bluetooth NETWORK GAME PORT SETTINGS - Network Game Settings Window -----
	[SerializeField] private int _Bluetooth_Port = 28000;
	public static int Bluetooth_Port
	{
		get { return Instance._Bluetooth_Port; }
		set { Instance._Bluetooth_Port = value; DirtyEditor();  }
	}
	//NETWORK GAME NAME AND PASSWORD - Network Game Settings Window -----
	[SerializeField] private string _network_GameName = "swBattleshipNetworkGame";
	public static string Network_GameName
	{
		get { return Instance._network_GameName; }
		set { Instance._network_GameName = value; DirtyEditor();  }
	}
	/// <summary>
	/// Starts as an empty string, not null, so callers may read it before any value has been set.
	/// </summary>
	[SerializeField] private string _network_password = string.Empty;
	public static string Network_Password
	{
		get { return Instance._network_password; }
		set { Instance._network_password = value; DirtyEditor();  }
	}
	// iOS IAP NETWORK SERVER - I-T-S-P-App-Scripts Window -----
	[SerializeField] private bool _iosIapIsSandbox;
	public static bool iosIapIsSandbox
	{
		get { return Instance._iosIapIsSandbox; }
		set { Instance._iosIapIsSandbox = value; DirtyEditor();  }
	}
	// PATH TO XCODEPROJECT FOLDER - Xcode Post Processor Helper Window -----
	[SerializeField] private string _pathIOSCopyDirectory;
	public static string pathIOSCopyDirectory
	{
		get { return Instance._pathIOSCopyDirectory; }
		set { Instance._pathIOSCopyDirectory = value; DirtyEditor();  }
	}
	// PATH TO Windows Phone (VS2012) FOLDER - Export For WP8 Window -----
	[SerializeField] private string _pathWP8CopyDirectory;
	public static string pathWP8CopyDirectory
	{
		get { return Instance._pathWP8CopyDirectory; }
		set { Instance._pathWP8CopyDirectory = value; DirtyEditor();  }
	}
	// PLAY WITH FRIENDS FAQ URL - swScript Window -----
	[SerializeField] private string _faq_playWithFriends_url;
	public static string FAQ_playWithFriends_url
	{
		get { return Instance._faq_playWithFriends_url; }
		set { Instance._faq_playWithFriends_url = value; DirtyEditor();  }
	}
	// MAIN MENU URL HTML URL - swScript Window -----
	[SerializeField] private string _swmg_dataUrl_apple;
	/// <summary>
	/// Of these five fields, swmg_dataUrl reads and writes only _swmg_dataUrl_google and
	/// _swmg_dataUrl_amazon.
	/// </summary>
	[SerializeField] private string _swmg_dataUrl_google;
	[SerializeField] private string _swmg_dataUrl_amazon;
	[SerializeField] private string _swmg_dataUrl_winphone;
	[SerializeField] private string _swmg_dataUrl_webgl;
	public static string swmg_dataUrl
	{
		// With androidVersion set to GooglePlay, the getter returns _swmg_dataUrl_google. With
		// Amazon, or any other value, it returns _swmg_dataUrl_amazon.
		get { return androidVersion == AndroidVersion.GooglePlay ? Instance._swmg_dataUrl_google : Instance._swmg_dataUrl_amazon; }
		set {
			// The setter uses the same test as the getter. A value written here is therefore read
			// back from the same field, as long as androidVersion is not changed in between.
			if (androidVersion == AndroidVersion.GooglePlay) {
				Instance._swmg_dataUrl_google = value;
			} else {
				Instance._swmg_dataUrl_amazon = value;
			}
			// Called once after either branch, so DirtyEditor runs exactly once for each
			// assignment.
			DirtyEditor();
		}
	}
	// FLURRY ANALYTICS SETTINGS - Flurry Analytics Settings -----
	[SerializeField] private string _flurryPrefix;
	[SerializeField] private string _flurryApiKey_AndroidGooglePlay;
	[SerializeField] private string _flurryApiKey_AndroidAmazon;
	[SerializeField] private string _flurryApiKey_iOS;
	[SerializeField] private string _flurryApiKey_wp8;
	public static string flurryPrefix
	{
		get { return Instance._flurryPrefix; }
		set { Instance._flurryPrefix = value;  DirtyEditor(); }
	}
	public static string flurryApiKey_AndroidGooglePlay
	{
		get { return Instance._flurryApiKey_AndroidGooglePlay; }
		set { Instance._flurryApiKey_AndroidGooglePlay = value; DirtyEditor();  }
	}
	public static string flurryApiKey_AndroidAmazon
	{
		get { return Instance._flurryApiKey_AndroidAmazon; }
		set { Instance._flurryApiKey_AndroidAmazon = value; DirtyEditor();  }
	}
	public static string flurryApiKey_iOS
	{
		get { return Instance._flurryApiKey_iOS; }
		set { Instance._flurryApiKey_iOS = value; DirtyEditor();  }
	}
	public static string flurryApiKey_wp8
	{
		get { return Instance._flurryApiKey_wp8; }
		set { Instance._flurryApiKey_wp8 = value; DirtyEditor();  }
	}
	public static string flurryApiKey
	{
		// Same split as swmg_dataUrl: any value other than GooglePlay yields the Amazon key. This
		// property is read-only.
		get { return androidVersion == AndroidVersion.GooglePlay ? flurryApiKey_AndroidGooglePlay : flurryApiKey_AndroidAmazon; }
	}
	// WP8 ADMOB SETTINGS AND OTHERS - Export For WP8 Window -----
	[SerializeField] private string _wp8ApplicationId;
	public static string wp8ApplicationId
	{
		get { return Instance._wp8ApplicationId; }
		set { Instance._wp8ApplicationId = value; DirtyEditor();  }
	}
	[SerializeField] private string _wp8WindowsPhoneAdsMainBanner;
	public static string wp8WindowsPhoneAdsMainBanner
	{
		get { return Instance._wp8WindowsPhoneAdsMainBanner; }
		set { Instance._wp8WindowsPhoneAdsMainBanner = value; DirtyEditor();  }
	}
	[SerializeField] private string _wp8WindowsPhoneAdsPlaceShipsBanner;
	public static string wp8WindowsPhoneAdsPlaceShipsBanner
	{
		get { return Instance._wp8WindowsPhoneAdsPlaceShipsBanner; }
		set { Instance._wp8WindowsPhoneAdsPlaceShipsBanner = value; DirtyEditor();  }
	}
	[SerializeField] private string _wp8WindowsPhoneAdsResultsBanner;
	public static string wp8WindowsPhoneAdsResultsBanner
	{
		get { return Instance._wp8WindowsPhoneAdsResultsBanner; }
		set { Instance._wp8WindowsPhoneAdsResultsBanner = value; DirtyEditor();  }
	}
	[SerializeField] private string _wp8WindowsPhoneAdsMoreGamesBanner;
	public static string wp8WindowsPhoneAdsMoreGamesBanner
	{
		get { return Instance._wp8WindowsPhoneAdsMoreGamesBanner; }
		set { Instance._wp8WindowsPhoneAdsMoreGamesBanner = value; DirtyEditor();  }
	}
	/// <summary>
	/// Unlike most setters in this class, vServBannerId and vServInterstitialId write their field
	/// without calling DirtyEditor.
	/// </summary>
	[SerializeField] private string _wp8VServ_BannerId;
	public static string vServBannerId 
	{
		get { return Instance._wp8VServ_BannerId; }
		set { Instance._wp8VServ_BannerId = value; }
	}
	[SerializeField] private string _wp8VServ_InterstitialId;
	public static string vServInterstitialId 
	{
		get { return Instance._wp8VServ_InterstitialId;}
		set { Instance._wp8VServ_InterstitialId = value;}
	}
	//STORE URL----------------------------------
	[SerializeField] private string _storeURL_AndroidGooglePlay;
	public static string storeURL_AndroidGooglePlay
	{
		get { return Instance._storeURL_AndroidGooglePlay; }
		set { Instance._storeURL_AndroidGooglePlay = value; DirtyEditor();  }
	}
	[SerializeField] private string _storeURL_AndroidAmazon;
	public static string storeURL_AndroidAmazon
	{
		get { return Instance._storeURL_AndroidAmazon; }
		set { Instance._storeURL_AndroidAmazon = value; DirtyEditor();  }
	}
	[SerializeField] private string _storeURL_iOS;
	public static string storeURL_iOS
	{
		get { return Instance._storeURL_iOS; }
		set { Instance._storeURL_iOS = value; DirtyEditor();  }
	}
	[SerializeField] private string _storeURL_wp8;
	public static string storeURL_wp8
	{
		get { return Instance._storeURL_wp8; }
		set { Instance._storeURL_wp8 = value; DirtyEditor();  }
	}
	/// <summary>
	/// Read-only. It returns the GooglePlay URL only when androidVersion is GooglePlay and the
	/// Amazon URL otherwise. storeURL_iOS and storeURL_wp8 are never chosen by this property.
	/// </summary>
	public static string storeURL 
	{
		get { return androidVersion == AndroidVersion.GooglePlay ? storeURL_AndroidGooglePlay : storeURL_AndroidAmazon;} 
	}
	//SHARE URL----------------------------------
	[SerializeField] private string _shareDownloadURL;
	public static string shareDownloadURL
	{
		get { return Instance._shareDownloadURL; }
		set { Instance._shareDownloadURL = value; DirtyEditor();  }
	}
	//MORE GAMES URL
	[SerializeField] private string _moreGamesURL_Google;
	public static string moreGamesURL_Google
	{
		get { return Instance._moreGamesURL_Google; }
		set { Instance._moreGamesURL_Google = value; DirtyEditor();  }
	}
	[SerializeField] private string _moreGamesURL_Amazon;
	public static string moreGamesURL_Amazon
	{
		get { return Instance._moreGamesURL_Amazon; }
		set { Instance._moreGamesURL_Amazon = value; DirtyEditor();  }
	}
	[SerializeField] private string _moreGamesURL_Apple;
	public static string moreGamesURL_Apple
	{
		get { return Instance._moreGamesURL_Apple; }
		set { Instance._moreGamesURL_Apple = value; DirtyEditor();  }
	}
	[SerializeField] private string _moreGamesURL_WindowPhone;
	public static string moreGamesURL_WindowPhone
	{
		get { return Instance._moreGamesURL_WindowPhone; }
		set { Instance._moreGamesURL_WindowPhone = value; DirtyEditor();  }
	}
	/// <summary>
	/// The test here is the reverse of storeURL's. Only Amazon selects the Amazon URL, and any
	/// other androidVersion falls through to the Google URL. So for a value that is neither
	/// GooglePlay nor Amazon, storeURL gives the Amazon URL but moreGamesURL gives the Google one.
	/// </summary>
	public static string moreGamesURL
	{
		get { return (androidVersion == AndroidVersion.Amazon) ? moreGamesURL_Amazon : moreGamesURL_Google; }
		// The setter assigns through the public per-store properties instead of the fields.
		// DirtyEditor therefore runs once, inside moreGamesURL_Amazon or moreGamesURL_Google.
		set { if (androidVersion == AndroidVersion.Amazon) moreGamesURL_Amazon = value; else moreGamesURL_Google = value; }
	}
	//ANDROID MANIFEST NEEDS UPDATE ----------------------------------
	[SerializeField] private bool _androidManifestNeedsUpdate;
	public static bool androidManifestNeedsUpdate
	{
		get { return Instance._androidManifestNeedsUpdate; }
		set { Instance._androidManifestNeedsUpdate = value; DirtyEditor();  }
	}
	//FACEBOOK PAGE AND TWITTER PAGE ----------------------------------
	[SerializeField] private string _urlFacebook;
	/// <summary>
	/// urlFacebook and urlTwitter write their fields without calling DirtyEditor.
	/// </summary>
	public static string urlFacebook
	{
		get { return Instance._urlFacebook; }
		set { Instance._urlFacebook = value; }
	}
	[SerializeField] private string _urlTwitter;
	public static string urlTwitter
	{
		get { return Instance._urlTwitter; }
		set { Instance._urlTwitter = value; }
	}
	//ANDROID ADMOB SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _admob_AndroidBannerId = string.Empty;
	public static string admob_AndroidBannerId
	{
		get { return Instance._admob_AndroidBannerId; }
		set { Instance._admob_AndroidBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_AndroidInterstitialId = string.Empty;
	public static string admob_AndroidInterstitialId
	{
		get { return Instance._admob_AndroidInterstitialId; }
		set { Instance._admob_AndroidInterstitialId = value; DirtyEditor();  }
	}
	//IOS ADMOB SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _admob_iOSBannerId = string.Empty;
	public static string admob_iOSBannerId
	{
		get { return Instance._admob_iOSBannerId; }
		set { Instance._admob_iOSBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_iOSInterstitialId = string.Empty;
	public static string admob_iOSInterstitialId
	{
		get { return Instance._admob_iOSInterstitialId; }
		set { Instance._admob_iOSInterstitialId = value; DirtyEditor();  }
	}
	//WP8 ADMOB SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _admob_wp8BannerId = string.Empty;
	public static string admob_wp8BannerId
	{
		get { return Instance._admob_wp8BannerId; }
		set { Instance._admob_wp8BannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_wp8InterstitialId = string.Empty;
	public static string admob_wp8InterstitialId
	{
		get { return Instance._admob_wp8InterstitialId; }
		set { Instance._admob_wp8InterstitialId = value; DirtyEditor();  }
	}
	[SerializeField] private bool _admob_wp8TestMode;
	public static bool admob_wp8TestMode
	{
		get { return Instance._admob_wp8TestMode; }
		set { Instance._admob_wp8TestMode = value; DirtyEditor();  }
	}
	//MORE GAMES ADMOB SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _admob_iOSMoreGamesBannerId = string.Empty;
	public static string admob_iOSMoreGamesBannerId
	{
		get { return Instance._admob_iOSMoreGamesBannerId; }
		set { Instance._admob_iOSMoreGamesBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_AndroidMoreGamesBannerId = string.Empty;
	public static string admob_AndroidMoreGamesBannerId
	{
		get { return Instance._admob_AndroidMoreGamesBannerId; }
		set { Instance._admob_AndroidMoreGamesBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_wp8MoreGamesBannerId = string.Empty;
	public static string admob_wp8MoreGamesBannerId
	{
		get { return Instance._admob_wp8MoreGamesBannerId; }
		set { Instance._admob_wp8MoreGamesBannerId = value; DirtyEditor();  }
	}
	/// <summary>
	/// Always maps to the Android field, whatever androidVersion holds. The iOS and wp8 more-games
	/// ids are not selected by this property. Its setter calls DirtyEditor only through the
	/// admob_AndroidMoreGamesBannerId setter.
	/// </summary>
	public static string admobMoreGamesBannerId 
	{
		get { return admob_AndroidMoreGamesBannerId; }
		set { admob_AndroidMoreGamesBannerId = value;}
	}
	
	//ADMOB SETTINGS AND OTHERS ----------------------------------
	public static string admobBannerId 
	{
		// Same forwarding pattern: the combined AdMob banner id is the Android banner id under
		// another name, for every androidVersion.
		get { return admob_AndroidBannerId; }
		set { admob_AndroidBannerId = value;}
	}
	/// <summary>
	/// The combined interstitial id likewise forwards to the Android field, and DirtyEditor runs
	/// inside that field's setter.
	/// </summary>
	public static string admobInterstitialId 
	{
		get { return admob_AndroidInterstitialId;}
		set { admob_AndroidInterstitialId = value;}
	}
	//FLEET SETUP ADMOB SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _admob_iOSSetShipsBannerId = string.Empty;
	public static string admob_iOSSetShipsBannerId
	{
		get { return Instance._admob_iOSSetShipsBannerId; }
		set { Instance._admob_iOSSetShipsBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_AndroidSetShipsBannerId = string.Empty;
	public static string admob_AndroidSetShipsBannerId
	{
		get { return Instance._admob_AndroidSetShipsBannerId; }
		set { Instance._admob_AndroidSetShipsBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_wp8SetShipsBannerId = string.Empty;
	public static string admob_wp8SetShipsBannerId
	{
		get { return Instance._admob_wp8SetShipsBannerId; }
		set { Instance._admob_wp8SetShipsBannerId = value; DirtyEditor();  }
	}
	/// <summary>
	/// Forwards to the Android set-ships id. admob_iOSSetShipsBannerId and
	/// admob_wp8SetShipsBannerId are reached only by their own properties.
	/// </summary>
	public static string admobSetShipsBannerId 
	{
		get { return admob_AndroidSetShipsBannerId; }
		set { admob_AndroidSetShipsBannerId = value;}
	}
	//Promotion Screen SCREEN ADMOB SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _admob_iOSPromotionScreenBannerId = string.Empty;
	public static string admob_iOSPromotionScreenBannerId
	{
		get { return Instance._admob_iOSPromotionScreenBannerId; }
		set { Instance._admob_iOSPromotionScreenBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_AndroidPromotionScreenBannerId = string.Empty;
	public static string admob_AndroidPromotionScreenBannerId
	{
		get { return Instance._admob_AndroidPromotionScreenBannerId; }
		set { Instance._admob_AndroidPromotionScreenBannerId = value; DirtyEditor();  }
	}
	[SerializeField] private string _admob_wp8PromotionScreenBannerId = string.Empty;
	public static string admob_wp8PromotionScreenBannerId
	{
		get { return Instance._admob_wp8PromotionScreenBannerId; }
		set { Instance._admob_wp8PromotionScreenBannerId = value; DirtyEditor();  }
	}
	/// <summary>
	/// Forwards to the Android promotion-screen id in the same way as the other combined AdMob
	/// properties.
	/// </summary>
	public static string admobPromotionScreenBannerId 
	{
		get { return admob_AndroidPromotionScreenBannerId; }
		set { admob_AndroidPromotionScreenBannerId = value;}
	}
	//GAME PLAY SERVICE PREFIX ----------------------------------
	[SerializeField] private string _gps_ApplicationId = string.Empty;
	public static string gps_ApplicationId
	{
		get { return Instance._gps_ApplicationId; }
		set { Instance._gps_ApplicationId = value; DirtyEditor();  }
	}
	//APPODEAL APPKEYS Settings----------------------------------
	[SerializeField] private bool _appodealTestModeEnabled = false;
	public static bool appodealTestModeEnabled
	{
		get { return Instance._appodealTestModeEnabled; }
		set { Instance._appodealTestModeEnabled = value; DirtyEditor();  }
	}
	[SerializeField] private string _appodeal_appKey = string.Empty;
	[SerializeField] private string _appodeal_appKeyAmazon = string.Empty;
	[SerializeField] private string _appodeal_appKeyIOS = string.Empty;
	/// <summary>
	/// Store-dependent key. The field _appodeal_appKeyIOS is never read or written by this
	/// property.
	/// </summary>
	public static string appodealAppKey
	{
		// Amazon selects _appodeal_appKeyAmazon. Every other androidVersion, GooglePlay included,
		// uses _appodeal_appKey.
		get { return androidVersion == AndroidVersion.Amazon ? Instance._appodeal_appKeyAmazon : Instance._appodeal_appKey; }
		// Same test as the getter. DirtyEditor follows the if/else and runs once whichever branch
		// was taken.
		set { if(androidVersion == AndroidVersion.Amazon) Instance._appodeal_appKeyAmazon = value; else Instance._appodeal_appKey = value; DirtyEditor();  }
	} 
	//AMAZON ADS SETTINGS AND OTHERS ----------------------------------
	[SerializeField] private string _amazonAds_AppKey = string.Empty;
	public static string amazonAds_AppKey
	{
		get { return Instance._amazonAds_AppKey; }
		set { Instance._amazonAds_AppKey = value; DirtyEditor();  }
	}
	[SerializeField] private bool _amazonAds_TestEnabled = false;
	public static bool amazonAds_TestEnabled
	{
		get { return Instance._amazonAds_TestEnabled; }
		set { Instance._amazonAds_TestEnabled = value; DirtyEditor();  }
	}
	
	// static instance of the project settings
	public static SWProjectSettings Instance
	{
		// Lazily resolves the shared object: first from the cache, then from Resources, and
		// finally by creating a new one. Only the first call does the work; later calls return the
		// cached reference.
		get
		{
			// ReferenceEquals compares the C# reference directly and skips UnityEngine.Object's
			// overloaded ==. The cache is therefore reused as long as the field holds any
			// reference at all.
			if (object.ReferenceEquals(instance, null))
			{
				// Resources.Load searches every Resources folder for an asset named by
				// swSettingsAssetName. The as cast gives null if nothing is found or the asset is
				// of another type.
				instance = Resources.Load(swSettingsAssetName) as SWProjectSettings;
				if (object.ReferenceEquals(instance, null))
				{
					// Fallback: a new in-memory object that holds the field-initializer defaults.
					// It is cached, so the Resources lookup is not tried again, and later setter
					// writes go to this object.
					instance = ScriptableObject.CreateInstance<SWProjectSettings>();
				}
			}
			// Never null at this point, because one of the branches above has always assigned the
			// field.
			return instance;
		}
	}
	
	// called when setting modified
	private static void DirtyEditor()
	{
	}

}
