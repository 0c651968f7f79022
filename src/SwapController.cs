/*
 * Lets a prop change its disguise a limited number of times by switching which child object is
 * active. The owning human's Shot button, or a bot's direct call, starts swapC. swapC spends a
 * swap, shows a short effect, and after 0.08 seconds activates a random different disguise. The
 * active state of every disguise and of the effect is streamed to other clients.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class SwapController : Photon.PunBehaviour
{
    [SerializeField]
    private PlayerController _playerController;

    [SerializeField]
    private int _swapLimit = 3;
    [SerializeField]
    private float _swapDistance = 1f;

    [SerializeField]
    private GameObject _animator;

    [Space]
    [SerializeField]
    private GameObject[] _swaps;
    
    private const float SwapDelay = .08f;

    public int swapLimit
    {
        get
        {
            return _swapLimit;
        }
    }
    private void Start()
    {
        if (!_playerController.IsBot || !PlayerController.isMine)
        {
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!photonView.isMine || _playerController.IsBot)
        {
            return;
        }
       // The remaining swap count is pushed to the UI every frame.
       _playerController.setSwapText(_swapLimit);
        if (CrossPlatformInputManager.GetButtonDown("Shot"))
        {
            swap();
        }
    }

    public void swap()
    {
        // Ignored while dead, while a swap is still running, or when no swaps remain; for example,
        // the default limit of 3 allows three swaps.
        if(_playerController.PropPlayerController.IsDead || _swapCoroutine != null || _swapLimit <= 0) return;

        _swapCoroutine = StartCoroutine(swapC());
    }

    private Coroutine _swapCoroutine;

    private IEnumerator swapC()
    {
        _swapLimit--;
        if (!_playerController.IsBot)
        {

            // Audio or UI failures are logged, so the swap itself still completes.
            try
            {
                _playerController.playerAudio.playSound(PlayerAudio.Sounds.swap);
                _playerController.setSwapText(_swapLimit);
            } catch (System.Exception)
            {
                Debug.LogError(gameObject.name + " raised exception on swap");
            }
        }
        _animator.SetActive(true);
        _animator.transform.rotation = Quaternion.Euler(new Vector3(64.39f, 23f, 0));

        yield return new WaitForSeconds(SwapDelay);

        foreach (var swp in _swaps)
        {
            swp.SetActive(false);
        }

        // Up to 100 random draws look for a name other than the current disguise; _swpName starts
        // null, so the first draw is always accepted.
        for(int count = 0; count < 100; count++)
        {
            var name = _swaps[UnityEngine.Random.Range(0, _swaps.Length)].name;
            if (string.Equals(_swpName, name))
                continue;

            _swpName = name;
            break;
        }


        // Picks by name, so if two disguises share a name, the first one in the array is
        // activated.
        _swaps.FirstOrDefault(o => o.name == _swpName).SetActive(true);
        _swapCoroutine = null;
    }

    private string _swpName;

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // Values go out as one bool per disguise in array order, then the effect's state;
            // receivers must have the same array length and order.
            for(int idx = 0; idx < _swaps.Length; ++idx)
            {
                stream.SendNext(_swaps[idx].activeSelf);
            }
            stream.SendNext(_animator.activeSelf);
        }
        else
        {
            for (int idx = 0; idx < _swaps.Length; ++idx)
            {
               _swaps[idx].SetActive((bool)stream.ReceiveNext());
            }
            _animator.SetActive((bool)stream.ReceiveNext());
        }
    }

   
}
