// Stand-in of the Unity player loop for running the game without the engine: a simulated clock, the
// MonoBehaviour messages, coroutines, invokes and deferred destruction. Driven by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameStep = 1f / 60f;   // simulated seconds per frame
        public static bool quitRequested;           // set by Application.Quit; the host then calls ApplicationQuit

        static readonly List<GameObject> s_Objects = new List<GameObject>();        // scene objects, creation order
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>(); // scene scripts, order added
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static float s_FixedTime;
        static int s_Version; // bumped on every change to what AllComponents returns
        static readonly Dictionary<Type, KeyValuePair<int, object>> s_Found = new Dictionary<Type, KeyValuePair<int, object>>();

        sealed class InvokeCall { public MonoBehaviour target; public string method; public float due, repeat; public bool done; }

        // ---- host API ----

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
        public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / frameStep - 1e-4)); }

        public static void Step()
        {
            Time.Advance(frameStep);
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Running && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Call(mb, "Start"); }
            }
            if (Application.isPlaying && Time.timeScale > 0f)
            {
                float dt = Time.deltaTime;
                s_FixedTime += dt;
                while (Time.fixedDeltaTime >= 0.0001f && s_FixedTime + 1e-6f >= Time.fixedDeltaTime)
                {
                    s_FixedTime -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    Physics.InternalStep(Time.fixedDeltaTime);
                    ResumeCoroutines(c => c.m_Wait is WaitForFixedUpdate);
                }
                Time.deltaTime = dt;
            }
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(Ready);
            Broadcast("LateUpdate");
            // Here every running, started script gets OnRenderObject once per frame, whether or
            // not anything renders. Unity calls it after a camera renders the scene, so there it
            // follows the cameras.
            Broadcast("OnRenderObject");
            ResumeCoroutines(c => c.m_Wait is WaitForEndOfFrame);
            RunDestroys();
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();
        }

        // Destroys every scene object at once (no messages) and puts clock, input, prefs cache, resources, Random and physics back.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects) MarkDestroyed(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear(); s_Found.Clear();
            s_FixedTime = 0f;
            s_Version++;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DropCache();
            Resources.ClearCache();
            Random.InternalReset();
            Physics.InternalReset();
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in LiveScripts()) Call(mb, "OnApplicationPause", paused, true);
        }
        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in LiveScripts()) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
        static MonoBehaviour[] LiveScripts() { return s_Behaviours.Where(b => b.m_Awoken && !b.m_Destroyed && b.m_GameObject.activeInHierarchy).ToArray(); }

        // ---- scene bookkeeping (used by the other parts) ----

        internal static IEnumerable<GameObject> SceneObjects { get { return s_Objects.Where(g => !g.m_Destroyed); } }

        // Components of live scene objects active in the hierarchy (Behaviours only when enabled). Shared: do not modify.
        internal static List<T> AllComponents<T>() where T : class
        {
            if (s_Found.TryGetValue(typeof(T), out var cached) && cached.Key == s_Version) return (List<T>)cached.Value;
            var list = new List<T>();
            foreach (GameObject go in s_Objects)
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is T t && !(c is Behaviour b && !b.m_Enabled)) list.Add(t);
            s_Found[typeof(T)] = new KeyValuePair<int, object>(s_Version, list);
            return list;
        }
        internal static void Changed() { s_Version++; }

        internal static void Register(GameObject go) { s_Objects.Add(go); Changed(); }

        // Puts a hierarchy built inert into the scene; Awake/OnEnable for what is active in the hierarchy.
        internal static void Activate(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                GameObject go = t.m_GameObject;
                go.m_IsAsset = false;
                s_Objects.Add(go);
                s_Behaviours.AddRange(go.m_Components.OfType<MonoBehaviour>());
            }
            Changed();
            if (root.activeInHierarchy) BecameActive(root);
        }

        internal static void Added(MonoBehaviour mb)
        {
            if (mb.m_GameObject.m_IsAsset) return;
            s_Behaviours.Add(mb);
            if (mb.m_GameObject.activeInHierarchy) Wake(mb);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            Changed();
            if (go.m_IsAsset || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) BecameActive(go);
            else if (wasActive && !now) BecameInactive(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            Changed();
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject.m_IsAsset) return;
            if (mb.m_Enabled) { if (mb.m_GameObject.activeInHierarchy) Wake(mb); }
            else if (mb.m_Running) { mb.m_Running = false; Call(mb, "OnDisable"); }
        }

        static void BecameActive(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) Wake(mb);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) BecameActive(child.m_GameObject);
        }

        static void BecameInactive(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.m_Running) { mb.m_Running = false; Call(mb, "OnDisable"); }
                }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) BecameInactive(child.m_GameObject);
        }

        // Awake once, then OnEnable if enabled. In edit mode only [ExecuteInEditMode] scripts get messages.
        static void Wake(MonoBehaviour mb)
        {
            if (!Application.isPlaying && !EditMode(mb.GetType())) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_Running && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) { mb.m_Running = true; Call(mb, "OnEnable"); }
        }

        static readonly Dictionary<Type, bool> s_EditMode = new Dictionary<Type, bool>();
        static bool EditMode(Type t)
        {
            if (!s_EditMode.TryGetValue(t, out bool v)) s_EditMode[t] = v = t.IsDefined(typeof(ExecuteInEditMode), true);
            return v;
        }

        static void Broadcast(string message)
        {
            int n = s_Behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (mb.m_Running && mb.m_Started && !mb.m_Destroyed) Call(mb, message);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));
        }

        static void RunDestroys()
        {
            for (int i = 0; i < s_Destroys.Count; i++)
                if (s_Destroys[i].Value <= Time.time)
                {
                    Object obj = s_Destroys[i].Key;
                    s_Destroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
        }

        // OnDisable then OnDestroy for the scripts concerned; a GameObject takes its children and components with it.
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (!go.m_IsAsset && go.activeInHierarchy) BecameInactive(go);
                if (!go.m_IsAsset) CallOnDestroy(go);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
                MarkDestroyed(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && !c.m_GameObject.m_IsAsset)
                {
                    if (mb.m_Running) { mb.m_Running = false; Call(mb, "OnDisable"); }
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                }
                c.m_GameObject.m_Components.Remove(c);
                MarkDestroyed(c);
            }
            else obj.m_Destroyed = true;
            Changed();
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) CallOnDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components) MarkDestroyed(c);
            foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        static void MarkDestroyed(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { mb.m_Running = false; StopCoroutines(mb, x => true); CancelInvokes(mb, null); }
        }

        // ---- messages ----

        struct Message { public MethodInfo method; public Type param; }
        static readonly Dictionary<Type, Dictionary<string, Message[]>> s_Messages = new Dictionary<Type, Dictionary<string, Message[]>>();
        static readonly object s_NoMethod = new object();

        // The methods of that name with 0 or 1 parameter, declared on the most derived type that has one (private ones too).
        static Message[] Lookup(Type type, string name)
        {
            if (!s_Messages.TryGetValue(type, out var byName)) s_Messages[type] = byName = new Dictionary<string, Message[]>();
            if (byName.TryGetValue(name, out Message[] found)) return found;
            found = new Message[0];
            for (Type t = type; found.Length == 0 && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .Select(m => new Message { method = m, param = m.GetParameters().Select(p => p.ParameterType).FirstOrDefault() })
                    .ToArray();
            return byName[name] = found;
        }

        // Calls the message: a 1-parameter method gets arg when one is given and fits (a 0-parameter one is preferred for a null arg).
        // Exceptions are logged and swallowed, as Unity does. Returns s_NoMethod when there is no such method.
        static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo none = null, one = null;
            foreach (Message m in Lookup(mb.GetType(), name))
            {
                if (m.param == null) none = none ?? m.method;
                else if (hasArg && (arg == null ? !m.param.IsValueType : m.param.IsInstanceOfType(arg))) one = one ?? m.method;
            }
            MethodInfo pick = arg != null ? one ?? none : none ?? one;
            if (pick == null) return s_NoMethod;
            bool withArg = pick == one;
            try { return pick.Invoke(mb, withArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // Runs a message; one returning IEnumerator (IEnumerator Start) is run as a coroutine. False if the script has no such method.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            object r = Invoke(mb, name, arg, hasArg);
            if (r == s_NoMethod) return false;
            // Here any message or Invoke target whose method returns IEnumerator, Awake and Update
            // included, is started as a coroutine named after the message. Unity differs: Awake,
            // for one, cannot be a coroutine.
            if (r is IEnumerator routine) StartCoroutine(mb, routine, name);
            return true;
        }

        // ---- invokes (scaled time) ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeCall { target = mb, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            foreach (InvokeCall c in s_Invokes) if (c.target == mb && (method == null || c.method == method)) c.done = true;
        }
        static void RunInvokes()
        {
            for (int i = 0; i < s_Invokes.Count; i++)
            {
                InvokeCall c = s_Invokes[i];
                if (c.done || Time.time < c.due) continue;
                if (c.repeat > 0f) c.due += c.repeat; else c.done = true;
                if (!Call(c.target, c.method)) Debug.LogError("Trying to Invoke method: " + c.target.GetType().Name + "." + c.method + " couldn't be called.");
            }
            s_Invokes.RemoveAll(c => c.done);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value)
        {
            if (Invoke(mb, methodName, value, value != null) is IEnumerator routine) return StartCoroutine(mb, routine, methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        // Runs at once up to the first yield, as in Unity.
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_GameObject.m_IsAsset || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = mb, m_Routine = routine, m_MethodName = methodName };
            c.m_Stack.Add(routine);
            s_Coroutines.Add(c);
            Run(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines) if (c.m_Owner == mb && which(c)) c.m_Done = true;
        }

        // Nested IEnumerators (CustomYieldInstruction among them) run inside the same coroutine.
        static void Run(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack[c.m_Stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
                    if (c.m_Stack.Count > 0) continue;
                    c.m_Done = true; // those waiting on this coroutine go on at once
                    foreach (Coroutine waiting in s_Coroutines.Where(x => x.m_Wait == c && !x.m_Done).ToArray()) Run(waiting);
                    return;
                }
                if (top.Current is IEnumerator nested) { c.m_Stack.Add(nested); continue; }
                c.m_Wait = top.Current;
                c.m_Frame = Time.frameCount;
                if (c.m_Wait is WaitForSeconds w) c.m_Until = Time.time + w.m_Seconds;
                return;
            }
        }

        // After Update: yield null (or any other value) waits a frame; WaitForSeconds on scaled time; a Coroutine until it ends.
        static bool Ready(Coroutine c)
        {
            object w = c.m_Wait;
            if (w is Coroutine other) return other.m_Done;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate || Time.frameCount <= c.m_Frame) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_Until;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            int n = s_Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = s_Coroutines[i];
                if (!c.m_Done && ready(c)) Run(c);
            }
        }
    }
}
