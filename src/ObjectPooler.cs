/*
 * Hands out bullets from two pools, one per prefab. It reuses any copy that is switched off and
 * instantiates a new child of the pooler only when none is. Each bullet is placed and aimed at the
 * spawner, given speed along its forward axis, and switched off again by a coroutine after its
 * life time, which returns it to the pool. instance is set in Awake, so callers need the pooler
 * awake first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each kind of bullet has its pool under this object; a bullet goes back when its life time ends.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler instance;

    private void Awake()
    {
        instance = this;
    }

    public GameObject getBullet(Transform spawner)
    {
        return fire(_bullets, _bulletPrefab, spawner);
    }

    public GameObject getBotBullet(Transform spawner)
    {
        return fire(_botBullets, _botBulletPrefab, spawner);
    }

    private GameObject fire(List<GameObject> pool, GameObject prefab, Transform spawner)
    {
        // With three bullets where the second is off, that one is reused; with all three flying, a
        // fourth is made.
        var bullet = pool.FirstOrDefault(o => !o.activeSelf);
        if (bullet == null)
        {
            bullet = Instantiate(prefab, transform);
            pool.Add(bullet);
        }

        bullet.transform.position = spawner.position;
        bullet.transform.rotation = spawner.rotation;
        bullet.GetComponent<Rigidbody>().velocity = spawner.forward * _bulletSpeed;
        bullet.SetActive(true);
        StartCoroutine(deactivateC(bullet));
        return bullet;
    }

    private IEnumerator deactivateC(GameObject bullet)
    {
        yield return new WaitForSeconds(_bulletLifeTime);
        bullet.SetActive(false);
    }

    [SerializeField]
    private GameObject _bulletPrefab;
    [SerializeField]
    private GameObject _botBulletPrefab;
    [SerializeField]
    private float _bulletSpeed = 20;
    [SerializeField]
    private float _bulletLifeTime = 2;

    private readonly List<GameObject> _bullets = new();
    private readonly List<GameObject> _botBullets = new();
}
