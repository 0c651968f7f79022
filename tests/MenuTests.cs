/*
 * Tests the menu scene: the mute toggle and its saved preference, ad consent and the rotation
 * between ad networks, and the room list by team. GameTest gives every test a fresh engine with
 * the scenes registered. Tests run one at a time because the engine, the input manager and
 * PhotonNetwork keep static state that the tests share.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty engine with the example's prefabs and scenes.
public abstract class GameTest
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so this constructor runs restart before
    /// each one.
    /// </summary>
    protected GameTest() => restart();

    protected static void restart()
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
        // Toggling mute on stores IsMuted as 1, and on the next menu load the audio source is
        // already disabled before any tick; toggling off reverses both.
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Tick();
        Object.FindObjectOfType<Toggle>().isOn = true;
        Assert.Equal(1, PlayerPrefs.GetInt("IsMuted"));

        SceneManager.LoadScene(Scenes.Menu);
        Assert.False(Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().enabled);
        Engine.Tick();
        Object.FindObjectOfType<Toggle>().isOn = false;
        Assert.Equal(0, PlayerPrefs.GetInt("IsMuted"));

        SceneManager.LoadScene(Scenes.Menu);
        Assert.True(Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void AdsAskConsentRotateNetworksAndKeepOneManager()
    {
        // Loading the menu opens the consent window. Confirming records consent as true, with a
        // Unix-millisecond time taken during the call, and declining sets it false.
        SceneManager.LoadScene(Scenes.Menu);
        Assert.NotNull(GameObject.Find("ConsentWindow"));
        var ads = AdManager.Instance;
        var before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        ads.ConfirmStartAppConsent();
        Assert.True(StartApp.AdSdk.Instance.Consent);
        Assert.InRange(StartApp.AdSdk.Instance.ConsentTime, before, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        ads.DeclineStartAppConsent();
        Assert.False(StartApp.AdSdk.Instance.Consent);

        // Ads shown by Google, StartApp, AppLovin; Google's is requested again 2 s after use, AppLovin's 5 s.
        string show()
        {
            ads.ShowInterstitial();
            return $"{GoogleMobileAds.Api.InterstitialAd.Shown}{StartApp.AdSdk.Instance.Shown}{AppLovin.Shown}";
        }
        // Traced: Google comes first (100), then StartApp (110), then AppLovin (111), then
        // StartApp again (121), while the other two are not yet reloaded.
        Assert.Equal(new[] { "100", "110", "111", "121" }, new[] { show(), show(), show(), show() });
        // After 101 ticks the next show goes to StartApp (131), the one after changes no count,
        // and the third goes to Google (231); AppLovin stays at 1.
        Engine.Tick(101);
        Assert.Equal(new[] { "131", "131", "231" }, new[] { show(), show(), show() });

        // A second menu load must leave the same AdManager as the only one.
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Tick();
        Assert.Same(ads, Assert.Single(Object.FindObjectsOfType<AdManager>()));
    }

    [Fact]
    public void RoomListShowsPlayersUnderTheirTeamsAndFollowsTheRoom()
    {
        SceneManager.LoadScene(Scenes.Menu);
        // Reads the Text of each row's first child under the named column.
        string[] names(string column) => GameObject.Find(column).transform.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Text>().text).ToArray();
        // Joining moves the local player from the default none team to prop.
        PhotonNetwork.JoinRoom();
        Assert.Equal(PunTeams.Team.prop, PhotonNetwork.player.GetTeam());
        // AddPlayer gives Rival ID 2 and announces it before SetTeam runs. The hunter team
        // therefore only shows once the list is rebuilt: not after 20 ticks, but by 30.
        PhotonNetwork.AddPlayer("Rival").SetTeam(PunTeams.Team.hunter);
        Engine.Tick(20);
        Assert.Empty(names("Props"));
        Engine.Tick(10);
        Assert.Equal(new[] { "Player" }, names("Props"));
        Assert.Equal(new[] { "Rival" }, names("Hunters"));

        // Index 1 is Rival, since the local player is first in the list. 50 ticks later the
        // hunters column must be empty, and one tick after leaving the room the props column too.
        PhotonNetwork.RemovePlayer(PhotonNetwork.playerList[1]);
        Engine.Tick(50);
        Assert.Empty(names("Hunters"));
        PhotonNetwork.LeaveRoom();
        Engine.Tick();
        Assert.Empty(names("Props"));

        // A team set before joining is kept.
        PhotonNetwork.player.SetTeam(PunTeams.Team.hunter);
        PhotonNetwork.JoinRoom();
        Assert.Equal(PunTeams.Team.hunter, PhotonNetwork.player.GetTeam());
    }
}
