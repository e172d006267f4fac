// Stand-in of UnityEngine.GameObject for running the game without the engine: components, activation, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>(); // Transform first, then in the order added
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset; // inert: part of a prefab asset or of a copy being built; no lifecycle, not in the scene

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            AddComponentInert(rect ? typeof(RectTransform) : typeof(Transform));
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        GameObject(bool rectTransform, string name)
        {
            m_IsAsset = true;
            this.name = name;
            AddComponentInert(rectTransform ? typeof(RectTransform) : typeof(Transform));
        }
        internal static GameObject CreateInert(string name, bool rectTransform) { return new GameObject(rectTransform, name); }

        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any int is stored here, unlike Unity, which reports an error for a layer outside the
        /// range 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); } }
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentInert(componentType);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        internal Component AddComponentInert(Type t)
        {
            if (t == typeof(Transform) && m_Transform != null) return m_Transform;
            if (t == typeof(RectTransform) && m_Transform is RectTransform) return m_Transform;
            var c = (Component)Activator.CreateInstance(t, true);
            c.m_GameObject = this;
            if (c is Transform tr)
            {
                if (m_Transform != null) tr.ReplaceTransform(m_Transform);
                m_Transform = tr;
                if (m_Components.Count > 0) m_Components[0] = tr; else m_Components.Add(tr);
            }
            else m_Components.Add(c);
            Engine.Changed();
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in m_Components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }
        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(m_Components.OfType<T>());
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.m_GameObject.CollectInChildren(found, includeInactive);
        }

        // Active scene objects only; "a/b" is a path down the hierarchy, a leading '/' means "a" is a root.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.m_Transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < 0 && (!name.StartsWith("/") || t.m_Parent == null)) return go;
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Mesh mesh = Mesh.InternalPrimitive(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>().size = Vector3.one; break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>().radius = 0.5f; break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
            }
            return go;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Require(SendMessageInternal(methodName, value, false), methodName, options);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent) found |= t.m_GameObject.SendMessageInternal(methodName, value, false);
            Require(found, methodName, options);
        }
        static void Require(bool found, string methodName, SendMessageOptions options)
        {
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method on every MonoBehaviour of this object (disabled ones too unless onlyEnabled); true if one had it.
        internal bool SendMessageInternal(string name, object arg, bool onlyEnabled)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && (!onlyEnabled || mb.enabled))
                    found |= Engine.Call(mb, name, arg, true);
            return found;
        }
    }
}
