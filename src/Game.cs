/*
 * Exposes the most recently awakened Game through a static field.
 */
using UnityEngine;

public class Game : MonoBehaviour 
{
    void Awake()
    {
        instance = this;
    }

    PlayerController _playerController;

    public static Game instance;
}
