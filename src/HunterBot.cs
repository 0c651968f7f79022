/*
 * Drives an AI hunter that patrols random waypoints with a NavMeshAgent and fires in timed bursts.
 * After init copies the waypoints, Update waits out the blackout time. It then starts the run
 * animation, toggles shooting, and sends the agent onward once it reaches its current target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class HunterBot : PlayerController
{
    public void init(Transform hunterWaypoints)
    {
        _navMeshAgent.speed = _movementSpeed;
        _wayPoints = new List<Transform>();
        for (int i = 0; i < hunterWaypoints.childCount; i++)
        {
            _wayPoints.Add(hunterWaypoints.GetChild(i));
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        _blackoutTime -= Time.deltaTime;
        // The bot does nothing until the serialized blackout time counts down past zero.
        if (_blackoutTime > 0) return;

        StartRunning();
        checkShooting();
        UpdateAgent();
        
    }

    private void StartRunning()
    {
        if (_isRunning) return;
        _animator.SetBool("speed", _isRunning = true);
    }

    private void checkShooting()
    {
        // While shooting is on, a shot is tried every frame and shot() limits it by the fire rate.
        // Every 1 to 3 seconds the state flips, which gives alternating bursts and pauses. Because
        // _nextShot starts at 0, the first call turns shooting on at once.
        if (_isShooting) shot();
        if (Time.time < _nextShot) return;
        
        _nextShot = Time.time + UnityEngine.Random.Range(MinShot, MaxShot);
        _isShooting = !_isShooting;
    }

    private void UpdateAgent()
    {
        if (_wayPoints == null) return;

        // Within one unit of the destination, with no path being computed, the next waypoint is
        // chosen. Before any destination is set the remaining distance is zero, so the first call
        // starts the patrol.
        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= 1)
        {
            _navMeshAgent.SetDestination(nextWayPoint); 
        }
    }

    private void shot()
    {
        if (_isProp || Time.time < _lastFire + _fireRate) return;

        _audio.playSound(PlayerAudio.Sounds.shot);
        ObjectPooler.instance.getBotBullet(_bulletSpawner);
        _lastFire = Time.time;
    }

    private Vector3 nextWayPoint
    {
        get {
            // Up to 100 random draws look for an index other than the current one; with a single
            // waypoint no draw differs, so the same point is returned.
            for (int count = 0; count < 100;count++)
            {
                var idx = UnityEngine.Random.Range(0, _wayPoints.Count);
                if (idx == _wayPointIdx) continue;

                _wayPointIdx = idx;
                break;
            }

            return _wayPoints[_wayPointIdx].position;
        }
    }

    [SerializeField]
    private NavMeshAgent _navMeshAgent;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private float _blackoutTime;
    [SerializeField]
    private PlayerAudio _audio;

    private const float MinShot = 1;
    private const float MaxShot = 3;

    private float _shootTime;
    private float _nextShot;
    private bool _isShooting;
    private bool _isRunning;

    private List<Transform> _wayPoints;

    private int _wayPointIdx;
}
