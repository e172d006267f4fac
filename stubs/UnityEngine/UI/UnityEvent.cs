// Stand-in of UnityEngine.Events (UnityAction, UnityEvent) for running the game without the engine: persistent listeners (set by prefabs) are called by reflection, then runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // One listener set in a prefab: methodName on target, with argument when hasArgument.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName, object argument, bool hasArgument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = hasArgument });
        }

        // Removes the runtime listeners only, as in Unity.
        public abstract void RemoveAllListeners();

        // Calls each persistent listener whose target is alive. Without its own argument a listener takes
        // the event's arguments when its method has that many parameters, else no parameter.
        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                object[] args = null;
                MethodInfo method = call.hasArgument ? Find(call.target.GetType(), call.methodName, new[] { call.argument }, out args) : null;
                if (method == null && !call.hasArgument && eventArgs.Length > 0) method = Find(call.target.GetType(), call.methodName, eventArgs, out args);
                if (method == null && !call.hasArgument) method = Find(call.target.GetType(), call.methodName, new object[0], out args);
                if (method == null)
                    throw new MissingMethodException("UnityEvent: no method " + call.target.GetType().Name + "." + call.methodName
                        + (call.hasArgument ? " taking " + (call.argument == null ? "null" : call.argument.GetType().Name) : " without parameters"));
                try { method.Invoke(call.target, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        // A public or private instance method of the type or its bases, by name, whose parameters take `given`.
        static MethodInfo Find(Type type, string name, object[] given, out object[] args)
        {
            args = null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != name || ps.Length != given.Length) continue;
                    object[] converted = new object[ps.Length];
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++) ok = Convert(given[i], ps[i].ParameterType, out converted[i]);
                    if (ok) { args = converted; return m; }
                }
            }
            return null;
        }

        // Fits a value to a parameter type: a GameObject gives its component of that type, a component its
        // GameObject or sibling component, numbers and enum names are converted.
        static bool Convert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType;
            if (type.IsInstanceOfType(value)) return true;
            GameObject go = value as GameObject;
            if (go == null && value is Component) go = ((Component)value).gameObject;
            if (go != null)
            {
                if (type == typeof(GameObject)) { result = go; return true; }
                if (typeof(Component).IsAssignableFrom(type)) { Component c = go.GetComponent(type); result = c; return c != null; }
                return false;
            }
            try
            {
                if (type.IsEnum) { result = value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture)); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) { result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture); return true; }
            }
            catch (Exception) { }
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> m_Calls;

        public void AddListener(UnityAction call) { (m_Calls ?? (m_Calls = new List<UnityAction>())).Add(call); }
        public override void RemoveAllListeners() { m_Calls = null; }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            if (m_Calls == null) return;
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }
}
