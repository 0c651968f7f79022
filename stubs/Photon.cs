// Stand-in for Photon PUN classic and its demo's CameraWork: one process, no server, no remote clients.
// The room holds the local player and those that AddPlayer simulates; callbacks go to each PunBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Photon
{
    /// <summary>
    /// Room calls change the static player list first and then reach every PunBehaviour that
    /// FindObjectsOfType returns; reset makes player 1 the only player, not yet connected.
    /// </summary>
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();

        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
    }
}

namespace ExitGames.Demos.DemoAnimator
{
    public class CameraWork : MonoBehaviour
    {
        /// <summary>
        /// Empty here, where the demo's CameraWork starts making the main camera follow its object.
        /// </summary>
        public void OnStartFollowing() { }
    }
}

namespace ExitGames.UtilityScripts
{
}

public class PhotonView : MonoBehaviour
{
    // The owner's player ID, 0 for a scene object.
    public int ownerId { get; set; }

    public bool isMine => ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient;

    /// <summary>
    /// The target is ignored: matching PunRPC methods run at once on this object's own behaviours
    /// only, where PUN also sends the call to the other clients.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>())
        {
            var method = Engine.method(behaviour.GetType(), methodName);
            if (method != null && method.IsDefined(typeof(PunRPC), false)) method.Invoke(behaviour, parameters);
        }
    }
}

public enum PhotonTargets
{
    All
}

public class PunRPC : Attribute;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonStream(bool write, List<object> values)
{
    private int _read;

    public bool isWriting => write;

    public void SendNext(object value) => values.Add(value);

    public object ReceiveNext() => values[_read++];
}

public struct PhotonMessageInfo;

public class PhotonPlayer(int id, string nickName)
{
    private PunTeams.Team _team;

    public int ID => id;
    public string NickName { get; set; } = nickName;

    public PunTeams.Team GetTeam() => _team;

    public void SetTeam(PunTeams.Team team) => _team = team;
}

public class PunTeams
{
    public enum Team
    {
        none,
        hunter,
        prop
    }

    public static Dictionary<Team, List<PhotonPlayer>> PlayersPerTeam =>
        Enum.GetValues<Team>().ToDictionary(team => team, team => PhotonNetwork.playerList.Where(p => p.GetTeam() == team).ToList());
}

public static class PhotonNetwork
{
    // The prefabs that Instantiate finds by name, as in Unity's Resources folder.
    public static readonly Dictionary<string, GameObject> Prefabs = new();
    private static readonly List<PhotonPlayer> _players = new();

    static PhotonNetwork() => reset();

    public static PhotonPlayer player { get; private set; }
    public static PhotonPlayer[] playerList => _players.ToArray();
    public static bool connected { get; private set; }
    // The local player is the only client that runs, so it is the master.
    public static bool isMasterClient => true;

    // The copy is the local player's before its Awake runs.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        var instance = Engine.clone(Prefabs[prefabName], null, false);
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.GetComponent<PhotonView>().ownerId = player.ID;
        instance.SetActive(true);
        return instance;
    }

    public static void JoinRoom()
    {
        connected = true;
        send(b => b.OnJoinedRoom());
    }

    public static void LeaveRoom()
    {
        _players.RemoveAll(p => p != player);
        send(b => b.OnLeftRoom());
    }

    public static PhotonPlayer AddPlayer(string nickName)
    {
        var newPlayer = new PhotonPlayer(_players.Max(p => p.ID) + 1, nickName);
        _players.Add(newPlayer);
        send(b => b.OnPhotonPlayerConnected(newPlayer));
        return newPlayer;
    }

    public static void RemovePlayer(PhotonPlayer otherPlayer)
    {
        _players.Remove(otherPlayer);
        send(b => b.OnPhotonPlayerDisconnected(otherPlayer));
    }

    internal static void reset()
    {
        _players.Clear();
        _players.Add(player = new PhotonPlayer(1, "Player"));
        connected = false;
    }

    private static void send(Action<Photon.PunBehaviour> callback) => UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>().ToList().ForEach(callback);
}
