/*
 * Controls a player avatar from joystick input and exposes the local player through static
 * accessors. Only the owning client of a human player reads input. Update turns that input into a
 * facing rotation and shots, while FixedUpdate moves the rigidbody. The local human instance
 * builds its UI inside the scene Canvas and rebuilds it after scene loads, since the object itself
 * survives loads. Bot subclasses reuse the fields but skip the input path.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Demos.DemoAnimator;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerController : Photon.PunBehaviour, IPunObservable
{
    [Tooltip("The local player instance. Use this to know if the local player is represented in the Scene")]
    public static PlayerController LocalPlayerInstance;
    /// <summary>
    /// These static accessors read LocalPlayerInstance, which Awake sets for the owned human
    /// player; only isMine checks it for null.
    /// </summary>
    public static Vector3 position
    {
        get
        {
            return LocalPlayerInstance.transform.position;
        }
    }

    public static Vector3 bulletSpawner
    {
        get
        {
            return LocalPlayerInstance._bulletSpawner.position;
        }
    }

    public static bool isProp
    {
        get
        {
            return LocalPlayerInstance._isProp;
        }
    }

    public static bool isMine
    {
        get
        {
            return LocalPlayerInstance != null && LocalPlayerInstance.photonView.isMine;
        }
    }

    public PlayerAudio playerAudio
    {
        get
        {
            // Returns the local player's audio, whichever instance it is read from.
            return LocalPlayerInstance._playerAudio;
        }
    }

    public PropPlayerController PropPlayerController
    {
        get
        {
            return _propPlayerController;
        }
    }

    public bool IsBot
    {
        get
        {
            return _isBot;
        }
    }

    private void Awake()
    {
        // Only the owned copy starts camera following; among owned copies, bots are kept out of
        // LocalPlayerInstance and get no UI.
        if (photonView.isMine)
        {
            if (_cameraWork != null)
            {
                _cameraWork.OnStartFollowing();
            }
            if (!IsBot)
            {
                LocalPlayerInstance = gameObject.GetComponent<PlayerController>();
                gameObject.name = "local " + gameObject.name;
                instantiateUI();
            }
        }
        DontDestroyOnLoad(gameObject);
    }

    private void instantiateUI()
    {
        if (_playerUIPrefab == null) return;

        var canvas = GameObject.Find("Canvas");
        // The UI is parented to the object named Canvas and moved to the first sibling slot, so it
        // draws beneath the Canvas's other children.
        _playerUi = Instantiate(_playerUIPrefab, canvas.transform).GetComponent<TruePlayerUI>();
        _playerUi.transform.SetSiblingIndex(0);
        _playerUi.SetTarget(this);
    }

    public void setSwapText(int swaps)
    {
        if (IsBot) return;

        if (_playerUi != null)
        {
            _playerUi.setSwaps(swaps);
        }
    }

    private void Update()
    {
        // Remote copies skip input while connected, and bots never use it; when offline, every
        // human copy reads input.
        if ((!photonView.isMine && PhotonNetwork.connected) || IsBot)
        {
            return;
        }

        moveJoystick = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), 0, CrossPlatformInputManager.GetAxis("Vertical"));

        if(_propPlayerController != null && _propPlayerController.IsDead)
        {
            moveJoystick = Vector3.zero;
        }

        // updateRotation runs before updateAimRotation, so it sees the previous frame's aim input,
        // and it skips turning toward the move direction while aiming.
        updateRotation();
        updateAimRotation();

        shooting();
        
    }

    private void FixedUpdate()
    {
        if (!IsBot)
        {
            updatePosition();
        }
    }

    private void updateAimRotation()
    {
        moveAimJoystick = new Vector3(CrossPlatformInputManager.GetAxis("HorizontalShot"), 0, CrossPlatformInputManager.GetAxis("VerticalShot"));
        if (Mathf.Approximately(moveAimJoystick.sqrMagnitude, 0))
            return;

        // Atan2(x, z) gives a yaw measured from +Z toward +X; for example, aim (1, 0, 0) gives 90
        // degrees. Aiming also fires.
        var angle = Mathf.Atan2(moveAimJoystick.x, moveAimJoystick.z) * Mathf.Rad2Deg;
        StartCoroutine(rotateToC(angle));

        shot();
    }

    private void shooting()
    {
        if (!CrossPlatformInputManager.GetButton("Shot"))
        {
            return;
        }

        shot();
    }

    private void shot()
    {
        // Props never fire; with _fireRate 1, at least one second must pass between shots.
        if (_isProp || Time.time < _lastFire + _fireRate)
        {
            return;
        }

        ObjectPooler.instance.getBullet(_bulletSpawner);
        _playerAudio.playSound(PlayerAudio.Sounds.shot);
        _lastFire = Time.time;
    }

    private Vector3 _velocity
    {
        get
        {
            // Read in FixedUpdate, Time.deltaTime is the fixed step: full stick (1, 0, 0) with
            // speed 5 and a 0.02 step moves 0.1 units per physics step.
            return moveJoystick * _movementSpeed * Time.deltaTime;
        }
    }

    public float velocitySQRMagnitude
    {
        get
        {
            return _velocity.sqrMagnitude;
        }
    }

    private void updatePosition()
    {
        _rb.position += _velocity;
    }

    private void updateRotation()
    {
        if (Mathf.Approximately(moveJoystick.sqrMagnitude, 0) || !Mathf.Approximately(moveAimJoystick.sqrMagnitude, 0))
            return;
        
        var angle = Mathf.Atan2(moveJoystick.x, moveJoystick.z) * Mathf.Rad2Deg;
        StartCoroutine(rotateToC(angle));
    }

    private IEnumerator rotateToC(float angle)
    {
        // Blends to the target yaw over _rotationTime. When time drops below zero the factor
        // exceeds 1, and Lerp clamps it so the last frame lands on the target. A new coroutine
        // starts every frame the stick is held, and each blends from its own starting rotation.
        var originalTime = _rotationTime;
        var time = originalTime;
        var originalRotation = transform.rotation;
        while(time > 0)
        {
            time -= Time.deltaTime;
            transform.rotation = Quaternion.Lerp(originalRotation, Quaternion.Euler(0, angle, 0), 1 - (time/originalTime));
            yield return new WaitForEndOfFrame();
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writer and reader must keep the same order of values; only IsFiring is exchanged.
        if (stream.isWriting)
        {
            stream.SendNext(IsFiring);
        }
        else
        {
            IsFiring = (bool)stream.ReceiveNext();
        }
    }

    public bool IsFiring;

    [SerializeField]
    protected int _movementSpeed = 5;

    [SerializeField]
    protected float _rotationTime = .2f;

    [SerializeField]
    protected Transform _bulletSpawner;

    [SerializeField]
    protected bool _isProp;
    [SerializeField]
    protected Rigidbody _rb;
    [SerializeField]
    private CameraWork _cameraWork;
    [SerializeField]
    private GameObject _playerUIPrefab;
    [SerializeField]
    protected SwapController _swapController;
    [SerializeField]
    private PlayerAudio _playerAudio;
    [SerializeField]
    protected PropPlayerController _propPlayerController;
    [SerializeField]
    protected bool _isBot;

    [SerializeField]
    protected float _fireRate = 1;

    protected float _lastFire;
    private Vector3 moveJoystick;
    private Vector3 moveAimJoystick;
    private TruePlayerUI _playerUi;

    private void OnLevelWasLoaded(int level)
    {
        CalledOnLevelWasLoaded(level);
    }

    private void CalledOnLevelWasLoaded(int level)
    {
        
        // When the UI reference is null after a load, for example because its Canvas was unloaded,
        // a human player's UI is rebuilt and shown the current swap limit.
        if (_playerUIPrefab != null && _playerUi == null && !IsBot)
        {
            instantiateUI();
            setSwapText(_swapController.swapLimit);
        }
    }
}
