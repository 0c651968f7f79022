// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), the members that the scripts
// call. Engine is the stand-in's own: it runs frames, plays the inspector and resets all for a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object copy() => (Object)MemberwiseClone();

        /// <summary>
        /// The copy is always switched on, while Unity's Instantiate keeps the active state of the
        /// original. This is what lets inactive prefab roots spawn live objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null) => Engine.clone(original, parent, true);

        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        /// <summary>
        /// Only a GameObject is accepted, and a component fails the cast, while Unity keeps a
        /// component's GameObject. Nothing checks for a root object either, as Unity does.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public string tag { get; set; }
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Activation only runs Awake. This stub never sends OnEnable or OnDisable, which Unity
            // calls here.
            Engine.awaken(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.awaken(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            // The coroutine starts even on an inactive object, where Unity refuses with an error.
            Engine.advance(coroutine);
            return coroutine;
        }

        public static void print(object message) => Debug.Log(message);
    }

    // Position and rotation are kept local to the parent, so children move with it.
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;

        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public int childCount => children.Count;

        public Vector3 position
        {
            // Parent scale is left out, so unlike in Unity, localScale changes no world position.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Transform GetChild(int index) => children[index];

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }

        public void SetParent(Transform newParent)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            attach(newParent);
            (position, rotation) = (worldPosition, worldRotation);
        }

        internal void attach(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double until;
    }

    public class WaitForEndOfFrame;

    public class WaitForSeconds(float seconds)
    {
        internal readonly float seconds = seconds;
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("warning: " + message);

        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new();

        public static int GetInt(string key) => values.GetValueOrDefault(key);

        public static void SetInt(string key, int value) => values[key] = value;
    }

    public class SerializeField : Attribute;

    public class Header(string header) : Attribute;

    public class Space : Attribute;

    public class Tooltip(string tooltip) : Attribute;

    public static class Engine
    {
        // The scenes that SceneManager.LoadScene builds, by index.
        public static readonly Dictionary<int, Action> Scenes = new();

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> doomed = new();
        internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static double time;
        private static HashSet<(SphereCollider, SphereCollider)> _contacts = new();
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Plays the inspector: sets a serialized field, private and inherited ones too.
        public static void Set(Object target, string field, object value) => fields(target.GetType()).First(f => f.Name == field).SetValue(target, value);

        public static void Reset()
        {
            objects.ToList().ForEach(kill);
            doomed.Clear();
            invokes.Clear();
            coroutines.Clear();
            _contacts.Clear();
            time = Time.frameCount = 0;
            PlayerPrefs.values.Clear();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.reset();
            PhotonNetwork.reset();
        }

        public static void Tick(int frames = 1, float deltaTime = 0.02f)
        {
            for (int frame = 0; frame < frames; frame++)
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime;
                time += deltaTime;
                foreach (var behaviour in live().Where(b => !b.started))
                {
                    behaviour.started = isLive(behaviour);
                    if (behaviour.started) call(behaviour, "Start");
                }
                // FixedUpdate runs once per frame with that frame's step, not on Unity's separate
                // fixed clock.
                send("FixedUpdate");
                physics(deltaTime);
                send("Update");
                foreach (var invoke in invokes.Where(i => i.time <= time).ToList())
                {
                    invokes.Remove(invoke);
                    if (!invoke.owner.destroyed) call(invoke.owner, invoke.method);
                }
                coroutines.Where(c => Time.frameCount > c.frame && time >= c.until).ToList().ForEach(advance);
                send("LateUpdate");
                doomed.ToList().ForEach(kill);
                doomed.Clear();
            }
        }

        internal static void advance(Coroutine coroutine)
        {
            // A coroutine ends only when its owner is destroyed or its routine finishes, while
            // Unity also stops it when the GameObject is deactivated. Here WaitForEndOfFrame waits
            // for the next frame, just like yield null.
            if (coroutine.owner.destroyed || !coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = Time.frameCount;
            coroutine.until = coroutine.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        internal static void awaken(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (var component in gameObject.components.ToList().Where(c => !c.awoken))
            {
                component.awoken = true;
                call(component, "Awake");
            }
            gameObject.transform.children.ToList().ForEach(child => awaken(child.gameObject));
        }

        // Copies a hierarchy; references inside it point at the copies, others are kept.
        internal static GameObject clone(GameObject original, Transform parent, bool activate)
        {
            var copies = new Dictionary<Object, Object>();
            var copy = copyTree(original, copies);
            copy.name += "(Clone)";
            copy.transform.attach(parent);
            Object remap(Object o) => o is null ? null : copies.GetValueOrDefault(o, o);
            foreach (var component in copies.Values.OfType<MonoBehaviour>())
            {
                foreach (var field in fields(component.GetType()))
                {
                    var value = field.GetValue(component);
                    if (value is Object[] array)
                    {
                        array = (Object[])array.Clone();
                        for (int i = 0; i < array.Length; i++) array[i] = remap(array[i]);
                        field.SetValue(component, array);
                    }
                    else if (value is Object reference) field.SetValue(component, remap(reference));
                }
            }
            if (activate) copy.SetActive(true);
            return copy;
        }

        private static GameObject copyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Skip(1))
            {
                var componentCopy = (Component)component.copy();
                componentCopy.gameObject = copy;
                componentCopy.awoken = componentCopy.started = false;
                copy.components.Add(componentCopy);
                copies[component] = componentCopy;
            }
            original.transform.children.ForEach(child => copyTree(child.gameObject, copies).transform.attach(copy.transform));
            return copy;
        }

        /// <summary>
        /// Destroying sends no OnDestroy, unlike Unity.
        /// </summary>
        internal static void kill(Object target)
        {
            target.destroyed = true;
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)target;
            gameObject.transform.children.ToList().ForEach(child => kill(child.gameObject));
            gameObject.transform.attach(null);
            gameObject.components.ForEach(c => c.destroyed = true);
            objects.Remove(gameObject);
        }

        private static void physics(float deltaTime)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.position += body.velocity * deltaTime;
            }
            foreach (var agent in Object.FindObjectsOfType<AI.NavMeshAgent>().Where(a => a.enabled))
            {
                agent.move(deltaTime);
            }
            var colliders = Object.FindObjectsOfType<SphereCollider>();
            // Trigger contacts need only one trigger among two overlapping spheres, while Unity
            // also requires a Rigidbody on one of the two objects.
            var contacts = colliders.SelectMany((a, i) => colliders.Skip(i + 1).Where(b => (a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject
                && (a.transform.position - b.transform.position).magnitude <= a.radius + b.radius).Select(b => (a, b))).ToHashSet();
            foreach (var (a, b) in contacts.Union(_contacts).ToList())
            {
                var message = !contacts.Contains((a, b)) ? "OnTriggerExit" : _contacts.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                sendTo(a.gameObject, message, b);
                sendTo(b.gameObject, message, a);
            }
            _contacts = contacts;
        }

        private static void sendTo(GameObject gameObject, string message, Collider other)
        {
            gameObject.components.OfType<MonoBehaviour>().Where(isLive).ToList().ForEach(b => call(b, message, other));
        }

        private static void send(string message)
        {
            foreach (var behaviour in live().Where(b => b.started))
            {
                if (isLive(behaviour)) call(behaviour, message);
            }
        }

        private static MonoBehaviour[] live() => Object.FindObjectsOfType<MonoBehaviour>();

        private static bool isLive(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static IEnumerable<FieldInfo> fields(Type type) => type == null ? [] : type.GetFields(Members).Concat(fields(type.BaseType));

        // Finds a method by name as Unity does, private ones too, the most derived declaration winning.
        internal static MethodInfo method(Type type, string name) =>
            type == null ? null : type.GetMethods(Members).FirstOrDefault(m => m.Name == name) ?? method(type.BaseType, name);

        internal static void call(Object target, string name, params object[] args) => method(target.GetType(), name)?.Invoke(target, args);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is replaced at once, and the new objects exist when this returns, while Unity
        /// finishes a LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.objects.Where(o => o.transform.parent == null && !o.kept).ToList().ForEach(Engine.kill);
            Engine.Scenes[sceneBuildIndex]();
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.gameObject.kept))
            {
                Engine.call(behaviour, "OnLevelWasLoaded", sceneBuildIndex);
            }
        }
    }
}
