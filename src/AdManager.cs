using UnityEngine;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

/// <summary>
/// Persistent ad and analytics manager. The Appodeal listener callbacks below only log.
/// </summary>
public class AdManager : MonoBehaviour, IBannerAdListener, IInterstitialAdListener, INonSkippableVideoAdListener, ISkippableVideoAdListener
{
    bool flurryInitialized;

    bool appodealInitialized;

    private static AdManager _manager = null;

    /// <summary>
    /// Finds the scene instance on first use and caches it. Returns null when there is none.
    /// </summary>
    public static AdManager Current
    {
        get
        {
            if (_manager == null)
            {
                _manager = FindObjectOfType(typeof(AdManager)) as AdManager;
            }
            return _manager;
        }
    }

    void Awake()
    {
        // Any second copy destroys itself. Destroy is deferred, so the rest of Awake still runs on
        // that copy.
        DontDestroyOnLoad(this);

        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Object.Destroy(gameObject);
        }

        ReignServices reign = GetComponentInChildren<ReignServices>();
        if (reign != null)
        {
            Destroy(reign.gameObject);
        }

        // Amazon builds drop the AdMob component.
        if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
        {
            AdMobPlugin adMob = GetComponent<AdMobPlugin>();
            if (adMob != null)
            {
                Destroy(adMob);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // The flag stops a second initialisation of Appodeal and Flurry.
        if (!flurryInitialized)
        {
            SWDebug.Log("Init AdManager");
            // With ads removed, Appodeal is set up for the top banner only, and no callbacks are
            // registered. appodealInitialized stays false, so HideBanner does nothing.
            if (!SWGM.shared.HasAddsRemoved)
            {
                Appodeal.initialize(SWProjectSettings.appodealAppKey, Appodeal.INTERSTITIAL | Appodeal.BANNER_TOP);
                if (SWProjectSettings.appodealTestModeEnabled)
                {
                    Appodeal.setTesting(true);
                }
                else
                {
                    Appodeal.setLogging(false);
                }

                // Callbacks
                Appodeal.setBannerCallbacks(this);
                Appodeal.setInterstitialCallbacks(this);
                Appodeal.setNonSkippableVideoCallbacks(this);
                Appodeal.setSkippableVideoCallbacks(this);
                appodealInitialized = true;

                SWDebug.Log("Appodeal initialized!");
            }
            else
            {
                Appodeal.initialize(SWProjectSettings.appodealAppKey, Appodeal.BANNER_TOP);
            }

            SWFlurryHelper.init();
            SWFlurryHelper.start();
            flurryInitialized = true;
        }
    }

    [System.Obsolete("Obso!")]
    IEnumerator fastFix_delayedflurryInit()
    {
        yield return new WaitForSeconds(1.0f);
        SWFlurryHelper.start();
        flurryInitialized = true;
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Flurry is ended only if Start began a session.
    /// </summary>
    void OnDestroy()
    {
        if (flurryInitialized)
        {
            SWFlurryHelper.end();
        }
    }

    void OnEnable()
    {
    }
    void OnDisable()
    {
    }


    /// <summary>
    /// Does nothing when ads are removed.
    /// </summary>
    public void ShowInterstitial()
    {
        if (SWGM.shared.HasAddsRemoved)
        {
            return;
        }

        // The first call after a first start clears the flag and shows nothing. Later calls show
        // ads.
        if (SWGM.shared.IsFirstStart)
        {
            SWGM.shared.IsFirstStart = false;
            return;
        }

        // When IsShowSharePopUp returns true, no interstitial is shown and the banner is hidden.
        // The lambda passed to it is what calls ShowBanner again.
        if (!SWMoreGamesController.IsShowSharePopUp(() => ShowBanner()))
        {
            Appodeal.show(Appodeal.INTERSTITIAL);
        }
        else
        {
            HideBanner();
        }
    }

    void HandleReceivedAd()
    {
    }

    void HandleFailedToReceiveAd(string message)
    {
    }

    void HandleShowingOverlay()
    {
    }

    void HandleDismissedOverlay()
    {
    }

    void HandleLeavingApplication()
    {
    }


    void ShowWinAdBanner()
    {
    }

    void ShowWinAdmobBanner()
    {
    }


    public void HideBanner()
    {
        if (appodealInitialized)
        {
            Appodeal.hide(Appodeal.BANNER_TOP);
        }
    }

    /// <summary>
    /// Guarded only by HasAddsRemoved, not by appodealInitialized.
    /// </summary>
    public void ShowBanner()
    {
        if (SWGM.shared.HasAddsRemoved)
        {
            return;
        }

        Appodeal.show(Appodeal.BANNER_TOP);
    }

    IEnumerator showAmazonMainBannerDelayed(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        AmazonAdsManager.Instance.ShowBanner();
    }

    public void ShowBannerShipPlacement()
    {
        if (SWGM.shared.HasAddsRemoved)
        {
            return;
        }
        Appodeal.show(Appodeal.BANNER_TOP);
    }

    public void ShowBannerResultsPromotionPage()
    {
        if (SWGM.shared.HasAddsRemoved)
        {
            return;
        }
        Appodeal.show(Appodeal.BANNER_TOP);
    }

    public void ShowMoreGamesExitBanner()
    {
        if (SWGM.shared.HasAddsRemoved)
        {
            return;
        }

        // This banner comes from AdMob, not Appodeal: a medium rectangle centred on screen.
        AdMobPlugin.current.CreateBannerAtPosition(SWProjectSettings.admobMoreGamesBannerId, true, "IAB_MRECT", AdMobGravity.CENTER);
    }

    /// <summary>
    /// Static helper that does nothing when no AdManager exists.
    /// </summary>
    public static void HideAdBanner()
    {
        if (Current != null)
        {
            Current.HideBanner();
        }
    }

    void ShowWinAdmobInterstitial()
    {
    }
    #region Appodeal Callback Implementations

    /// <summary>
    /// Raises the banner loaded event.
    /// </summary>
    public void onBannerLoaded()
    {
        SWDebug.Log("banner loaded");
    }

    /// <summary>
    /// Raises the banner failed to load event.
    /// </summary>
    public void onBannerFailedToLoad()
    {
        SWDebug.Log("banner failed");
    }

    /// <summary>
    /// Raises the banner opened event.
    /// </summary>
    public void onBannerShown()
    {
        SWDebug.Log("banner opened");
    }

    /// <summary>
    /// Raises the banner clicked event.
    /// </summary>
    public void onBannerClicked()
    {
        SWDebug.Log("banner clicked");
    }

    /// <summary>
    /// Raises the interstitial loaded event.
    /// </summary>
    public void onInterstitialLoaded()
    {
        SWDebug.Log("Interstitial loaded");
    }

    /// <summary>
    /// Raises the interstitial failed to load event.
    /// </summary>
	public void onInterstitialFailedToLoad()
    {
        SWDebug.Log("Interstitial failed");
    }

    /// <summary>
    /// Raises the interstitial opened event.
    /// </summary>
	public void onInterstitialShown()
    {
        SWDebug.Log("Interstitial opened");
    }

    /// <summary>
    /// Raises the interstitial closed event.
    /// </summary>
    public void onInterstitialClosed()
    {
        SWDebug.Log("Interstitial closed");
    }

    /// <summary>
    /// Raises the interstitial clicked event.
    /// </summary>
    public void onInterstitialClicked()
    {
        SWDebug.Log("Interstitial clicked");
    }

    /// <summary>
    /// Raises the skippable video loaded event.
    /// </summary>
    public void onSkippableVideoLoaded()
    {
        SWDebug.Log("Skippable Video loaded");
    }

    /// <summary>
    /// Raises the skippable video failed to load event.
    /// </summary>
    public void onSkippableVideoFailedToLoad()
    {
        SWDebug.Log("Skippable Video failed to load");
    }

    /// <summary>
    /// Raises the skippable video shown event.
    /// </summary>
    public void onSkippableVideoShown()
    {
        SWDebug.Log("Skippable Video shown");
    }

    /// <summary>
    /// Raises the skippable video finished event.
    /// </summary>
    public void onSkippableVideoFinished()
    {
        SWDebug.Log("Skippable Video finished");
    }

    /// <summary>
    /// Raises the skippable video closed event.
    /// </summary>
    public void onSkippableVideoClosed()
    {
        SWDebug.Log("Skippable Video closed");
    }

    /// <summary>
    /// Raises the non skippable video loaded event.
    /// </summary>
	public void onNonSkippableVideoLoaded()
    {
        SWDebug.Log("NonSkippable Video loaded");
    }

    /// <summary>
    /// Raises the non skippable video failed to load event.
    /// </summary>
    public void onNonSkippableVideoFailedToLoad()
    {
        SWDebug.Log("NonSkippable Video failed to loaded");
    }


    /// <summary>
    /// Raises the non skippable video shown event.
    /// </summary>
	public void onNonSkippableVideoShown()
    {
        SWDebug.Log("NonSkippable Video shown");
    }

    /// <summary>
    /// Raises the non skippable video finished event.
    /// </summary>
	public void onNonSkippableVideoFinished()
    {
        SWDebug.Log("NonSkippable Video finished");
    }

    /// <summary>
    /// Raises the non skippable video closed event.
    /// </summary>
	public void onNonSkippableVideoClosed()
    {
        SWDebug.Log("NonSkippable Video closed");
    }
    #endregion
}
