// Stand-in for the Unity engine: objects, components, transforms and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Live(o) is not null;
        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => Engine.Root(target as GameObject ?? ((Component)target).gameObject).persistent = true;
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool persistent;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Depth first, this object included; inactive objects are left out, as in Unity.
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public bool CompareTag(string tag) => this.tag == tag;
        /// <summary>
        /// Only an exact name matches here. Unity's GameObject.Find also reads a name containing
        /// '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// A tag that no object carries gives an empty array here. Unity throws for a tag that is
        /// not defined in its tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float time;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Setting the parent keeps the local values.
        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter does the opposite: it keeps the world position, rotation and
            // scale and recomputes the local values.
            set
            {
                if (parentTransform is null) Engine.roots.Remove(gameObject); else parentTransform.children.Remove(this);
                parentTransform = value;
                if (value is null) Engine.roots.Add(gameObject); else value.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent is null ? value : Vector3.Scale(parent.rotation.inverse * (value - parent.position), Inverse(parent.lossyScale));
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : parent.rotation.inverse * value;
        }

        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        static Vector3 Inverse(Vector3 s) => new Vector3(1 / s.x, 1 / s.y, 1 / s.z);

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        /// <summary>
        /// Only direct children are searched here, by exact name. Unity's Transform.Find also
        /// follows a path with '/' down to grandchildren.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAs : Attribute { public FormerlySerializedAs(string oldName) { } }
}
