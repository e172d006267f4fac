// Stand-in of Unity's serialisation rules for running the game without the engine: which fields are serialised, deep copies, type lookup by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;
        static readonly Assembly engine = typeof(Object).Assembly;

        // The engine's own base types keep lifecycle and owner state: they are never copied field by field.
        internal static bool IsCore(Type t) =>
            t == typeof(Object) || t == typeof(GameObject) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);

        internal static bool IsBuiltIn(Type t) => t.Assembly == engine;

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Unity: public (not [NonSerialized], not readonly) or [SerializeField], of a serialisable type.
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsLiteral && (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), true)) &&
            IsSerializableType(f.FieldType);

        internal static bool IsSerializableType(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && IsSerializableType(e);
            }
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (IsBuiltIn(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly &&
                   !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        // Built-in (stand-in) types keep their state in plain fields: all are copied but delegates and
        // collections other than arrays and List<T>, which keep the fresh instance's value.
        static bool CopiesAsBuiltIn(Type t) =>
            !typeof(Delegate).IsAssignableFrom(t) &&
            (t.IsValueType || t == typeof(string) || t == typeof(object) || t.IsArray || IsList(t) || typeof(Object).IsAssignableFrom(t) || IsSerializableType(t));

        internal static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, nonPublic: true)
                : RuntimeHelpers.GetUninitializedObject(t);

        // Copies the state of src into dst (same type), walking base types down to the engine's core types.
        // Built-in levels: every field; game levels: the serialised fields. Objects found in map are remapped.
        internal static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
            {
                bool builtIn = IsBuiltIn(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (builtIn ? CopiesAsBuiltIn(f.FieldType) : IsSerialized(f))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object c) ? c : o;
                case string: case ValueType: return v;
                case Delegate: return null; // runtime listeners are not copied (as Unity)
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList l when IsList(v.GetType()):
                    IList list = (IList)Create(v.GetType());
                    foreach (object item in l) if (!(item is Delegate)) list.Add(CopyValue(item, map, depth + 1));
                    return list;
            }
            if (depth >= MaxDepth) return null;
            object copy = Create(v.GetType());
            CopyFields(v, copy, v.GetType(), map, depth + 1);
            return copy;
        }

        // Unity's serialiser never leaves a serialised string, array, List or plain class null.
        internal static void FillNulls(Component c)
        {
            for (Type t = c.GetType(); !IsCore(t) && !IsBuiltIn(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (IsSerialized(f)) f.SetValue(c, Fill(f.GetValue(c), f.FieldType, 0));
        }

        static object Fill(object v, Type t, int depth)
        {
            if (t == typeof(string)) return v ?? "";
            if (depth >= MaxDepth || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return v;
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array a = (Array)v ?? Array.CreateInstance(e, 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(Fill(a.GetValue(i), e, depth + 1), i);
                return a;
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                IList l = (IList)(v ?? Create(t));
                for (int i = 0; i < l.Count; i++) l[i] = Fill(l[i], e, depth + 1);
                return l;
            }
            v ??= Create(t);
            for (Type b = v.GetType(); b != null && b != typeof(object) && !IsBuiltIn(b); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(Declared))
                    if (IsSerialized(f)) f.SetValue(v, Fill(f.GetValue(v), f.FieldType, depth + 1));
            return v;
        }

        // Type by full name or simple name, among the engine and the assemblies that reference it.
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static bool referencesLoaded;

        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out Type found)) return found;
            found = Search(name);
            if (found == null && !referencesLoaded)
            {
                referencesLoaded = true;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList())
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
                found = Search(name);
            }
            if (found == null) throw new TypeLoadException("No type named \"" + name + "\"");
            return typeCache[name] = found;
        }

        static Type Search(string name)
        {
            var byName = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || a != engine && !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    if (t.FullName == name || t.FullName?.Replace('+', '.') == name) return t;
                    if (t.Name == name) byName.Add(t);
                }
            }
            if (byName.Count <= 1) return byName.FirstOrDefault();
            List<Type> components = byName.Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            if (components.Count == 1) return components[0];
            throw new AmbiguousMatchException("Several types named \"" + name + "\": use the full name");
        }
    }
}
