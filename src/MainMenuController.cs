/*
 * Shows the stored mute preference on the toggle and saves each change as 1 or 0 under IsMuted.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

    [SerializeField]
    private Toggle _muteToggle;

    void Start () 
    {
        _muteToggle.isOn = PlayerPrefs.GetInt("IsMuted") > 0;
        _muteToggle.onValueChanged.AddListener(isMuted =>
        {
            PlayerPrefs.SetInt("IsMuted", isMuted ? 1 : 0);
        });
    }
}
