// Stand-in for Unity's Component, Behaviour and MonoBehaviour (Unity itself cannot be had here):
// the life-cycle messages, looked up by name as Unity does, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        // On a MonoBehaviour of an active object, enabling calls OnEnable and disabling OnDisable.
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                (this as MonoBehaviour)?.Refresh(true);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        // m_Live: OnEnable has been called and OnDisable not since.
        internal bool m_Awoken, m_Started, m_StartQueued, m_Live;

        // Runs the routine at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Host.s_Routines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, new object[m.GetParameters().Length]));
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        // Awake the first time the object is active, then OnEnable if enabled.
        internal void Wake()
        {
            if (!gameObject.activeInHierarchy)
                return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Call("Awake");
            }
            Refresh(true);
        }

        // Calls OnEnable or OnDisable where the component's state has changed; queues Start.
        internal void Refresh(bool alive)
        {
            bool on = alive && m_Awoken && enabled && !m_Destroyed && gameObject.activeInHierarchy;
            if (on == m_Live)
                return;
            m_Live = on;
            Call(on ? "OnEnable" : "OnDisable");
            if (on && !m_Started && !m_StartQueued)
            {
                m_StartQueued = true;
                Host.s_Starts.Add(this);
            }
        }

        internal void Call(string message)
        {
            MethodInfo m = Find(GetType(), message);
            if (m != null)
                Run(m, this, null);
        }

        // The first method of that name on the class or its bases, public or not, taking at most
        // one argument.
        internal static MethodInfo Find(Type type, string name)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (x.Name == name && x.GetParameters().Length <= 1)
                        {
                            m = x;
                            break;
                        }
                    }
                }
                s_Methods[(type, name)] = m;
            }
            return m;
        }

        // As in Unity, an exception in a script is logged and the engine goes on.
        internal static void Run(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
