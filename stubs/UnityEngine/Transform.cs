// Stand-in for Unity's Transform (Unity itself cannot be had here): local position, rotation and
// scale under a parent, the world values derived from them, and the ordered children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which throws a UnityException for an index past the last child, GetChild here
    /// throws the List's ArgumentOutOfRangeException.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.ToWorld(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.ToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        // Reparenting keeps the world position, rotation and (as near as it can) scale.
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                if (value == m_Parent)
                    return;
                Vector3 p = position, s = Lossy();
                Quaternion r = rotation;
                bool was = gameObject.activeInHierarchy;
                m_Parent?.m_Children.Remove(this);
                m_Parent = value;
                value?.m_Children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.Lossy();
                m_LocalScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
                gameObject.Changed(was);
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// Walks a copy of the children, so reparenting a child during the loop changes nothing it
        /// visits; Unity's enumerator reads children by index as it goes, so there the same loop
        /// can skip a child.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero)
                rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        // Both rotate about local axes.
        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        private Vector3 ToWorld(Vector3 p)
        {
            p = m_LocalRotation * Scale(p) + m_LocalPosition;
            return m_Parent == null ? p : m_Parent.ToWorld(p);
        }

        private Vector3 ToLocal(Vector3 p)
        {
            p = Quaternion.Inverse(m_LocalRotation) * ((m_Parent == null ? p : m_Parent.ToLocal(p)) - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        private Vector3 Scale(Vector3 v)
        {
            return new Vector3(v.x * m_LocalScale.x, v.y * m_LocalScale.y, v.z * m_LocalScale.z);
        }

        // The world scale, leaving out the skew that rotated parents would add.
        private Vector3 Lossy()
        {
            return m_Parent == null ? m_LocalScale : Scale(m_Parent.Lossy());
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
