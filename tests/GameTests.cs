/*
 * Plays the game scene through the stubbed input and network and checks it tick by tick: spawning
 * by team, movement and aim, both kinds of bot, hits and deaths, disguise swaps, the see-through
 * wall and a scene reload. Each test picks a team with play, which loads the scene and returns the
 * local player. It then drives that player with hold, swap and shoot, and reads the results
 * through the helpers below, one of which reaches a private field by reflection. Calling restart
 * part-way through gives a test a fresh engine for its second phase.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager;

public class GameTests : GameTest
{
    // Loads the game as a player of the team; the hunter bot is stopped unless asked for.
    private static PlayerController play(PunTeams.Team team, bool hunterBot = false)
    {
        // The team is set ahead of LoadScene, so the scene's start-up code finds it already in
        // place.
        PhotonNetwork.player.SetTeam(team);
        SceneManager.LoadScene(Scenes.Game);
        // The hunter bot is in the scene whatever the team; it is switched off here unless the
        // test asks for it, so it cannot shoot into the test.
        Object.FindObjectOfType<HunterBot>().gameObject.SetActive(hunterBot);
        return PlayerController.LocalPlayerInstance;
    }

    private static T[] all<T>() => Object.FindObjectsOfType<T>();

    /// <summary>
    /// Enumerating the pool's transform yields its direct children, inactive ones included as in
    /// Unity, so this counts every pooled object and not only bullets in flight.
    /// </summary>
    private static Transform[] bullets() => ObjectPooler.instance.transform.Cast<Transform>().ToArray();

    private static string swapsText() => GameObject.Find("SwapsText").GetComponent<Text>().text;

    /// <summary>
    /// Reads the private _propCount of the first NetGameManager found, unboxed to int; with no
    /// manager in the scene the index throws.
    /// </summary>
    private static int propCount() => (int)typeof(NetGameManager).GetField("_propCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(all<NetGameManager>()[0]);

    /// <summary>
    /// Only direct children are searched, and First throws when no child has the name.
    /// </summary>
    private static GameObject child(Component owner, string name) => owner.transform.Cast<Transform>().First(t => t.name == name).gameObject;

    /// <summary>
    /// Gives the names of the disguise children whose own active flag is on; the tests expect zero
    /// or one.
    /// </summary>
    private static string[] disguises(Component hider) => child(hider, "Disguises").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

    // A bullet from half a unit behind the target hits it, then goes back to the pool.
    private static void shoot(Component target)
    {
        var spawner = new GameObject("Spawner").transform;
        spawner.position = target.transform.position - new Vector3(0, 0, .5f);
        var bullet = ObjectPooler.instance.getBullet(spawner);
        // Two ticks are enough for the hit to count before the bullet is switched off.
        Engine.Tick(2);
        bullet.SetActive(false);
    }

    private static PlayerController remoteHider()
    {
        // Owner 2 is set on the prefab, so the copy is not the local player's: isMine compares
        // against player ID 1, and only owner 0 falls back to the master check.
        Scenes.PropPlayer.GetComponent<PhotonView>().ownerId = 2;
        return Object.Instantiate(Scenes.PropPlayer).GetComponent<PlayerController>();
    }

    private static void hold(string axis, int frames)
    {
        // The axis is held fully for the given ticks and then released for ten idle ticks, so the
        // caller asserts only after the input has been back at zero for a while.
        SetAxis(axis, 1);
        Engine.Tick(frames);
        SetAxis(axis, 0);
        Engine.Tick(10);
    }

    private static void swap()
    {
        // SetButtonDown marks the press for the next frame count, so the first of the ten ticks
        // reads it as a fresh press; releasing afterwards lets the next swap() press again.
        SetButtonDown("Shot");
        Engine.Tick(10);
        SetButtonUp("Shot");
    }

    [Fact]
    public void GameStartSpawnsThePlayerByTeamFollowsItAndSpawnsBots()
    {
        // With the hunter bot on, the scene must hold two prop bots and one hunter bot, all within
        // 2.5 units of x -11.84, z 0.64. It must also count three props: the two prop bots plus
        // the local hider.
        var player = play(PunTeams.Team.prop, true);
        Assert.NotNull(player.PropPlayerController);
        Assert.NotNull(GameObject.Find("Canvas").transform.GetChild(0).GetComponent<TruePlayerUI>());
        Assert.Equal((2, 1), (all<PropBot>().Length, all<HunterBot>().Length));
        Assert.All(all<PlayerController>().Where(p => p.IsBot), bot => Assert.True(System.Math.Abs(bot.transform.position.x + 11.84f) <= 2.5f && System.Math.Abs(bot.transform.position.z - .64f) <= 2.5f));
        Assert.Equal(3, propCount());

        // One tick runs before measuring the offset, which must be unchanged after ten ticks of
        // forward input, so the camera moved with the player.
        Engine.Tick();
        var camera = all<CameraController>()[0].transform;
        var offset = (player.transform.position - camera.position).ToString();
        hold("Vertical", 10);
        Assert.Equal("(0.00, 0.00, 3.00)", player.transform.position.ToString());
        Assert.Equal(offset, (player.transform.position - camera.position).ToString());
    }

    [Fact]
    public void PlayerMovesTurnsAimsAndFiresAtItsRate()
    {
        // A hunter has no prop controller; fifty ticks of right input must both move it and turn
        // its forward to +x.
        var player = play(PunTeams.Team.hunter);
        Assert.Null(player.PropPlayerController);
        hold("Horizontal", 50);
        Assert.Equal("(5.00, 0.00, 2.00)", player.transform.position.ToString());
        Assert.Equal("(1.00, 0.00, 0.00)", player.transform.forward.ToString());
        // Five ticks of horizontal aim must leave exactly one pooled bullet, travelling at 20
        // along +x.
        hold("HorizontalShot", 5);
        Assert.Equal("(20.00, 0.00, 0.00)", Assert.Single(bullets()).GetComponent<Rigidbody>().velocity.ToString());
        // Aiming along z turns the player to face +z, and the pool must still hold one object
        // after these thirty ticks, so no second bullet was created.
        hold("VerticalShot", 20);
        Assert.Equal("(0.00, 0.00, 1.00)", player.transform.forward.ToString());
        Assert.Single(bullets());

        // On a fresh engine as a hider, sixty ticks of aim input must leave the pool empty.
        restart();
        play(PunTeams.Team.prop);
        hold("VerticalShot", 60);
        Assert.Empty(bullets());
    }

    [Fact]
    public void HunterBotWaitsThenRunsBetweenWaypointsFiringInBursts()
    {
        play(PunTeams.Team.hunter, true);
        var bot = all<HunterBot>()[0];
        var start = bot.transform.position.ToString();
        // For its first 95 ticks the bot must stay on its start position, with the animator's
        // speed flag off.
        Engine.Tick(95);
        Assert.False(bot.transform.position.ToString() != start || bot.GetComponent<Animator>().GetBool("speed"));

        var waypoints = GameObject.Find("Spots").transform.Cast<Transform>();
        var spawner = child(bot, "BulletSpawner").transform;
        var reached = new HashSet<Transform>();
        var shots = new List<int>();
        // Over 1500 ticks this collects each waypoint the bot comes within 1.1 units of, and each
        // tick on which a bot bullet sits at the spawner, that is, has just been fired.
        for (int frame = 0; frame < 1500; frame++)
        {
            Engine.Tick();
            reached.UnionWith(waypoints.Where(w => (w.position - bot.transform.position).magnitude < 1.1f));
            if (bullets().Any(b => b.name == "BotBullet(Clone)" && (b.position - spawner.position).magnitude < .01f)) shots.Add(frame);
        }
        // One gap of 13 ticks or less shows shots within a burst, and one of 50 or more a pause
        // between bursts; with fewer than two shots the sequence is empty and Min throws.
        var gaps = shots.Zip(shots.Skip(1), (a, b) => b - a);
        Assert.True(bot.GetComponent<Animator>().GetBool("speed") && reached.Count > 1 && gaps.Min() <= 13 && gaps.Max() >= 50);
    }

    [Fact]
    public void PropBotWalksToItsSpotAndDisguisesOnce()
    {
        play(PunTeams.Team.hunter);
        // Ten ticks in, no prop bot wears a disguise; 290 ticks later each must stand within one
        // unit of some spot, with exactly one disguise and a swap limit of 2.
        Engine.Tick(10);
        Assert.All(all<PropBot>(), bot => Assert.Empty(disguises(bot)));
        Engine.Tick(290);
        var spots = GameObject.Find("Spots").transform.Cast<Transform>();
        Assert.All(all<PropBot>(), bot =>
        {
            Assert.Contains(spots, spot => (spot.position - bot.transform.position).magnitude <= 1);
            Assert.Single(disguises(bot));
            Assert.Equal(2, bot.GetComponent<SwapController>().swapLimit);
        });
    }

    [Fact]
    public void HiderDiesOnceRemoteCopiesMirrorItAndTheLastDeathGivesTheWin()
    {
        var player = play(PunTeams.Team.prop);
        // Shooting a prop bot kills it but leaves the local player's team at prop.
        shoot(all<PropBot>()[0]);
        Assert.Equal((true, PunTeams.Team.prop), (all<PropBot>()[0].PropPlayerController.IsDead, PhotonNetwork.player.GetTeam()));
        // A hit on a copy owned by player 2 does not kill it locally, and no lose panel appears in
        // the 60 ticks that follow.
        var remote = remoteHider();
        shoot(remote);
        Assert.False(remote.PropPlayerController.IsDead);
        Engine.Tick(60);
        Assert.Null(GameObject.Find("LosePanel"));

        var count = propCount();
        // After two hits the local hider must be dead, its body hidden and death effect shown, its
        // team cleared to none and the prop count down by just one, so the second hit adds no
        // further death.
        shoot(player);
        shoot(player);
        Assert.True(player.PropPlayerController.IsDead);
        Assert.False(child(player, "Body").activeSelf);
        Assert.True(child(player, "DeathEffect").activeSelf);
        Assert.Equal((PunTeams.Team.none, count - 1), (PhotonNetwork.player.GetTeam(), propCount()));
        // The lose panel is not shown at the moment of death but within the next 50 ticks.
        Assert.Null(GameObject.Find("LosePanel"));
        Engine.Tick(50);
        Assert.NotNull(GameObject.Find("LosePanel"));

        // The local hider writes its state into a list and the remote copy reads the same list
        // back; one tick later the copy must be dead with its body hidden.
        var stream = new List<object>();
        player.PropPlayerController.OnPhotonSerializeView(new PhotonStream(true, stream), default);
        remote.PropPlayerController.OnPhotonSerializeView(new PhotonStream(false, stream), default);
        Engine.Tick();
        Assert.True(remote.PropPlayerController.IsDead);
        Assert.False(child(remote, "Body").activeSelf);

        // Leaving the room must drop the prop count below its value after the death.
        PhotonNetwork.LeaveRoom();
        Assert.True(propCount() < count - 1);

        restart();
        play(PunTeams.Team.hunter);
        // In a hunter game only the two prop bots are props; the second is moved to (9, 0, 9)
        // before the first is shot, and the win panel must appear only after both are down.
        all<PropBot>()[1].transform.position = new Vector3(9, 0, 9);
        shoot(all<PropBot>()[0]);
        Assert.Null(GameObject.Find("WinPanel"));
        shoot(all<PropBot>()[1]);
        Assert.NotNull(GameObject.Find("WinPanel"));
    }

    [Fact]
    public void SwapsChangeTheDisguiseUntilNoneRemainAndCrossTheStream()
    {
        var player = play(PunTeams.Team.prop);
        var seen = new List<string>();
        // left runs 2, 1, 0: each of the three swaps shows one disguise, and the counter text
        // gives the swaps remaining, "2" after the first.
        for (int left = 2; left >= 0; left--)
        {
            swap();
            seen.Add(Assert.Single(disguises(player)));
            Assert.Equal(left.ToString(), swapsText());
        }
        // A fourth swap with none left must change nothing: the disguise stays the third one seen.
        swap();
        Assert.Equal(seen[2], Assert.Single(disguises(player)));
        // Consecutive disguises must differ, while the first and third may match.
        Assert.True(seen[0] != seen[1] && seen[1] != seen[2]);

        // The SwapController state written by the local hider and read by a remote copy must give
        // the copy the same active disguises.
        var stream = new List<object>();
        player.GetComponent<SwapController>().OnPhotonSerializeView(new PhotonStream(true, stream), default);
        var remote = remoteHider();
        remote.GetComponent<SwapController>().OnPhotonSerializeView(new PhotonStream(false, stream), default);
        Assert.Equal(disguises(player), disguises(remote));
    }

    [Fact]
    public void XrayWallShowsThroughOnlyWhileTheLocalPlayerIsInside()
    {
        var player = play(PunTeams.Team.prop);
        // The first MeshRenderer found is taken as the wall. A prop bot inside it leaves the
        // standard material; only the local player inside switches it to xray, and one tick after
        // leaving it is standard again.
        var wall = all<MeshRenderer>()[0];
        all<PropBot>()[0].transform.position = wall.transform.position;
        Engine.Tick(2);
        Assert.Equal("standard", wall.sharedMaterial.name);
        player.transform.position = wall.transform.position;
        Engine.Tick(2);
        Assert.Equal("xray", wall.sharedMaterial.name);
        player.transform.position = Vector3.zero;
        Engine.Tick();
        Assert.Equal("standard", wall.sharedMaterial.name);
    }

    [Fact]
    public void SceneLoadKeepsPlayersAndBotsAndRebuildsThePlayerUI()
    {
        // The test starts from the menu so that an AdManager exists, which the game-scene reload
        // below must keep.
        SceneManager.LoadScene(Scenes.Menu);
        var player = play(PunTeams.Team.prop, true);
        swap();
        var kept = all<PlayerController>();
        var canvas = GameObject.Find("Canvas");
        // Reloading the game scene must destroy the old canvas but keep the ad manager, the local
        // player instance and every PlayerController. The new canvas's player UI must still read
        // "2", from the one swap made before the reload.
        SceneManager.LoadScene(Scenes.Game);
        Assert.True(canvas == null && AdManager.Instance != null);
        Assert.Same(player, PlayerController.LocalPlayerInstance);
        Assert.All(kept, p => Assert.True(p != null));
        Assert.NotNull(GameObject.Find("Canvas").transform.GetChild(0).GetComponent<TruePlayerUI>());
        Assert.Equal("2", swapsText());
    }
}
