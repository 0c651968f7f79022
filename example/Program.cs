/*
 * Plays a scripted session through the Engine and logs what it sees. It builds the scenes, opens
 * the menu, confirms the ad consent and mutes, joins a room, adds a hunter named Rival, then loads
 * the game scene. There it feeds axis and button input to the local player, runs frames with
 * Engine.Tick and reports the position, the swaps left and which hiders live, then asks for three
 * interstitials. Start and Update run only inside Tick, so each report depends on the frames
 * ticked before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager;

/// <summary>
/// The start: plays what a user does, on the stand-ins, and prints what happens.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        PhotonNetwork.player.NickName = "You";
        SceneManager.LoadScene(Scenes.Menu);
        say("menu: consent window shown: " + (GameObject.Find("ConsentWindow") != null) + "; confirm it and mute");
        AdManager.Instance.ConfirmStartAppConsent();
        Engine.Tick();
        Object.FindObjectOfType<Toggle>().isOn = true;
        SceneManager.LoadScene(Scenes.Menu);
        say("menu again: music on: " + Object.FindObjectOfType<AudioSource>().enabled);

        // Reads the row names under the Hunters and Props columns, taking the Text on the first
        // child of each row.
        void sayList(string when) => say(when + ": " + string.Join("; ", new[] { "Hunters", "Props" }.Select(column =>
            column + " " + string.Join(", ", GameObject.Find(column).transform.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Text>().text)))));
        PhotonNetwork.JoinRoom();
        Engine.Tick(30);
        sayList("joined a room");
        PhotonNetwork.AddPlayer("Rival").SetTeam(PunTeams.Team.hunter);
        Engine.Tick(30);
        sayList("Rival joined");

        SceneManager.LoadScene(Scenes.Game);
        // LoadScene builds the scene at once here, and NetGameManager's Awake spawns the local
        // player during it, so the instance can be read right away.
        var player = PlayerController.LocalPlayerInstance;
        SetAxis("Horizontal", 1);
        // At the default step of 0.02 s, 50 frames hold the axis for one simulated second.
        Engine.Tick(50);
        SetAxis("Horizontal", 0);
        SetButtonDown("Shot");
        Engine.Tick(10);
        say("moved to " + player.transform.position + " and swapped, swaps left: " + GameObject.Find("SwapsText").GetComponent<Text>().text);

        say("walk to the hunters' route and let the bots play");
        SetAxis("Horizontal", -1);
        SetAxis("Vertical", .57f);
        Engine.Tick(71);
        SetAxis("Horizontal", 0);
        SetAxis("Vertical", 0);
        // 1500 frames at 0.02 s give the bots 30 simulated seconds.
        Engine.Tick(1500);
        say(string.Join(", ", Object.FindObjectsOfType<PropPlayerController>().Select(p => p.name + (p.IsDead ? " dead" : " alive"))));

        for (int count = 0; count < 3; count++)
        {
            AdManager.Instance.ShowInterstitial();
        }
    }

    private static void say(object message) => Debug.Log("> " + message);
}
