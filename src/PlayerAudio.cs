using UnityEngine;

/// <summary>
/// Plays a player's sound effects on its AudioSource.
/// </summary>
public class PlayerAudio : MonoBehaviour
{
    public enum Sounds
    {
        shot,
        swap
    }

    public void playSound(Sounds sound)
    {
        _audioSource.PlayOneShot(sound == Sounds.shot ? _shotClip : _swapClip);
    }

    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _shotClip;
    [SerializeField]
    private AudioClip _swapClip;
}
