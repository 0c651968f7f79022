/*
 * Tracks whether a prop has been hit and shows its death on every client. The owning client
 * detects bullet hits, lowers NetGameManager's prop count and marks itself dead. For a human
 * player it also opens the finish screen. The dead flag is serialized, so remote copies play the
 * same death visuals from Update.
 */
using UnityEngine;

public class PropPlayerController : Photon.PunBehaviour
{
    public bool IsDead
    {
        get;
        private set;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the owner handles hits, so each death is processed once, on that client.
        if (!photonView.isMine || !other.gameObject.CompareTag("bullet"))
        {
            return;
        }

        if(!IsDead)
        onHit();
    }

    private void Update()
    {
        if (IsDeadOverNetwork && !_isFinished)
        {
            hitNetworkPlayer();
        }
    }

    private void hitNetworkPlayer()
    {
        // Remote copies only change visuals; the owner is the one that lowers the prop count.
        if (_isFinished) return;

        IsDead = true;
        _renderers.SetActive(false);
        _deathAnimation.transform.rotation = Quaternion.Euler(new Vector3(64.39f, 23f, 0));
        _deathAnimation.SetActive(true);
        _isFinished = true;
    }

    private void onHit()
    {
        if (_isFinished) return;

        sendDeathRPC();
        // A human who dies leaves the team and sees the finish screen a second later; bots skip
        // both steps.
        if(!_playerController.IsBot) PhotonNetwork.player.SetTeam(PunTeams.Team.none);

        // Setting IsDeadOverNetwork sends the death to other clients at the next serialization.
        IsDead = IsDeadOverNetwork = true;
        _renderers.SetActive(false);
        _deathAnimation.transform.rotation = Quaternion.Euler(new Vector3(64.39f, 23f, 0));
        _deathAnimation.SetActive(true);
        if(!_playerController.IsBot) Invoke(nameof(showFinishScreen), 1);
        _isFinished = true;
    }

    private void sendDeathRPC()
    {
        var netController = FindObjectOfType<NetGameManager>();
        if (netController != null)
        {
            netController.reducePropCount();
        } else {
            print("netGameManager is null");
        }
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        // Leaving the room or disconnecting also lowers the prop count.
        sendDeathRPC();
    }

    public override void OnDisconnectedFromPhoton()
    {
        base.OnDisconnectedFromPhoton();
        sendDeathRPC();
    }

    private void showFinishScreen()
    {
        FindObjectOfType<NetGameManager>().showFinishScreen(false);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(IsDeadOverNetwork);
        }
        else
        {
            IsDeadOverNetwork = (bool)stream.ReceiveNext();
        }
    }

    [SerializeField]
    private GameObject _deathAnimation;
    [SerializeField]
    private GameObject _renderers;
    [SerializeField]
    private PlayerController _playerController;

    private bool _isFinished;
    private bool IsDeadOverNetwork;
}
