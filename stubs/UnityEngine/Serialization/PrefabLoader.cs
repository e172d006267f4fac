// Stand-in of Unity's prefab assets for running the game without the engine: a .prefab file is JSON (shape in /work/contract.md) built into an inert GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        static readonly JsonDocumentOptions jsonOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static readonly HashSet<string> building = new HashSet<string>();
        static readonly string[] nodeKeys = { "prefab", "name", "active", "tag", "layer", "static", "pos", "rot", "scale", "rect", "components", "children" };

        sealed class Context
        {
            public string path;
            public GameObject root;
            public readonly List<(Component, JsonElement)> components = new List<(Component, JsonElement)>();
            public Exception Error(string message) => new InvalidDataException("Prefab \"" + path + "\": " + message);
        }

        // Builds the hierarchy (pass 1), hands the root to `built` (the Resources cache, so that references
        // back to this prefab resolve), then sets the component fields (pass 2, all paths now exist).
        internal static GameObject Load(string path, string file, Action<GameObject> built)
        {
            if (!building.Add(path)) throw new InvalidDataException("Prefab \"" + path + "\" contains itself");
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), jsonOptions);
                var ctx = new Context { path = path };
                ctx.root = BuildNode(doc.RootElement, null, ctx);
                ctx.root.name = Path.GetFileName(path);
                built(ctx.root);
                foreach ((Component c, JsonElement json) in ctx.components)
                {
                    foreach (JsonProperty p in json.EnumerateObject())
                        try { if (p.Name != "type") SetMember(c, p.Name, p.Value, ctx); }
                        catch (Exception e) when (!(e is InvalidDataException))
                        {
                            throw ctx.Error(c.GetType().Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
                        }
                    SerializedFields.FillNulls(c);
                }
                return ctx.root;
            }
            catch (Exception e) when (!(e is InvalidDataException))
            {
                throw new InvalidDataException("Prefab \"" + path + "\": " + (e.InnerException ?? e).Message, e);
            }
            finally { building.Remove(path); }
        }

        static GameObject BuildNode(JsonElement n, Transform parent, Context ctx)
        {
            foreach (JsonProperty p in n.EnumerateObject())
                if (!nodeKeys.Contains(p.Name)) throw ctx.Error("unknown key \"" + p.Name + "\"");
            GameObject go = n.TryGetProperty("prefab", out JsonElement prefab)
                ? HierarchyCopy.CopyInert(LoadPrefab(prefab.GetString(), ctx), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance))
                : GameObject.CreateInert("GameObject", n.TryGetProperty("rect", out _));
            Transform t = go.transform;
            if (parent != null) t.SetParent(parent, false);
            if (n.TryGetProperty("name", out JsonElement name)) go.name = name.GetString();
            if (n.TryGetProperty("active", out JsonElement active)) go.SetActive(active.GetBoolean());
            if (n.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (n.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (n.TryGetProperty("static", out JsonElement isStatic)) go.isStatic = isStatic.GetBoolean();
            if (n.TryGetProperty("pos", out JsonElement pos)) t.localPosition = (Vector3)Read(pos, typeof(Vector3), null, ctx);
            if (n.TryGetProperty("rot", out JsonElement rot)) t.localRotation = Quaternion.Euler((Vector3)Read(rot, typeof(Vector3), null, ctx));
            if (n.TryGetProperty("scale", out JsonElement scale)) t.localScale = (Vector3)Read(scale, typeof(Vector3), null, ctx);
            if (n.TryGetProperty("rect", out JsonElement rect))
            {
                if (!(t is RectTransform rt)) throw ctx.Error("\"rect\" on " + go.name + ", which has no RectTransform");
                foreach (JsonProperty p in rect.EnumerateObject().OrderBy(p => p.Name.StartsWith("anchor") || p.Name == "pivot" ? 0 : 1))
                    SetMember(rt, p.Name, p.Value, ctx);
            }
            if (n.TryGetProperty("components", out JsonElement components))
            {
                var claimed = new List<Component> { t };
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = SerializedFields.FindType(c.GetProperty("type").GetString());
                    if (!typeof(Component).IsAssignableFrom(type)) throw ctx.Error(type.Name + " is not a component");
                    ctx.components.Add((HierarchyCopy.AddInert(go, type, claimed), c));
                }
            }
            if (n.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray()) BuildNode(c, go.transform, ctx); // (a RectTransform component may have replaced t)
            return go;
        }

        // A Resources path, or a project path "Assets/.../X[.prefab]" (a prefab outside Resources, as the editor references it).
        static GameObject LoadPrefab(string path, Context ctx) =>
            (path.StartsWith("Assets/") ? UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(path.EndsWith(".prefab") ? path : path + ".prefab")
                : Resources.Load(path, typeof(GameObject)) as GameObject)
            ?? throw ctx.Error("no prefab \"" + path + "\" in Resources");

        // A field (public or private) or a property, looked up from the most derived type down.
        static void SetMember(object target, string name, JsonElement value, Context ctx)
        {
            for (Type b = target.GetType(); b != null; b = b.BaseType)
            {
                FieldInfo f = b.GetField(name, SerializedFields.Declared);
                if (f != null)
                {
                    f.SetValue(target, Read(value, f.FieldType, f.GetValue(target), ctx));
                    return;
                }
                PropertyInfo p = b.GetProperty(name, SerializedFields.Declared);
                if (p == null || p.GetIndexParameters().Length > 0) continue;
                object current = p.GetMethod != null ? p.GetValue(target) : null;
                object v = Read(value, p.PropertyType, current, ctx);
                MethodInfo setter = null; // an override may declare only the getter
                for (Type s = b; s != null && setter == null; s = s.BaseType) setter = s.GetProperty(name, SerializedFields.Declared)?.SetMethod;
                if (setter != null) setter.Invoke(target, new[] { v });
                else if (!ReferenceEquals(v, current)) throw ctx.Error(target.GetType().Name + "." + name + " is read-only");
                return;
            }
            throw ctx.Error(target.GetType().Name + " has no field or property \"" + name + "\"");
        }

        static object Read(JsonElement v, Type t, object current, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsPrimitive) return Convert.ChangeType(v.GetInt64(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return ReadObject(v, t, ctx);
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array a = Array.CreateInstance(e, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Read(item, e, null, ctx), i++);
                return a;
            }
            if (SerializedFields.IsList(t))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray()) l.Add(Read(item, t.GetGenericArguments()[0], null, ctx));
                return l;
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                MethodInfo add = t.GetMethod("AddPersistentListener", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (add != null)
                {
                    object ev = current ?? Activator.CreateInstance(t);
                    foreach (JsonElement l in v.EnumerateArray()) AddListener(ev, add, l, ctx);
                    return ev;
                }
                if (t.IsValueType) return ReadStruct(v, t, ctx);
            }
            if (v.ValueKind == JsonValueKind.Number && t.IsValueType) // e.g. LayerMask from its int value
            {
                MethodInfo implicitInt = t.GetMethod("op_Implicit", new[] { typeof(int) });
                if (implicitInt != null && implicitInt.ReturnType == t) return implicitInt.Invoke(null, new object[] { v.GetInt32() });
            }
            if (v.ValueKind == JsonValueKind.Object && !t.IsAbstract && !t.IsInterface)
            {
                object o = current ?? SerializedFields.Create(t); // a boxed struct is set in place, then returned
                foreach (JsonProperty p in v.EnumerateObject()) SetMember(o, p.Name, p.Value, ctx);
                return o;
            }
            throw ctx.Error("cannot read " + v.GetRawText() + " as " + t.Name);
        }

        // Vectors, colours, quaternions (or 3 euler angles), rects...: the constructor taking that many values.
        static object ReadStruct(JsonElement v, Type t, Context ctx)
        {
            int n = v.GetArrayLength();
            if (t == typeof(Quaternion) && n == 3) return Quaternion.Euler((Vector3)ReadStruct(v, typeof(Vector3), ctx));
            ConstructorInfo ctor = t.GetConstructors()
                .Where(c => c.GetParameters().Length == n)
                .OrderBy(c => c.GetParameters().All(p => p.ParameterType.IsPrimitive) ? 0 : 1)
                .FirstOrDefault() ?? throw ctx.Error(t.Name + " cannot be made from " + v.GetRawText());
            ParameterInfo[] ps = ctor.GetParameters();
            return ctor.Invoke(v.EnumerateArray().Select((e, i) => Read(e, ps[i].ParameterType, null, ctx)).ToArray());
        }

        static Object ReadObject(JsonElement v, Type t, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Object)
            {
                if (v.TryGetProperty("ref", out JsonElement r))
                    return Pick(Find(r.GetString(), ctx), t) ?? throw ctx.Error("no " + t.Name + " at \"" + r.GetString() + "\"");
                if (v.TryGetProperty("asset", out JsonElement a))
                {
                    Object asset = Resources.Load(a.GetString(), t);
                    // An asset that Resources cannot load still yields a placeholder object in
                    // this stub; in Unity a reference to a missing asset compares equal to null.
                    return asset != null ? asset : Resources.Placeholder(a.GetString(), t);
                }
                if (v.TryGetProperty("prefab", out JsonElement p))
                    return Pick(LoadPrefab(p.GetString(), ctx), t) ?? throw ctx.Error("prefab \"" + p.GetString() + "\" has no " + t.Name);
            }
            throw ctx.Error("a " + t.Name + " is written {\"ref\": path}, {\"asset\": path} or {\"prefab\": path}, not " + v.GetRawText());
        }

        // The GameObject itself, or its component of the wanted type (null when it has none).
        static Object Pick(GameObject go, Type t)
        {
            if (t.IsAssignableFrom(typeof(GameObject))) return go;
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            Component c = go.GetComponent(t);
            return c != null ? c : null;
        }

        // Path of names from the prefab root ("" is the root).
        static GameObject Find(string path, Context ctx)
        {
            Transform t = ctx.root.transform;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                Transform next = null;
                for (int i = 0; i < t.childCount && next is null; i++)
                    if (t.GetChild(i).gameObject.name == part) next = t.GetChild(i);
                t = next ?? throw ctx.Error("no object at \"" + path + "\"");
            }
            return t.gameObject;
        }

        // { "target": path, "type": component type (optional), "method": name, "arg": value (optional) }
        static void AddListener(object ev, MethodInfo add, JsonElement l, Context ctx)
        {
            GameObject go = Find(l.GetProperty("target").GetString(), ctx);
            string method = l.GetProperty("method").GetString();
            Object target = l.TryGetProperty("type", out JsonElement type)
                ? Pick(go, SerializedFields.FindType(type.GetString()))
                : (Object)go.GetComponents<MonoBehaviour>().FirstOrDefault(m => HasMethod(m.GetType(), method)) ?? (HasMethod(typeof(GameObject), method) ? go : null);
            if (target is null) throw ctx.Error("no target with a method \"" + method + "\" at \"" + l.GetProperty("target").GetString() + "\"");
            bool hasArg = l.TryGetProperty("arg", out JsonElement argJson);
            object arg = null;
            if (hasArg)
            {
                MethodInfo m = Methods(target.GetType()).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1)
                    ?? throw ctx.Error(target.GetType().Name + " has no method " + method + " with one parameter");
                arg = Read(argJson, m.GetParameters()[0].ParameterType, null, ctx);
            }
            add.Invoke(ev, new[] { target, method, arg, hasArg });
        }

        static IEnumerable<MethodInfo> Methods(Type t)
        {
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(SerializedFields.Declared)) yield return m;
        }

        static bool HasMethod(Type t, string name) => Methods(t).Any(m => m.Name == name);
    }
}
