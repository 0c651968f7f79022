/*
 * Keeps one persistent ad coordinator that starts three interstitial SDKs and shows their ads in
 * turn. Awake sets the static Instance and destroys later duplicates. It then initializes
 * StartApp, which opens the consent window, followed by AppLovin and Google Mobile Ads, each of
 * which begins loading an ad. ShowInterstitial is the public entry point: it rotates through
 * Google, StartApp and AppLovin by a call counter, and Google falls back to StartApp when nothing
 * is loaded.
 */
using GoogleMobileAds.Api;
using StartApp;
using UnityEngine;
using System;

public class AdManager : MonoBehaviour
{
    #region Singleton

    public static AdManager Instance;

    #endregion

    #region Ad parameters

    [SerializeField]
    private GameObject _startAppConsentWindow;

    [Header("Google ads")]
    [SerializeField]
    private string _adMobAppIdAndroid;
    [SerializeField]
    private string _adMobAppIdiOS;

    [SerializeField]
    private string _googleAdsInterstitialIdAndroid;
    [SerializeField]
    private string _googleAdsInterstitialIdiOS;

    private bool _isStartAppConsentWindowShown;
    private int _interstitialCount;

    #endregion

    private void Awake()
    {
        // A second copy destroys its whole GameObject, so Instance keeps pointing at the first
        // manager.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        InitStartApp();
        InitAppLovin();
        InitGoogleAds();
    }

    #region App lovin

    private void InitAppLovin()
    {
        AppLovin.InitializeSdk();
        PrepareAppLovinAd();
    }

    private void PrepareAppLovinAd()
    {
        // Requests a new interstitial only when none is cached, so repeated calls don't stack
        // loads.
        if (!AppLovin.HasPreloadedInterstitial())
        {
            AppLovin.PreloadInterstitial();
        }
    }

    private void ShowAppLovinAd()
    {
        if (AppLovin.HasPreloadedInterstitial())
        {
            AppLovin.ShowInterstitial();
            // Schedules the next preload five seconds after showing, so a later AppLovin turn has
            // an ad ready.
            Invoke(nameof(PrepareAppLovinAd), 5);
        }
    }

    #endregion

    #region Start App

    private void InitStartApp()
    {
        // At startup the flag is still false, so the consent window is opened and the method
        // returns before any ad is shown.
        if (!_isStartAppConsentWindowShown)
        {
            _startAppConsentWindow.SetActive(true);
            return;
        }

        ShowGoogleInterstitial();
    }

    private void ShowStartAppInterstitial()
    {
        Debug.LogWarning("startapp ad");
        AdSdk.Instance.ShowDefaultAd(StartApp.InterstitialAd.AdType.Automatic);
    }

    public void ConfirmStartAppConsent()
    {
        // Passes the choice with the current UTC time in milliseconds since the Unix epoch; both
        // consent buttons mark the window as handled.
        AdSdk.Instance.SetUserConsent("pas", true, (long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds);
        _isStartAppConsentWindowShown = true;
    }

    public void DeclineStartAppConsent()
    {
        AdSdk.Instance.SetUserConsent("pas", false, (long)(DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds);
        _isStartAppConsentWindowShown = true;
    }

    #endregion

    #region Google Ads

    private void InitGoogleAds()
    {
        MobileAds.Initialize(_adMobAppIdAndroid);

        RequestGoogleInterstitial();
    }

    private void RequestGoogleInterstitial()
    {
        // Destroys the previous interstitial before creating a new one, so only one Google ad
        // object is held.
        if (_googleInterstitial != null)
        {
            _googleInterstitial.Destroy();
        }

        _googleInterstitial = new GoogleMobileAds.Api.InterstitialAd(_googleAdsInterstitialIdAndroid);

        AdRequest request = new AdRequest.Builder().Build();
        _googleInterstitial.LoadAd(request);
    }

    private void ShowGoogleInterstitial()
    {
        if (_googleInterstitial.IsLoaded())
        {
            Debug.LogWarning("Google ads");
            _googleInterstitial.Show();
            // A fresh ad is requested two seconds after showing, and the shown one is destroyed at
            // that point.
            Invoke(nameof(RequestGoogleInterstitial), 2);
        }
        else
        {
            // Falls back to StartApp when no Google ad has loaded yet.
            ShowStartAppInterstitial();
        }
    }

    private GoogleMobileAds.Api.InterstitialAd _googleInterstitial;

    #endregion

    public void ShowInterstitial()
    {
        // The counter picks the network: counts 0, 3, 6 go to Google, 1, 4, 7 to StartApp, and 2,
        // 5, 8 to AppLovin. For example, the fifth call has count 4, and 4 % 3 = 1 selects
        // StartApp.
        switch (_interstitialCount % 3)
        {
            case 0:
                ShowGoogleInterstitial();
                break;
            case 1:
                ShowStartAppInterstitial();
                break;
            case 2:
                ShowAppLovinAd();
                break;
            default:
                Debug.LogError("Interstitial idx out of range");
                break;
        }

        _interstitialCount++;
    }

}
