// Stand-in for the Unity engine: objects, components, the transform hierarchy and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Copies the object tree with new copies of its components and materials; the copy's
        /// behaviours wake at once.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject copy = Clone((GameObject)original);
            copy.name = original.name + "(Clone)";
            // Awake runs inside Instantiate for each not-yet-woken behaviour under the copy that
            // is active in the hierarchy, as in Unity, but OnEnable is never called here.
            foreach (MonoBehaviour behaviour in Player.Behaviours.ToArray())
            {
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy && behaviour.transform.IsUnder(copy.transform))
                {
                    Player.Wake(behaviour);
                }
            }
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Clone(GameObject source)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    // Copy is MemberwiseClone, so a field of a copied component still refers to
                    // the original's objects; Unity points references inside the cloned hierarchy
                    // at the matching clones.
                    copy.Attach(component.Copy());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject).transform.SetParentLocal(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// A GameObject goes with its children and components; null does nothing.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                // Destruction happens at once and OnDestroy is never called, while Unity waits
                // until the end of the frame and then calls OnDestroy.
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
                gameObject.transform.SetParentLocal(null);
                Player.Objects.Remove(gameObject);
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Empty here; in Unity it keeps the object when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        static bool IsNull(Object obj)
        {
            return (object)obj == null || obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Player.Objects.Add(this);
        }

        internal bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour && Player.Objects.Contains(this))
            {
                Player.Behaviours.Add((MonoBehaviour)component);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        /// <summary>
        /// Only active objects of the scene are found.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Player.Objects.Find(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it calls neither OnEnable nor OnDisable, which Unity does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Player.StartCoroutine(this, (IEnumerator)Player.Call(this, methodName), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Player.StopCoroutines(this, methodName);
        }

        public void SendMessage(string methodName)
        {
            // A method that no component has is skipped silently; Unity's SendMessage by default
            // logs an error when nothing receives it.
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour)
                {
                    Player.Call((MonoBehaviour)component, methodName);
                }
            }
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal string Name;
        internal IEnumerator Routine;
        internal int ResumeFrame;
        internal double ResumeTime;
        internal WWW Request;
        internal bool Done;
    }

    /// <summary>
    /// World position is the parents' positions plus the local one; rotations do not compose.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        /// <summary>
        /// Setting the parent keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 world = position;
                SetParentLocal(value);
                position = world;
            }
        }

        internal void SetParentLocal(Transform parent)
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        internal bool IsUnder(Transform root)
        {
            return this == root || (_parent != null && _parent.IsUnder(root));
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Takes "a/b" paths and finds inactive children too.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.Find(c => c.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }
    }
}
