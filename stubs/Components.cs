// Stand-in for Unity's built-in components (UnityEngine, UnityEngine.UI, UnityEngine.AI): bodies, sphere
// colliders, renderer, animator, audio that prints its clips, Toggle and Text, and a NavMeshAgent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// This is a stored value only: Engine's physics step adds it to the position each frame
        /// with no gravity, while Unity's Rigidbody uses gravity by default.
        /// </summary>
        public Vector3 velocity { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = .5f;
    }

    public class Material(string name) : Object
    {
        public override string name { get; set; } = name;
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> _bools;

        /// <summary>
        /// Any name is stored here, while Unity's Animator keeps only the parameters its controller
        /// defines and warns about others.
        /// </summary>
        public void SetBool(string name, bool value) => (_bools ??= new Dictionary<string, bool>())[name] = value;

        public bool GetBool(string name) => _bools?.GetValueOrDefault(name) ?? false;
    }

    public class AudioClip(string name) : Object
    {
        public override string name { get; set; } = name;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("sound: " + clip.name);
    }
}

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        private bool _isOn;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        // A new value fires the onValueChanged listeners.
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.listeners?.Invoke(value);
            }
        }

        public class ToggleEvent
        {
            internal Action<bool> listeners;

            public void AddListener(Action<bool> call) => listeners += call;
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}

namespace UnityEngine.AI
{
    // With no navigation mesh it goes straight to its destination at speed, facing it.
    public class NavMeshAgent : Behaviour
    {
        private Vector3? _destination;
        private int _pathFrame;

        public float speed { get; set; }

        // A path is ready two frames after it is asked for.
        public bool pathPending => Time.frameCount < _pathFrame;

        public float remainingDistance => _destination.HasValue && !pathPending ? (_destination.Value - transform.position).magnitude : 0;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _pathFrame = Time.frameCount + 2;
            return true;
        }

        internal void move(float deltaTime)
        {
            var way = _destination.GetValueOrDefault(transform.position) - transform.position;
            if (pathPending || way.magnitude <= 0) return;
            transform.rotation = Quaternion.Euler(0, Mathf.Atan2(way.x, way.z) * Mathf.Rad2Deg, 0);
            transform.position += way * Math.Min(1, speed * deltaTime / way.magnitude);
        }
    }
}
