// Stand-in of UnityEngine.Object for running the game without the engine: names, destroyed-is-null, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextInstanceID;
        readonly int m_InstanceID = ++s_NextInstanceID;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_PendingDestroy;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public override int GetHashCode() { return m_InstanceID; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
        public override string ToString() { return name; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Destroyed at the end of the frame (or t scaled seconds later); until then the object still works.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj) || (obj.m_PendingDestroy && t <= 0f)) return;
            if (t <= 0f) obj.m_PendingDestroy = true;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target) { } // one scene only: nothing is unloaded

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        // Live scene objects on active GameObjects; Behaviours only when enabled.
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return Engine.SceneObjects.Where(g => g.activeInHierarchy).ToArray();
            return Engine.AllComponents<Component>().Where(type.IsInstanceOfType).ToArray();
        }
    }
}
