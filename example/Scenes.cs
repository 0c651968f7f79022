/*
 * Builds in code what the editor would hold. Register makes the player and bot prefabs, stores
 * them in PhotonNetwork.Prefabs by name, and maps the Menu and Game indices to builder methods
 * that SceneManager.LoadScene runs. Every object is made with node. Components are added with add,
 * which fills their serialized fields through Engine.Set from name and value pairs. Only then does
 * activate switch the roots on, so that each Awake sees its fields. Prefabs are kept across loads
 * and never activated here, so only their clones wake.
 */
using System.Linq;
using ExitGames.Demos.UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

// What the Unity editor would hold, built in code with plain objects for art: the prefabs and two scenes.
public static class Scenes
{
    public const int Menu = 0;
    public const int Game = 1;

    /// <summary>
    /// Kept in its own field because game() passes it as NetGameManager's prop prefab. It is also
    /// listed in PhotonNetwork.Prefabs.
    /// </summary>
    public static GameObject PropPlayer;

    // Builds the prefabs, hands the networked ones to PUN and registers the scenes.
    public static void Register()
    {
        PropPlayer = player("PropPlayer", true, false);
        foreach (var prefab in new[] { player("HunterPlayer", false, false), PropPlayer, player("HunterBot", false, true), player("PropBot", true, true) })
        {
            // Keyed by the object's name, which is the name NetGameManager passes to
            // PhotonNetwork.Instantiate, so a renamed prefab needs its key to follow.
            PhotonNetwork.Prefabs[prefab.name] = prefab;
        }
        Engine.Scenes[Menu] = menu;
        Engine.Scenes[Game] = game;
    }

    private static void menu()
    {
        var audio = node("Audio");
        add<Audio>(audio, "_musicSource", audio.AddComponent<AudioSource>());
        var mainMenu = node("MainMenu");
        // The toggle's node is an active child, but nothing on it wakes until the inactive
        // MainMenu root is switched on.
        add<MainMenuController>(mainMenu, "_muteToggle", node("MuteToggle", mainMenu).AddComponent<Toggle>());
        var ads = node("AdManager");
        ads.AddComponent<DontDestroyOnLoad>();
        add<AdManager>(ads, "_startAppConsentWindow", hidden(node("ConsentWindow", ads)), "_adMobAppIdAndroid", "app", "_googleAdsInterstitialIdAndroid", "interstitial");
        var list = node("PlayerList");
        var listController = list.AddComponent<PlayerListUIController>();
        listController.PropList = node("Props", list).transform;
        listController.HuntList = node("Hunters", list).transform;
        // A bare inactive root that is never passed to activate, so it only serves as a template
        // for rows and is dropped with the scene.
        listController.PlayerItemPrefab = node("PlayerItem");
        add<PlayerItem>(listController.PlayerItemPrefab, "_nameText", node("Name", listController.PlayerItemPrefab).AddComponent<Text>());
        activate(audio, mainMenu, ads, list);
    }

    private static void game()
    {
        var canvas = node("Canvas");
        var camera = node("Camera", null, 0, 10, -8);
        camera.AddComponent<CameraController>();
        var game = node("Game");
        game.AddComponent<Game>();
        var pooler = node("ObjectPooler");
        add<ObjectPooler>(pooler, "_bulletPrefab", bullet("Bullet"), "_botBulletPrefab", bullet("BotBullet"));
        var bots = node("BotsManager");
        // The hiding spots lie on the hunters' route.
        var spots = node("Spots", bots);
        // The same four corners serve both as hunter waypoints and as swap spots, since both
        // fields get spots.transform.
        foreach (var (x, z) in new[] { (-12, 6), (-2, 6), (-2, -6), (-12, -6) })
        {
            node("Spot", spots, x, 0, z);
        }
        add<BotsManager>(bots, "_botProp", PhotonNetwork.Prefabs["PropBot"], "_botHunter", PhotonNetwork.Prefabs["HunterBot"],
            "_hunterWaypoints", spots.transform, "_swapables", spots.transform);
        var wall = node("XrayWall", null, 4, 0, 4);
        trigger(wall, 1.5f);
        var renderer = wall.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material("standard");
        add<XrayTrigger>(wall, "_xrayMaterial", new Material("xray"), "_standardMaterial", renderer.sharedMaterial, "_renderer", renderer);
        // NetGameManager spawns the local player at this position, (0, 0, 2).
        var manager = node("NetGameManager", null, 0, 0, 2);
        manager.AddComponent<PhotonView>();
        add<NetGameManager>(manager, "_hunterPrefab", PhotonNetwork.Prefabs["HunterPlayer"], "_propPrefab", PropPlayer,
            "_winPanel", hidden(node("WinPanel", canvas)), "_losePanel", hidden(node("LosePanel", canvas)));
        // NetGameManager is switched on last because its Awake finds CameraController and
        // BotsManager with FindObjectOfType, which skips inactive objects.
        activate(canvas, camera, game, pooler, bots, wall, manager);
    }

    private static GameObject player(string name, bool isProp, bool isBot)
    {
        var root = prefab(name);
        root.tag = "Player";
        root.AddComponent<PhotonView>();
        root.AddComponent<SphereCollider>();
        var audio = add<PlayerAudio>(root, "_audioSource", root.AddComponent<AudioSource>(), "_shotClip", new AudioClip("shot"), "_swapClip", new AudioClip("swap"));
        PlayerController controller;
        if (!isBot)
        {
            // Each human player prefab gets its own PlayerUI prefab, kept and inactive like the
            // player.
            var ui = prefab("PlayerUI");
            add<TruePlayerUI>(ui, "_swapsText", node("SwapsText", ui).AddComponent<Text>());
            controller = add<PlayerController>(root, "_rb", root.AddComponent<Rigidbody>(), "_playerUIPrefab", ui, "_playerAudio", audio);
        }
        else if (isProp)
        {
            controller = add<PropBot>(root, "_navMeshAgent", root.AddComponent<NavMeshAgent>());
        }
        else
        {
            controller = add<HunterBot>(root, "_navMeshAgent", root.AddComponent<NavMeshAgent>(), "_animator", root.AddComponent<Animator>(),
                "_blackoutTime", 2f, "_audio", audio, "_fireRate", .25f);
        }
        set(controller, "_isProp", isProp, "_isBot", isBot, "_bulletSpawner", node("BulletSpawner", root, 0, 0, 1).transform);
        // Props also get a PropPlayerController and a SwapController that point back at the
        // controller, with three hidden disguises under Disguises.
        if (isProp)
        {
            var disguises = node("Disguises", root);
            set(controller, "_propPlayerController", add<PropPlayerController>(root, "_playerController", controller,
                    "_renderers", node("Body", root), "_deathAnimation", hidden(node("DeathEffect", root))),
                "_swapController", add<SwapController>(root, "_playerController", controller, "_animator", hidden(node("SwapEffect", root)),
                    "_swaps", new[] { "Barrel", "Crate", "Bush" }.Select(o => hidden(node(o, disguises))).ToArray()));
        }
        return root;
    }

    private static GameObject bullet(string name)
    {
        // A bullet template: an inactive root that is never switched on, with a body and a small
        // trigger of radius 0.2. ObjectPooler makes the live copies.
        var bullet = node(name);
        bullet.tag = "bullet";
        bullet.AddComponent<Rigidbody>();
        trigger(bullet, .2f);
        return bullet;
    }

    private static void trigger(GameObject gameObject, float radius)
    {
        var collider = gameObject.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = radius;
    }

    // A prefab is an asset: it stays inactive and outlives scene loads.
    private static GameObject prefab(string name)
    {
        var prefab = node(name);
        Object.DontDestroyOnLoad(prefab);
        return prefab;
    }

    // A root starts inactive, so that Awake waits for its fields.
    private static GameObject node(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(parent != null);
        gameObject.transform.SetParent(parent?.transform);
        // The position is set after parenting, so x, y and z are world coordinates. The
        // BulletSpawner at (0, 0, 1) under a root at the origin ends up one unit ahead.
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject;
    }

    private static GameObject hidden(GameObject gameObject)
    {
        // Switched off itself, it stays hidden when its root is later activated.
        gameObject.SetActive(false);
        return gameObject;
    }

    private static T add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        // Added while the root is inactive, so Awake runs only after set has filled the fields.
        var component = gameObject.AddComponent<T>();
        set(component, fields);
        return component;
    }

    private static void set(Component component, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Fields come as name and value pairs, so ("_blackoutTime", 2f) sets _blackoutTime to
            // 2.
            Engine.Set(component, (string)fields[i], fields[i + 1]);
        }
    }

    private static void activate(params GameObject[] roots)
    {
        foreach (var root in roots)
        {
            root.SetActive(true);
        }
    }
}
