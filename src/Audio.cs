/*
 * Disables the music source at load whenever the stored IsMuted preference is 1 or more.
 */
using UnityEngine;

public class Audio : MonoBehaviour 
{
    void Awake()
    {
        _musicSource.enabled = PlayerPrefs.GetInt("IsMuted") < 1;
    }

    [SerializeField]
    private AudioSource _musicSource;
}
