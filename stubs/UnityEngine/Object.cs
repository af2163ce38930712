// Stand-in for Unity's UnityEngine.Object (Unity itself cannot be had here): the base of every
// engine object. A destroyed object compares equal to null, as in Unity. Also holds the rules of
// Unity's serializer that Instantiate, AddComponent and JsonUtility follow.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = "";

        // A component's name is its GameObject's.
        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : m_Name; }
            set
            {
                if (this is Component c && c.gameObject != null)
                    c.gameObject.name = value;
                else
                    m_Name = value;
            }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        /// <summary>
        /// Unity returns the object's instance ID here; this stub uses the runtime identity hash,
        /// which JsonUtility then writes out as the instanceID.
        /// </summary>
        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj && !Host.s_Doomed.Contains(obj))
                Host.s_Doomed.Add(obj);
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when a new scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.s_Objects)
            {
                if (go.activeInHierarchy && go.GetComponent(typeof(T)) is T found)
                    return found;
            }
            return null;
        }

        // Clones keep the original's world position and rotation.
        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = Source(original).transform;
            return Clone(original, null, t.position, t.rotation);
        }

        // The clone keeps the original's local position, rotation and scale under parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Transform t = Source(original).transform;
            return Clone(original, parent, t.localPosition, t.localRotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, position, rotation);
        }

        private static GameObject Source(Object original)
        {
            // Only a GameObject or a component can be cloned here: any other Object, such as a
            // Material, fails this cast, while Unity's Instantiate copies it.
            return original as GameObject ?? ((Component)original).gameObject;
        }

        private static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject src = Source(original);
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            GameObject copy = CopyTree(src, map, pairs);
            for (int i = 0; i < pairs.Count; i += 2)
                Serializer.CopyFields(pairs[i], pairs[i + 1], map, 0);
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            t.localPosition = position;
            t.localRotation = rotation;
            if (copy.activeInHierarchy)
                copy.Activate();
            return (T)map[original];
        }

        // Creates the objects and components of the copy; their fields are filled in afterwards.
        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var copy = new GameObject(src.name);
            copy.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = copy;
            foreach (Component c in src.m_Components)
            {
                Component n = c is Transform ? copy.transform : copy.Attach(c.GetType());
                map[c] = n;
                pairs.Add(c);
                pairs.Add(n);
            }
            foreach (Transform child in src.transform.m_Children)
            {
                Transform ct = CopyTree(child.gameObject, map, pairs).transform;
                ct.m_Parent = copy.transform;
                copy.transform.m_Children.Add(ct);
            }
            return copy;
        }
    }

    // What Unity's serializer keeps of an object: its serialized fields, and which types it can hold.
    internal static class Serializer
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        // Public or [SerializeField] instance fields of a serializable type, base classes first.
        internal static List<FieldInfo> Fields(Type type)
        {
            if (!s_Fields.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    int at = 0;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanHold(f.FieldType))
                            list.Insert(at++, f);
                    }
                }
                s_Fields[type] = list;
            }
            return list;
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
        }

        private static bool CanHold(Type t)
        {
            Type e = ElementType(t);
            if (e != null)
                return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(e) == null && CanHold(e);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                    && !(t.Namespace ?? "").StartsWith("System");
        }

        // dst gets deep copies of src's serialized fields (src may be dst); references to objects
        // in map are replaced by their counterparts. Nulls the serializer cannot hold become empty.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
        }

        private static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
                return v is Object o && map != null && map.TryGetValue(o, out Object m) ? m : v;
            if (t == typeof(string))
                return v ?? "";
            if (t.IsPrimitive || t.IsEnum || depth > 10)
                return v;
            Type e = ElementType(t);
            if (t.IsArray)
            {
                Array a = (Array)v ?? Array.CreateInstance(e, 0);
                Array r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++)
                    r.SetValue(Copy(a.GetValue(i), e, map, depth + 1), i);
                return r;
            }
            if (e != null)
            {
                var r = (IList)Activator.CreateInstance(t);
                if (v != null)
                {
                    foreach (object x in (IList)v)
                        r.Add(Copy(x, e, map, depth + 1));
                }
                return r;
            }
            object n = Activator.CreateInstance(t, true);
            CopyFields(v ?? n, n, map, depth + 1);
            return n;
        }
    }
}
