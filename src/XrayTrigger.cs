/*
 * Switches a mesh to an x-ray material while the local human player is inside its trigger, and
 * back to the standard material when they leave.
 */
using UnityEngine;

public class XrayTrigger : Photon.PunBehaviour
{
    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player") || other.GetComponent<PlayerController>() != PlayerController.LocalPlayerInstance) return;
        if (other.GetComponent<PlayerController>().IsBot) return;

        // sharedMaterial assigns the material asset directly, so no per-renderer copy is made.
        _renderer.sharedMaterial = _standardMaterial;
    }

    private void OnTriggerStay(Collider other)
    {
        if (!other.CompareTag("Player" )) return;
        // Other players and bots are ignored, so only the local player's view changes.
        if (other.GetComponent<PlayerController>() != PlayerController.LocalPlayerInstance) return;
        if (other.GetComponent<PlayerController>().IsBot) return;

        _renderer.sharedMaterial = _xrayMaterial;
    }

    [SerializeField]
    private Material _xrayMaterial;
    [SerializeField]
    private Material _standardMaterial;

    [SerializeField]
    private MeshRenderer _renderer;
}
