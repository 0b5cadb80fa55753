// Stand-in for Appodeal (ad mediation SDK): written from the calls in src/AdManager.cs. No ads exist here;
// every request is only recorded in Appodeal.Requests and written to the log.
using System.Collections.Generic;
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        // Ad type flags, combined with | as AdManager does.
        public const int INTERSTITIAL = 1;
        public const int BANNER_TOP = 2;

        /// <summary>Every call in order, e.g. "initialize INTERSTITIAL|BANNER_TOP", "show INTERSTITIAL", "hide BANNER_TOP".</summary>
        public static readonly List<string> Requests = new List<string>();

        public static void initialize(string appKey, int adTypes) { Record("initialize " + Types(adTypes)); }
        public static void setTesting(bool testing) { Record("setTesting " + testing); }
        public static void setLogging(bool logging) { Record("setLogging " + logging); }
        // No ad is ever loaded or shown, so the listeners are never called back.
        public static void setBannerCallbacks(IBannerAdListener listener) { }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { }
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) { }
        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) { }
        public static void show(int adTypes) { Record("show " + Types(adTypes)); }
        public static void hide(int adTypes) { Record("hide " + Types(adTypes)); }

        static string Types(int t)
        {
            var names = new List<string>();
            if ((t & INTERSTITIAL) != 0) names.Add("INTERSTITIAL");
            if ((t & BANNER_TOP) != 0) names.Add("BANNER_TOP");
            return names.Count > 0 ? string.Join("|", names) : t.ToString();
        }

        static void Record(string request)
        {
            Requests.Add(request);
            Debug.Log("Appodeal: " + request);
        }
    }
}
