// Stand-in of UnityEngine.Object.Instantiate for running the game without the engine: deep copy of a GameObject hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        public static Object Instantiate(Object original) => Clone(original, null, false, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, default);

        // The copy is built inert, placed, then activated (Awake/OnEnable where active in hierarchy).
        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Anything but a GameObject or a component, such as a ScriptableObject or a material,
            // is refused in this stub, whereas Unity's Instantiate clones those too.
            if (source is null) throw new NotSupportedException("The stand-in instantiates only GameObjects and components, not " + original.GetType().Name);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = HierarchyCopy.CopyInert(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldStays);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            Engine.Activate(copy);
            return map[original];
        }
    }

    internal static class HierarchyCopy
    {
        // Inert deep copy of a hierarchy; map receives every original GameObject and component with its copy.
        internal static GameObject CopyInert(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyNode(source, null, map, pairs);
            foreach ((Component src, Component dst) in pairs)
            {
                if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
                SerializedFields.CopyFields(src, dst, src.GetType(), map);
                SerializedFields.FillNulls(dst);
            }
            return root;
        }

        static GameObject CopyNode(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Transform st = src.transform;
            GameObject go = GameObject.CreateInert(src.name, st is RectTransform);
            Transform t = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            if (!src.activeSelf) go.SetActive(false);
            if (parent != null) t.SetParent(parent, false);
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform rs && t is RectTransform rt)
            {
                rt.anchorMin = rs.anchorMin;
                rt.anchorMax = rs.anchorMax;
                rt.pivot = rs.pivot;
                rt.sizeDelta = rs.sizeDelta;
                rt.anchoredPosition = rs.anchoredPosition;
            }
            map[src] = go;
            map[st] = t;
            var claimed = new List<Component> { t };
            foreach (Component c in src.GetComponents<Component>())
            {
                if (c is Transform) continue;
                Component d = AddInert(go, c.GetType(), claimed);
                map[c] = d;
                pairs.Add((c, d));
            }
            for (int i = 0; i < st.childCount; i++) CopyNode(st.GetChild(i).gameObject, t, map, pairs);
            return go;
        }

        // Reuses a component of exactly that type not claimed yet (added by [RequireComponent], or the
        // one a nested prefab already has), else adds one.
        internal static Component AddInert(GameObject go, Type type, List<Component> claimed)
        {
            foreach (Component c in go.GetComponents<Component>())
                if (c.GetType() == type && !claimed.Contains(c))
                {
                    claimed.Add(c);
                    return c;
                }
            Component added = go.AddComponentInert(type);
            claimed.Add(added);
            return added;
        }
    }
}
