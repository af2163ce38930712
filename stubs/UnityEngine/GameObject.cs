// Stand-in for Unity's GameObject (Unity itself cannot be had here): its components, its active
// state, and the life-cycle calls that activation brings.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            m_Components.Add(transform);
            Host.s_Objects.Add(this);
        }

        public Transform transform { get; internal set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Changed(was);
        }

        // Brings the life cycle in line after activeInHierarchy may have changed from was.
        internal void Changed(bool was)
        {
            if (was && !activeInHierarchy)
                Deactivate();
            else if (!was && activeInHierarchy)
                Activate();
        }

        // Awake (the first time) and OnEnable for every component of the newly active subtree.
        internal void Activate()
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    mb.Wake();
            }
            foreach (Transform t in transform.m_Children.ToArray())
            {
                if (t.gameObject.m_ActiveSelf && activeInHierarchy)
                    t.gameObject.Activate();
            }
        }

        // OnDisable for the newly inactive subtree; its coroutines stop.
        internal void Deactivate()
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Host.StopRoutines(mb);
                    mb.Refresh(true);
                }
            }
            foreach (Transform t in transform.m_Children.ToArray())
            {
                if (t.gameObject.m_ActiveSelf)
                    t.gameObject.Deactivate();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Adds what [RequireComponent] names first; Awake and OnEnable follow at once if active.
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            }
            Component c = Attach(componentType);
            Serializer.CopyFields(c, c, null, 0);
            if (c is MonoBehaviour mb)
                mb.Wake();
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb)
                Host.s_Behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            return GetComponent(typeof(T)) is T c ? c : default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        // Depth first, the object itself first; inactive objects are skipped unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    list.Add(t);
            }
            foreach (Transform child in transform.m_Children)
                child.gameObject.Collect(list, includeInactive);
        }

        // Calls the method on every MonoBehaviour of an active object, with value if it takes one.
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            // A message that no component takes is dropped silently, unlike Unity, which by
            // default logs an error.
            foreach (Component c in m_Components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour mb ? MonoBehaviour.Find(mb.GetType(), methodName) : null;
                if (m != null)
                    MonoBehaviour.Run(m, c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }
}
