using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with the example's prefabs and scenes.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        Scenes.Register();
    }
}

public class MenuTests : GameTest
{
    [Fact]
    public void MuteToggleStoresIsMutedAndAudioPlaysOnlyUnmuted()
    {
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Tick();
        Object.FindObjectOfType<Toggle>().isOn = true;
        Assert.Equal(1, PlayerPrefs.GetInt("IsMuted"));

        SceneManager.LoadScene(Scenes.Menu);
        Assert.False(Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().enabled);
        Engine.Tick();
        var toggle = Object.FindObjectOfType<Toggle>();
        Assert.True(toggle.isOn);
        toggle.isOn = false;
        Assert.Equal(0, PlayerPrefs.GetInt("IsMuted"));

        SceneManager.LoadScene(Scenes.Menu);
        Assert.True(Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void AdsAskConsentRotateNetworksAndKeepOneManager()
    {
        SceneManager.LoadScene(Scenes.Menu);
        Assert.NotNull(GameObject.Find("ConsentWindow"));
        var ads = AdManager.Instance;
        var before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        ads.ConfirmStartAppConsent();
        Assert.True(StartApp.AdSdk.Instance.Consent);
        Assert.InRange(StartApp.AdSdk.Instance.ConsentTime, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        ads.DeclineStartAppConsent();
        Assert.False(StartApp.AdSdk.Instance.Consent);

        string show()
        {
            var (google, startApp, appLovin) = (GoogleMobileAds.Api.InterstitialAd.Shown, StartApp.AdSdk.Instance.Shown, AppLovin.Shown);
            ads.ShowInterstitial();
            return google != GoogleMobileAds.Api.InterstitialAd.Shown ? "Google"
                : startApp != StartApp.AdSdk.Instance.Shown ? "StartApp" : appLovin != AppLovin.Shown ? "AppLovin" : "none";
        }
        // The used Google ad is requested again 2 s later and AppLovin's 5 s later; until then Google
        // falls back to StartApp and AppLovin shows nothing.
        Assert.Equal(new[] { "Google", "StartApp", "AppLovin", "StartApp" }, new[] { show(), show(), show(), show() });
        Engine.Tick(101);
        Assert.Equal(new[] { "StartApp", "none", "Google" }, new[] { show(), show(), show() });

        SceneManager.LoadScene(Scenes.Menu);
        Engine.Tick();
        Assert.Same(ads, Assert.Single(Object.FindObjectsOfType<AdManager>()));
    }
}
