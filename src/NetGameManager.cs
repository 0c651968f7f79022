/*
 * Sets up a game scene when it wakes. It counts the hiders on the prop team and spawns the local
 * player unless one survived an earlier load. It then points the camera at that player and, on the
 * master client only, asks BotsManager for the bots. Afterwards the count changes only through the
 * changePropCount RPC, which increasePropCount and reducePropCount send to every client. At zero
 * or below it shows the win panel where PlayerController.isMine holds and isProp does not.
 */
using UnityEngine;

/// <summary>
/// Starts the game scene and keeps the count of living hiders for the finish screen.
/// </summary>
public class NetGameManager : Photon.PunBehaviour
{
    private void Awake()
    {
        _propCount = PunTeams.PlayersPerTeam[PunTeams.Team.prop].Count;

        // A player kept from an earlier load is not spawned again.
        if (PlayerController.LocalPlayerInstance == null)
        {
            var prefab = PhotonNetwork.player.GetTeam() == PunTeams.Team.hunter ? _hunterPrefab : _propPrefab;
            // The prefab is looked up by name, so its PhotonNetwork.Prefabs key must match. It
            // spawns at this object's position.
            PhotonNetwork.Instantiate(prefab.name, transform.position, Quaternion.identity, 0);
        }

        FindObjectOfType<CameraController>().init(PlayerController.LocalPlayerInstance.transform);

        if (PhotonNetwork.isMasterClient)
        {
            FindObjectOfType<BotsManager>().createBots(_propBotsCount, _hunterBotsCount);
        }
    }

    public void increasePropCount()
    {
        photonView.RPC("changePropCount", PhotonTargets.All, 1);
    }

    public void reducePropCount()
    {
        photonView.RPC("changePropCount", PhotonTargets.All, -1);
    }

    [PunRPC]
    private void changePropCount(int change)
    {
        _propCount += change;
        print("hiders left: " + _propCount);

        // The hunters win once no hider is left.
        if (_propCount <= 0 && PlayerController.isMine && !PlayerController.isProp)
        {
            showFinishScreen(true);
        }
    }

    public void showFinishScreen(bool isWin)
    {
        print(isWin ? "finish screen: win" : "finish screen: lose");
        (isWin ? _winPanel : _losePanel).SetActive(true);
    }

    [SerializeField]
    private GameObject _hunterPrefab;
    [SerializeField]
    private GameObject _propPrefab;

    [SerializeField]
    private int _propBotsCount = 2;
    [SerializeField]
    private int _hunterBotsCount = 1;

    [SerializeField]
    private GameObject _winPanel;
    [SerializeField]
    private GameObject _losePanel;

    private int _propCount;
}
