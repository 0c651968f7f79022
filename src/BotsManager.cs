/*
 * Spawns networked hunter and prop bots near one fixed point and hands each bot its navigation
 * targets. Hunters get the whole waypoint set to patrol, while each prop gets a random hiding spot
 * and is counted in NetGameManager.
 */
using ExitGames.UtilityScripts;
using UnityEngine;

public class BotsManager : MonoBehaviour 
{
    public void createBots(int propsCount, int huntersCount)
    {
        print("prop bots: " + propsCount + " hunt bots: " + huntersCount);
        for (int count = 0; count < huntersCount; count++)
        {
            // Hunters spread within ±2.5 units on X and Z around the spawn point and face a random
            // yaw; PhotonNetwork.Instantiate finds the prefab by its name.
            var offset = new Vector3(Random.Range(-2.5f, 2.5f), 0, Random.Range(-2.5f, 2.5f));
            var rotation = Quaternion.Euler(new Vector3(0, Random.Range(0f, 360f), 0));
            var instance = PhotonNetwork.Instantiate(_botHunter.name,
                new Vector3(-11.84f, 0, 0.64f) + offset, rotation, 0);

            instance.GetComponent<HunterBot>().init(_hunterWaypoints);
        }

        for (int count = 0; count < propsCount; count++)
        {
            var offset = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));

            // Any child of the swapables root can be picked, so several props may head for the
            // same spot.
            var hidingSpot = _swapables.GetChild(Random.Range(0, _swapables.childCount));

            var instance = PhotonNetwork.Instantiate(_botProp.name, new Vector3(-11.84f, 0, 0.64f) + offset, Quaternion.identity, 0);
            instance.GetComponent<PropBot>().init(hidingSpot.position);
            FindObjectOfType<NetGameManager>().increasePropCount();
        }
    }

    [SerializeField] private GameObject _botProp;
    [SerializeField] private GameObject _botHunter;

    [Header("Navigation")]
    [SerializeField] private Transform _hunterWaypoints;
    [SerializeField] private Transform _swapables;
}
