// Stand-in for the Unity engine's Object and GameObject: written from the game's calls, with the
// behaviour Unity documents (deferred Destroy, Instantiate as a deep copy, active state, tags,
// SendMessage). Blank placeholder prefabs grow the children and components the code looks up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int s_lastId;
        [SerializeField] private string m_name = "";
        private readonly int m_id = System.Threading.Interlocked.Increment(ref s_lastId);
        internal bool m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>Unique; a newer object has a higher id.</summary>
        public int GetInstanceID() { return m_id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return GetInstanceID(); }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null);
            if (original is Component c) return c.gameObject.Clone(null).GetComponent(c.GetType());
            return original;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original, Transform parent)
        {
            Object copy = Instantiate(original);
            GameObject go = copy is GameObject g ? g : (copy as Component)?.gameObject;
            if (go != null) go.transform.SetParent(parent, false);
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            if (copy is GameObject go) go.transform.position = position;
            return copy;
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            FrameLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) FrameLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in FrameLoop.AllSceneObjects())
            {
                T c = go.activeInHierarchy ? go.GetExistingComponent(typeof(T)) as T : null;
                if (c != null) return c;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;        // a prefab asset: not in the scene
        internal bool m_placeholder;  // part of a blank placeholder prefab
        internal bool m_wasActive;    // active in hierarchy as last propagated
        private Transform m_transform;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool asset = false, bool placeholder = false)
        {
            this.name = name;
            m_asset = asset;
            m_placeholder = placeholder;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!m_asset) FrameLoop.AddRoot(this);
            m_wasActive = activeInHierarchy;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public bool isStatic { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                if (m_asset || m_destroyed || !m_activeSelf) return false;
                Transform p = m_transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            FrameLoop.PropagateActive(this);
        }

        internal Component GetExistingComponent(Type type)
        {
            foreach (Component c in m_components)
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }

        static bool CanAdd(Type t)
        {
            return !t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t)
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && !typeof(Transform).IsAssignableFrom(t)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>The component of the type; in a placeholder tree a missing one is added, as
        /// the real prefab would have held it.</summary>
        public Component GetComponent(Type type)
        {
            Component c = GetExistingComponent(type);
            if (c == null && m_placeholder && !m_destroyed && CanAdd(type)) c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            return m_components.FirstOrDefault(c => c.GetType().Name == type && !c.m_destroyed);
        }

        public T[] GetComponents<T>() { return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
            if (found == null && m_placeholder) found = GetComponent<T>();
            return found;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.m_children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponents<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return GetExistingComponent(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            c.name = name;
            m_components.Add(c);
            FrameLoop.ComponentAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>By class name (the engine's, then the game's).</summary>
        public Component AddComponent(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .Where(t => t.Name == className && typeof(Component).IsAssignableFrom(t))
                .OrderBy(t => t.Assembly == typeof(GameObject).Assembly ? 0 : 1).FirstOrDefault();
            return type == null ? null : AddComponent(type);
        }

        public override string name
        {
            get { return base.name; }
            set { base.name = value; foreach (Component c in m_components) c.SetNameOnly(value); }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && !c.m_destroyed) received |= FrameLoop.Invoke(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
        {
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in transform.m_children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, options);
        }

        /// <summary>An active object by name, or by path from a root when the name holds '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                foreach (GameObject root in FrameLoop.Roots())
                {
                    if (root.name != first || !root.activeInHierarchy) continue;
                    if (path == first) return root;
                    Transform t = root.transform.FindExisting(path.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return FrameLoop.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return FrameLoop.AllSceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>A deep copy of this object and its children, in the scene.</summary>
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) ((Component)pair.Value).CopyFieldsFrom(src, map);
            FrameLoop.AddRoot(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (GameObject go in copy.SelfAndDescendants())
                foreach (Component c in go.m_components) c.name = go.name;
            copy.m_wasActive = false;
            FrameLoop.PropagateActive(copy);
            return copy;
        }

        GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, transform is RectTransform, true, m_placeholder);
            copy.m_asset = false;
            copy.tag = tag;
            copy.layer = layer;
            copy.m_activeSelf = m_activeSelf;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyLocal(transform);
            foreach (Component c in m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in transform.m_children)
            {
                GameObject cg = child.gameObject.CloneTree(map);
                cg.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(cg.transform);
            }
            return copy;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.m_children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants()) yield return g;
        }

        internal void ReplaceTransform(Transform t)
        {
            m_components[m_components.IndexOf(m_transform)] = t;
            m_transform = t;
        }
    }
}
