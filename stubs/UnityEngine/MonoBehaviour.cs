// Stand-in for part of Unity: MonoBehaviour (lifecycle messages found by reflection, coroutines)
// and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal int m_YieldFrame;
        internal EnginePhase m_YieldPhase;
        internal float m_WaitUntil;
        internal bool m_Done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public static void print(object message) { Debug.Log(message); }

        //------------------------------------------------------------------------------------
        // Lifecycle (called by GameObject and the frame loop)

        internal void EngineActivate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineMessages.Call(this, "Awake");
            }
            if (m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy)
                EngineMessages.Call(this, "OnEnable");
        }

        internal void EngineDeactivate()
        {
            if (m_Enabled)
                EngineMessages.Call(this, "OnDisable");
            StopAllCoroutines();
        }

        internal void EngineEnabledChanged(bool enabled)
        {
            EngineMessages.Call(this, enabled ? "OnEnable" : "OnDisable");
        }

        internal void EngineStart()
        {
            m_Started = true;
            if (EngineMessages.Call(this, "Start") is IEnumerator routine)
                StartCoroutine(routine);
        }

        //------------------------------------------------------------------------------------
        // Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            object routine = value == null ? EngineMessages.Call(this, methodName) : EngineMessages.Call(this, methodName, value);
            return routine is IEnumerator e ? StartCoroutine(e, methodName) : null;
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = this, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            EngineLoop.s_Coroutines.Add(co);
            EngineLoop.Advance(co);
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines)
                if (co.m_Owner == this && co.m_MethodName == methodName)
                    co.m_Done = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines)
                if (co.m_Owner == this && co.m_Root == routine)
                    co.m_Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines)
                if (ReferenceEquals(co.m_Owner, this))
                    co.m_Done = true;
        }
    }

    /// <summary>Finds and calls message methods (public or private, declared or inherited) by name.</summary>
    internal static class EngineMessages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        private static MethodInfo[] Lookup(Type type, string name)
        {
            if (!s_Cache.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && list.Count == 0; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                            list.Add(m);
                found = list.ToArray();
                s_Cache[(type, name)] = found;
            }
            return found;
        }

        public static bool Has(MonoBehaviour target, string name) { return Lookup(target.GetType(), name).Length > 0; }

        /// <summary>Calls the message without argument (or with the argument); returns what it returned.</summary>
        public static object Call(MonoBehaviour target, string name) { return Invoke(target, name, false, null, out _); }

        public static object Call(MonoBehaviour target, string name, object arg) { return Invoke(target, name, true, arg, out _); }

        private static object Invoke(MonoBehaviour target, string name, bool hasArg, object arg, out bool found)
        {
            MethodInfo[] methods = Lookup(target.GetType(), name);
            MethodInfo method = null;
            foreach (MethodInfo m in methods)
                if (method == null || (m.GetParameters().Length == 1) == hasArg)
                    method = m;
            found = method != null;
            if (method == null)
                return null;
            ParameterInfo[] ps = method.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>SendMessage to every enabled-or-not MonoBehaviour of the object; true if one received it.</summary>
        public static bool Send(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Invoke(mb, name, arg != null, arg, out bool found);
                    received |= found;
                }
            }
            return received;
        }
    }
}
