/*
 * Follows a target at the offset it has at Start, without rotating; init must set the target
 * before Start runs.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public void init(Transform target)
    {
        _target = target;
    }

    private void Start()
    {
        _offset = _target.position - transform.position;
    }

    private void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }
        transform.position = _target.position - _offset;
    }

    private Vector3 _offset;
    private Transform _target;
}
