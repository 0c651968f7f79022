using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local player's on-screen UI: the swaps left.
/// </summary>
public class TruePlayerUI : MonoBehaviour
{
    public void SetTarget(PlayerController target)
    {
        _target = target;
    }

    public void setSwaps(int swaps)
    {
        _swapsText.text = swaps.ToString();
    }

    [SerializeField]
    private Text _swapsText;

    private PlayerController _target;
}
