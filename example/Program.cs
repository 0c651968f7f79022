using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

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
        Engine.Tick();
        say("menu: consent window shown: " + (GameObject.Find("ConsentWindow") != null) + "; confirm it and mute");
        AdManager.Instance.ConfirmStartAppConsent();
        Object.FindObjectOfType<Toggle>().isOn = true;
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Tick();
        say("menu again: music on: " + Object.FindObjectOfType<Audio>().GetComponent<AudioSource>().enabled + ", ad managers: " + Object.FindObjectsOfType<AdManager>().Length);

        PhotonNetwork.JoinRoom();
        Engine.Tick(30);
        sayPlayerList("joined a room");
        PhotonNetwork.AddPlayer("Rival").SetTeam(PunTeams.Team.hunter);
        Engine.Tick(30);
        sayPlayerList("Rival joined as a hunter");

        SceneManager.LoadScene(Scenes.Game);
        Engine.Tick();
        var player = PlayerController.LocalPlayerInstance;
        say("game loaded: " + string.Join(", ", Object.FindObjectsOfType<PlayerController>().Select(p => p.name + " at " + p.transform.position)));
        move("Horizontal", 1, 50);
        say("moved right: " + player.transform.position + ", camera at " + Object.FindObjectOfType<CameraController>().transform.position);
        CrossPlatformInputManager.SetButtonDown("Shot");
        Engine.Tick(10);
        CrossPlatformInputManager.SetButtonUp("Shot");
        say("Shot pressed: disguise " + player.transform.Cast<Transform>().First(t => t.name == "Disguises").Cast<Transform>().First(t => t.gameObject.activeSelf).name
            + ", swaps left: " + GameObject.Find("SwapsText").GetComponent<Text>().text);

        say("walk to the hunters' route and let the bots play");
        move("Horizontal", -1, 70);
        move("Vertical", 1, 40);
        for (int second = 5; second <= 30; second += 5)
        {
            Engine.Tick(250);
            say(second + " s: " + string.Join(", ", Object.FindObjectsOfType<PlayerController>().Select(p =>
                p.name + " at " + p.transform.position + (p.PropPlayerController != null && p.PropPlayerController.IsDead ? " dead" : ""))));
        }

        say("interstitials");
        for (int count = 0; count < 3; count++)
        {
            AdManager.Instance.ShowInterstitial();
        }
    }

    private static void move(string axis, float value, int frames)
    {
        CrossPlatformInputManager.SetAxis(axis, value);
        Engine.Tick(frames);
        CrossPlatformInputManager.SetAxis(axis, 0);
    }

    private static void sayPlayerList(string when)
    {
        say(when + ": " + string.Join("; ", new[] { "Hunters", "Props" }.Select(column =>
            column + ": " + string.Join(", ", GameObject.Find(column).transform.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Text>().text)))));
    }

    private static void say(object message) => Debug.Log("> " + message);
}
