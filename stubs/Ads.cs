// Stand-ins for the ad SDKs (GoogleMobileAds.Api, StartApp, AppLovin), ad services: each prints every
// consent and ad it shows and keeps them readable. An ad loads at once and showing it uses it up.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("Google ads: initialized " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd(string adUnitId)
    {
        public static int Shown;
        private bool _isLoaded;

        public void LoadAd(AdRequest request) => _isLoaded = true;

        public bool IsLoaded() => _isLoaded;

        public void Show()
        {
            if (!_isLoaded) return;
            _isLoaded = false;
            Debug.Log("Google ads: interstitial " + adUnitId + " shown " + ++Shown);
        }

        public void Destroy() => _isLoaded = false;
    }
}

namespace StartApp
{
    public class AdSdk
    {
        public static readonly AdSdk Instance = new();
        public int Shown;
        public bool? Consent;
        public long ConsentTime;

        public void SetUserConsent(string consentType, bool isGranted, long timestamp)
        {
            (Consent, ConsentTime) = (isGranted, timestamp);
            Debug.Log("StartApp: consent " + consentType + " " + isGranted + " at " + timestamp);
        }

        /// <summary>
        /// The ad type is ignored here, unlike the real SDK; the stub only counts and prints each
        /// call.
        /// </summary>
        public void ShowDefaultAd(InterstitialAd.AdType adType) => Debug.Log("StartApp: interstitial shown " + ++Shown);
    }

    public class InterstitialAd
    {
        public enum AdType
        {
            Automatic
        }
    }
}

public static class AppLovin
{
    public static int Shown;
    private static bool _hasPreloaded;

    public static void InitializeSdk() => Debug.Log("AppLovin: initialized");

    public static void PreloadInterstitial() => _hasPreloaded = true;

    public static bool HasPreloadedInterstitial() => _hasPreloaded;

    public static void ShowInterstitial()
    {
        if (!_hasPreloaded) return;
        _hasPreloaded = false;
        Debug.Log("AppLovin: interstitial shown " + ++Shown);
    }
}
