/*
 * Moves an AI prop to its assigned hiding spot and, once within one unit of it, performs a single
 * swap through SwapController.
 */
using UnityEngine;
using UnityEngine.AI;

public class PropBot : PlayerController
{
    public void init(Vector3 swapPosition)
    {
        _navMeshAgent.speed = _movementSpeed;
        _navMeshAgent.SetDestination(swapPosition);
        _isInited = true;
    }

    private void Update()
    {
        // Nothing runs before init, and after its one swap the bot stays idle.
        if (!_isInited || _isSwaped) return;

        if (!_navMeshAgent.pathPending && _navMeshAgent.remainingDistance <= 1)
        {
            Swap();
        }
    }

    private void Swap()
    {
        _isSwaped = true;
        _swapController.swap();
    }
 
    [SerializeField]
    private NavMeshAgent _navMeshAgent;

    private bool _isInited;
    private bool _isSwaped;
}
